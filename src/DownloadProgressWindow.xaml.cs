/*
 * Window showing download progress as a bar plus a percentage label.
 */
using System.Windows;

namespace RenraVia
{
    public partial class DownloadProgressWindow : Window
    {
        public DownloadProgressWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets bar and label from one value, e.g. 42 gives label "42 %".
        /// </summary>
        public void ChangeProgressPercentage(int percentage)
        {
            DownloadProgress.Value = percentage;
            DownloadProgressText.Content = string.Format("{0} %", percentage);
        }
    }
}
