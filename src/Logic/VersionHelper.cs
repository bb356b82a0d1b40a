using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows;

namespace RenraVia.Logic
{
    /// <summary>
    /// Version check at start and on reconnect. The result is kept in static state that the window
    /// reads.
    /// </summary>
    internal static class VersionHelper
    {
        public static readonly string VersionDetailURL = ConfigurationManager.AppSettings["VersionDetailURL"];

        public static VersionDetail RemoteVersionDetail { get; set; }

        public static bool IsInternetConnection { get; set; }

        /// <summary>
        /// False while an update is being installed.
        /// </summary>
        public static bool IsClientEnabled { get; set; } = true;

        /// <summary>
        /// Without an answer from the version server RemoteVersionDetail is null and
        /// IsInternetConnection false.
        /// </summary>
        public static VersionDetail GetLatestVersionDetail()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    string json = client.DownloadString(VersionDetailURL);
                    RemoteVersionDetail = JsonConvert.DeserializeObject<VersionDetail>(json);
                    IsInternetConnection = true;
                }
            }
            catch (Exception e)
            {
                OpenBoardLogger.Error(e);
                RemoteVersionDetail = null;
                IsInternetConnection = false;
            }
            return RemoteVersionDetail;
        }

        /// <summary>
        /// A newer version disables the client, is downloaded to the temp folder with the progress
        /// window, then its installer is started and the application shuts down.
        /// </summary>
        public static void CheckForUpdate()
        {
            VersionDetail latestVersionDetail = GetLatestVersionDetail();
            if (latestVersionDetail == null || new Version(latestVersionDetail.Version) <= Assembly.GetExecutingAssembly().GetName().Version)
            {
                return;
            }
            IsClientEnabled = false;
            Uri downloadUri = new Uri(latestVersionDetail.DownloadUrl);
            string installerPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(downloadUri.LocalPath));
            DownloadProgressWindow downloadProgressWindow = new DownloadProgressWindow();
            downloadProgressWindow.Show();
            WebClient client = new WebClient();
            client.DownloadProgressChanged += (o, args) => downloadProgressWindow.ChangeProgressPercentage(args.ProgressPercentage);
            client.DownloadFileCompleted += (o, args) =>
            {
                client.Dispose();
                downloadProgressWindow.Close();
                if (args.Error == null)
                {
                    Process.Start(installerPath);
                }
                else
                {
                    OpenBoardLogger.Error(args.Error);
                }
                Application.Current.Shutdown();
            };
            client.DownloadFileAsync(downloadUri, installerPath);
        }
    }
}
