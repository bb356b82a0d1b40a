using log4net;
using System;

namespace RenraVia.Logic
{
    /// <summary>
    /// Writes errors through log4net; App.config holds the appender and App.xaml.cs the log folder.
    /// </summary>
    internal static class OpenBoardLogger
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(OpenBoardLogger));

        public static void Error(Exception exception)
        {
            Log.Error(exception.Message, exception);
        }

        public static void Error(string message)
        {
            Log.Error(message);
        }
    }
}
