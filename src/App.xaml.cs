/*
 * Configures log4net at WPF startup, with a log folder under the user's local application data.
 */
using log4net;
using System;
using System.Security.Policy;
using System.Windows;

namespace RenraVia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            log4net.GlobalContext.Properties["FullLogPath"] = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\OpenBoard\log\";
            // Runs after FullLogPath is set, so the value exists when configuration loads.
            log4net.Config.XmlConfigurator.Configure();
        }
    }

}
