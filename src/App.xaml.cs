/*
 * When the application exits, the session is marked as logged out through Util.SetLogout.
 */
using DevExpress.Xpf.WindowsUI;
using InterviewSchool;
using System.Windows;

namespace ValreVio
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            Util util = new Util();
            util.SetLogout();
        }
    }
}
