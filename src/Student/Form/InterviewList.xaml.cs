/*
 * Shows a student grid and, for the current row, loads that student's A.I. report into two
 * WebView2 browsers: one for viewing, with context menus and accelerator keys turned off, and one
 * for printing, with them on. The constructor picks the grid layout from the logged-in user and
 * loads the report for the starting row, and each left click on the grid loads the report again.
 * The paging and group-panel checkboxes work against each other, so at most one of those two grid
 * modes is active at a time. All report loading goes through GetAIReport, which picks the URLs and
 * switches each browser with its message text.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Grid;
using Microsoft.Web.WebView2.Core;
using System;
using System.CodeDom.Compiler;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValreVio.Student.Form
{
    /// <summary>
    /// InterviewList.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class InterviewList : UserControl
    {
        public InterviewList()
        {
            InitializeComponent();
            // A new StudentModel is created on every construction, so each instance of this
            // control gets its own data.
            this.DataContext = new StudentModel();

            // The manager account sees every institution, so it gets the school-name column,
            // grouping by the Mmajor column with the group panel shown, and no paging; other users
            // get paging only.
            if (Data.UserID == "manager")
            {
                tabFilterName.Header = "기관";
                schoolNameColumn.Visible = true;
                this.cbAllowPaging.IsChecked = false;
                this.view.AllowPaging = false;

                this.cbShowPanel.IsChecked = true;
                this.view.ShowGroupPanel = true;
                gridList.Columns["Mmajor"].GroupIndex = 0;
            }
            else
            {
                this.cbAllowPaging.IsChecked = true;
            }

            // CurrentItem is null when the grid has no rows, and then no report is requested.
            if (gridList.CurrentItem == null)
                return;

            var item = (Student)gridList.CurrentItem;
            GetAIReport(item.ai_reporturl, item.status);
        }

        private void webReport_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            webReport.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
            webReport.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
        }
        private void webReportPrint_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            webReportPrint.CoreWebView2.Settings.AreDefaultContextMenusEnabled = true;
            webReportPrint.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = true;
        }

        /// <summary>
        /// Loads the report for the row that is current when the mouse goes down, using the same
        /// path as the constructor.
        /// </summary>
        private void view_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (gridList.CurrentItem == null)
                return;

            var item = (Student)gridList.CurrentItem;
            GetAIReport(item.ai_reporturl, item.status);
        }

        /// <summary>
        /// Checking paging turns the group panel off and unchecks its box; that box's handler then
        /// runs with false and hides the panel again, which is harmless. The else branch covers
        /// false and null.
        /// </summary>
        private void cbAllowPaging_Checked(object sender, RoutedEventArgs e)
        {
            if (this.cbAllowPaging.IsChecked == true)
            {
                this.view.ShowGroupPanel = false;
                this.cbShowPanel.IsChecked = false;
                this.view.AllowPaging = true;
            }
            else
            {
                this.view.AllowPaging = false;
            }
        }

        /// <summary>
        /// This mirrors cbAllowPaging_Checked: turning on the group panel turns paging off and
        /// unchecks the paging box.
        /// </summary>
        private void cbShowPanel_Checked(object sender, RoutedEventArgs e)
        {
            if (this.cbShowPanel.IsChecked == true)
            {
                this.view.AllowPaging = false;
                this.cbAllowPaging.IsChecked = false;
                this.view.ShowGroupPanel = true;
            }
            else
            {
                this.view.ShowGroupPanel = false;
            }
        }

        private void GetAIReport(string reportUrl, string status)
        {
            // Registers the current executable's name under the browser-emulation key in the
            // current user's registry hive; OpenSubKey returns null when the key does not exist,
            // and the null-conditional call then skips the write.
            string appName = Process.GetCurrentProcess().ProcessName + ".exe";

            using (var ieBrowser = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION", true))
            {
                ieBrowser?.SetValue(appName, 11001, Microsoft.Win32.RegistryValueKind.DWord);
            }

            string address = string.Empty;
            string addressPrint = string.Empty;

            // A stored URL is used unless it is null or equal to the placeholder status text; the
            // print browser gets the same URL with print=1 appended as an extra query parameter.
            // Otherwise both browsers show the same fixed fallback page.
            if (reportUrl != null && reportUrl != "발송전")
            {
                address = reportUrl;
                addressPrint = address + "&print=1";
            }
            else
            {
                address = @"https://api.tallerex.example/interview/20/null_resume.php";
                addressPrint = @"https://api.tallerex.example/interview/20/null_resume.php";
            }

            // RelativeOrAbsolute keeps a malformed or relative string from throwing here; the
            // IsAbsoluteUri check below then stops navigation for it.
            Uri reportUri = new Uri(address, UriKind.RelativeOrAbsolute);
            this.webReport.Visibility = Visibility.Visible;
            this.txtMessageReport.Visibility = Visibility.Hidden;

            Uri printUri = new Uri(addressPrint, UriKind.RelativeOrAbsolute);
            this.webReportPrint.Visibility = Visibility.Visible;
            this.txtMessageReportPrint.Visibility = Visibility.Hidden;

            // For the unanalysable status both browsers are hidden behind a message, but their
            // Source is still set below, so navigation happens while they are hidden.
            if (status == "A.I. 분석불가")
            {
                this.webReport.Visibility = Visibility.Hidden;
                this.txtMessageReport.Visibility = Visibility.Visible;
                this.txtMessageReport.Text = "A.I. 리포트가 분석 불가입니다.";

                this.webReportPrint.Visibility = Visibility.Hidden;
                this.txtMessageReportPrint.Visibility = Visibility.Visible;
                this.txtMessageReportPrint.Text = "A.I. 리포트가 분석 불가입니다.";
            }

            // The visibility changes above have already been made when this returns, so a relative
            // address leaves the browsers visible on their previous page.
            if (!reportUri.IsAbsoluteUri)
                return;

            webReport.Source = reportUri;
            webReportPrint.Source = printUri;
        }
    }
}
