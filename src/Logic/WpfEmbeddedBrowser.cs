/*
 * Runs an OIDC browser step inside a WebBrowser control. The navigation handler and the window's
 * Closed handler share one TaskCompletionSource, and whichever completes it first decides the
 * result.
 */
using IdentityModel.OidcClient.Browser;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace RenraVia.Logic
{
    /// <summary>
    /// The sign-in page in a window of its own. Reaching EndUrl ends the sign-in successfully;
    /// closing the window first cancels it.
    /// </summary>
    internal class WpfEmbeddedBrowser : IBrowser
    {
        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            TaskCompletionSource<BrowserResult> result = new TaskCompletionSource<BrowserResult>();
            Window window = new Window
            {
                Width = 900,
                Height = 625,
                Title = "Bejelentkezés",
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Topmost = true
            };
            WebBrowser webBrowser = new WebBrowser();
            webBrowser.Navigating += (o, args) =>
            {
                // The prefix match ignores case, and the whole address, including any query that
                // follows EndUrl, goes back as the response.
                if (args.Uri != null && args.Uri.AbsoluteUri.StartsWith(options.EndUrl, StringComparison.OrdinalIgnoreCase))
                {
                    // Cancelling stops the control from loading the end address. The success
                    // result is set before Close, so the TrySetResult in the Closed handler then
                    // does nothing.
                    args.Cancel = true;
                    result.TrySetResult(new BrowserResult { ResultType = BrowserResultType.Success, Response = args.Uri.AbsoluteUri });
                    window.Close();
                }
            };
            window.Closed += (o, args) => result.TrySetResult(new BrowserResult { ResultType = BrowserResultType.UserCancel });
            window.Content = webBrowser;
            window.Show();
            // Navigating also fires for StartUrl, so a StartUrl that already begins with EndUrl
            // ends the sign-in at once.
            webBrowser.Navigate(options.StartUrl);
            return result.Task;
        }
    }
}
