/*
 * Groups three constant strings under a static URL-constants class.
 */
namespace RenraVia.Logic.FileUpload
{
    public static class UrlConstants
    {
        public const string Fajlok = "fajlok";
        public const string Ideiglenes = "ideiglenes";
        public const string Feltoltes = "feltoltes";
    }
}
