using Microsoft.VisualBasic;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace RenraVia.Logic
{
    /// <summary>
    /// The board program: start, end, focus, and its newest saved page.
    /// </summary>
    internal static class BusinessLogic
    {
        /// <summary>
        /// Held for the life of the process so that only one toolbar runs.
        /// </summary>
        public static Mutex mutex;

        private static string OpenBoardPath
        {
            get { return ConfigurationManager.AppSettings["OpenBoardPath"]; }
        }

        /// <summary>
        /// The board's process name is the file name of OpenBoardPath without its extension.
        /// </summary>
        private static Process[] GetOpenBoardProcesses()
        {
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(OpenBoardPath));
        }

        public static void StartOpenBoard()
        {
            try
            {
                Process.Start(OpenBoardPath);
            }
            catch (Exception e)
            {
                OpenBoardLogger.Error(e);
            }
        }

        /// <summary>
        /// Ends every running board process and waits until each has exited.
        /// </summary>
        public static void EndOpenBoard()
        {
            foreach (Process process in GetOpenBoardProcesses())
            {
                try
                {
                    process.Kill();
                    process.WaitForExit();
                }
                catch (Exception e)
                {
                    OpenBoardLogger.Error(e);
                }
            }
        }

        /// <summary>
        /// Gives the focus back to the running board.
        /// </summary>
        public static void OpenBoardInteraction()
        {
            Process board = GetOpenBoardProcesses().FirstOrDefault();
            if (board != null)
            {
                try
                {
                    Interaction.AppActivate(board.Id);
                }
                catch (Exception e)
                {
                    OpenBoardLogger.Error(e);
                }
            }
        }

        /// <summary>
        /// The board persists each page as a JPEG under its document folder. Returns the newest one
        /// as a JPEG data URL; throws when the folder holds none, so the save ends in the upload
        /// error.
        /// </summary>
        public static string SaveLastPage()
        {
            string documentPath = Environment.ExpandEnvironmentVariables(ConfigurationManager.AppSettings["OpenBoardDocumentPath"]);
            FileInfo lastPage = new DirectoryInfo(documentPath)
                .GetFiles("*.jpg", SearchOption.AllDirectories)
                .OrderByDescending(f => f.LastWriteTimeUtc)
                .First();
            return "data:image/jpeg;base64," + Convert.ToBase64String(File.ReadAllBytes(lastPage.FullName));
        }
    }
}
