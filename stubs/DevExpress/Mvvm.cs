// Stand-in for the DevExpress WPF controls (DevExpress.Mvvm, .Mvvm.UI, .Data): view-model base, custom notifications, shell helper.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DevExpress.Mvvm
{
    /// <summary>
    /// Unlike the DevExpress ViewModelBase, which brings property helpers and ways to raise
    /// PropertyChanged, this one only declares the event and never raises it.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// DevExpress's INotification also has Hide, and its ShowAsync yields a NotificationResult.
    /// This stub has no Hide, and its task carries no result; it completes only when the window
    /// closes.
    /// </summary>
    public interface INotification
    {
        Task ShowAsync();
    }
}

namespace DevExpress.Mvvm.UI
{
    using DevExpress.Mvvm;

    public enum NotificationPosition
    {
        TopRight,
        BottomRight
    }

    /// <summary>Shows custom notifications as small windows in a corner of the screen.</summary>
    public class NotificationService
    {
        private readonly List<Window> _visible = new List<Window>();

        public NotificationService()
        {
            CustomNotificationDuration = TimeSpan.FromSeconds(6);
            CustomNotificationVisibleMaxCount = 3;
        }

        public string ApplicationId { get; set; }
        public string ApplicationName { get; set; }

        /// <summary>Kept only: Windows toasts are not used.</summary>
        public bool UseWin8NotificationsIfAvailable { get; set; }

        /// <summary>Kept only: no shortcut is made.</summary>
        public bool CreateApplicationShortcut { get; set; }

        public DataTemplate CustomNotificationTemplate { get; set; }
        public TimeSpan CustomNotificationDuration { get; set; }
        public NotificationPosition CustomNotificationPosition { get; set; }
        public int CustomNotificationVisibleMaxCount { get; set; }

        public INotification CreateCustomNotification(object viewModel)
        {
            return new CustomNotification(this, viewModel);
        }

        private Task Show(object viewModel)
        {
            while (_visible.Count >= Math.Max(1, CustomNotificationVisibleMaxCount))
                _visible[0].Close();

            var window = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                Content = new ContentControl { Content = viewModel, ContentTemplate = CustomNotificationTemplate }
            };
            var done = new TaskCompletionSource<bool>();
            var timer = new DispatcherTimer { Interval = CustomNotificationDuration };
            timer.Tick += (s, e) => window.Close();
            window.Closed += (s, e) =>
            {
                timer.Stop();
                _visible.Remove(window);
                done.TrySetResult(true);
            };
            window.Loaded += (s, e) => Place();
            _visible.Add(window);
            window.Show();
            timer.Start();
            return done.Task;
        }

        // 알림 창을 화면 모서리부터 차례로 쌓는다.
        private void Place()
        {
            Rect area = SystemParameters.WorkArea;
            double offset = 0;
            foreach (Window w in _visible)
            {
                w.Left = area.Right - w.ActualWidth - 8;
                w.Top = CustomNotificationPosition == NotificationPosition.TopRight
                    ? area.Top + 8 + offset
                    : area.Bottom - w.ActualHeight - 8 - offset;
                offset += w.ActualHeight + 8;
            }
        }

        private class CustomNotification : INotification
        {
            private readonly NotificationService _service;
            private readonly object _viewModel;

            public CustomNotification(NotificationService service, object viewModel)
            {
                _service = service;
                _viewModel = viewModel;
            }

            public Task ShowAsync()
            {
                return _service.Show(_viewModel);
            }
        }
    }
}

namespace DevExpress.Data
{
    public static class ShellHelper
    {
        /// <summary>A Windows shell feature that is not rebuilt: no shortcut is made.</summary>
        public static bool TryCreateShortcut(string applicationId, string name, string iconPath = null)
        {
            return false;
        }
    }
}
