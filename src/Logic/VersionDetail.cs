namespace RenraVia.Logic
{
    /// <summary>
    /// The newest release as the version server describes it.
    /// </summary>
    internal class VersionDetail
    {
        /// <summary>
        /// Four-part version text such as 1.2.0.0.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Address of the installer.
        /// </summary>
        public string DownloadUrl { get; set; }
    }
}
