/*
 * Shows the terms PDF in a viewer: the path comes from the TermsFile config value, "#toolbar=0" is
 * appended, and the result is loaded as a URI. The menu handlers do nothing.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.Xpf.DocumentViewer.Themes;
using DevExpress.XtraPdf.Native;
using System.Windows;

namespace ValreVio.Login {
    public partial class Tos_Privacy : Window {
        public Tos_Privacy() {
            InitializeComponent();
            string websiteUrl = new ValreVio.Applicant.Common().GetAppConigValue("TermsFile") + "#toolbar=0";
           pdfViewer.DocumentSource = new System.Uri(websiteUrl);

        }
        private void MenuItem_Click(object sender, RoutedEventArgs e) {
        }

        private void mnuOpen_Click(object sender, RoutedEventArgs e) {

        }
    }
}
