namespace RenraVia.Logic
{
    /// <summary>
    /// Messages shown by the window and the upload limit of one lesson.
    /// </summary>
    internal static class Constant
    {
        public const string MarFutEgyPeldany = "Az alkalmazás már fut!";

        public const string NincsInternet = "Nincs internetkapcsolat! Kérjük ellenőrizze az internetkapcsolatot és próbálja meg később!";

        /// <summary>
        /// The most images one lesson takes.
        /// </summary>
        public const int FeltolthetoFajlokMaxSzama = 10;
    }
}
