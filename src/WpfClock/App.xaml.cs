/*
 * Creates the main window at startup, turns on its title bar if any argument is /titlebar in any
 * letter case, then initializes and shows it.
 */
using System.Windows;

namespace WpfClock
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class CApp : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            CMainWindow wndMain = new CMainWindow();
            foreach (string strArg in e.Args)
            {
                if (strArg.ToLower() == "/titlebar")
                {
                    wndMain.SetShowTitleBar();
                }
            }
            // Runs after the argument loop, so any title-bar setting is made before Initialize.
            wndMain.Initialize();
            wndMain.Show();
        }
    }
}
