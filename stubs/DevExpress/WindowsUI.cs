// Stand-in for the DevExpress WPF controls (DevExpress.Xpf.WindowsUI, .PdfViewer): dialog window, message box and PDF viewer.
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Wpf;

namespace DevExpress.Xpf.WindowsUI
{
    public class WinUIDialogWindow : Window
    {
        public WinUIDialogWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SizeToContent = SizeToContent.WidthAndHeight;
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                Owner = Application.Current.MainWindow;
        }

        public bool? ShowDialogWindow()
        {
            return ShowDialog();
        }
    }

    public static class WinUIMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK)
        {
            // This shows the plain WPF message box, not the themed DevExpress one.
            return MessageBox.Show(messageBoxText, caption, button);
        }
    }
}

namespace DevExpress.Xpf.PdfViewer
{
    /// <summary>Shows a PDF through WebView2.</summary>
    public class PdfViewerControl : ContentControl
    {
        private readonly WebView2 _view = new WebView2();
        private object _documentSource;

        public PdfViewerControl()
        {
            Content = _view;
        }

        /// <summary>A Uri or a file path; null clears the viewer.</summary>
        public object DocumentSource
        {
            get { return _documentSource; }
            set
            {
                _documentSource = value;
                Uri uri = value as Uri;
                if (uri == null && value is string)
                    uri = new Uri(Path(value));
                _view.Source = uri ?? new Uri("about:blank");
            }
        }

        public void OpenDocument(string path)
        {
            DocumentSource = new Uri(Path(path));
        }

        private static string Path(object path)
        {
            return System.IO.Path.GetFullPath((string)path);
        }
    }
}
