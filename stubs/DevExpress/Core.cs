// Stand-in for the DevExpress WPF controls (DevExpress.Xpf.Core): windows, buttons, tabs, wait indicator, message box.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    /// <summary>The themed window; themes are not rebuilt, so it is a plain Window.</summary>
    public class ThemedWindow : Window
    {
    }

    public class SimpleButton : Button
    {
    }

    public class TabControlSelectionChangingEventArgs : EventArgs
    {
        public TabControlSelectionChangingEventArgs(int oldIndex, int newIndex)
        {
            OldSelectedIndex = oldIndex;
            NewSelectedIndex = newIndex;
        }

        public int OldSelectedIndex { get; private set; }
        public int NewSelectedIndex { get; private set; }
        public bool Cancel { get; set; }
    }

    public delegate void TabControlSelectionChangingEventHandler(object sender, TabControlSelectionChangingEventArgs e);

    /// <summary>Tab control that raises SelectionChanging before another tab is selected.</summary>
    public class DXTabControl : TabControl
    {
        private bool _reverting;

        public event TabControlSelectionChangingEventHandler SelectionChanging;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Unlike DevExpress, which raises SelectionChanging before the tab changes, this stub
            // raises it after the new tab is already selected. A cancel then selects the old tab
            // again, and _reverting keeps that second change from raising the event.
            if (!_reverting && e.OriginalSource == this && e.RemovedItems.Count > 0 && SelectionChanging != null)
            {
                int oldIndex = Items.IndexOf(e.RemovedItems[0]);
                var args = new TabControlSelectionChangingEventArgs(oldIndex, SelectedIndex);
                SelectionChanging(this, args);
                if (args.Cancel)
                {
                    _reverting = true;
                    SelectedIndex = oldIndex;
                    _reverting = false;
                    return;
                }
            }
            base.OnSelectionChanged(e);
        }
    }

    public class DXTabItem : TabItem
    {
    }

    /// <summary>Busy indicator shown while DeferedVisibility is true.</summary>
    public class WaitIndicator : ContentControl
    {
        public static readonly DependencyProperty DeferedVisibilityProperty =
            DependencyProperty.Register("DeferedVisibility", typeof(bool), typeof(WaitIndicator),
                new PropertyMetadata(false, (d, e) => ((WaitIndicator)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public WaitIndicator()
        {
            Visibility = Visibility.Collapsed;
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            Content = new StackPanel
            {
                Children =
                {
                    new ProgressBar { IsIndeterminate = true, Width = 160, Height = 12 },
                    new TextBlock { Text = "Loading...", HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 4, 0, 0) }
                }
            };
        }

        public bool DeferedVisibility
        {
            get { return (bool)GetValue(DeferedVisibilityProperty); }
            set { SetValue(DeferedVisibilityProperty, value); }
        }
    }

    public enum WindowTitleAlignment
    {
        Left,
        Center,
        Right
    }

    /// <summary>Message box with the title first; hands on to System.Windows.MessageBox.</summary>
    public static class ThemedMessageBox
    {
        public static MessageBoxResult Show(string title, string text, MessageBoxButton messageBoxButtons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None)
        {
            return MessageBox.Show(text, title, messageBoxButtons, image);
        }

        /// <summary>
        /// usePngImages, windowStartupLocation, titleAlignment and showActivated are ignored here,
        /// because the standard MessageBox this hands on to has no such settings. The DevExpress
        /// ThemedMessageBox applies them.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string title, string text, MessageBoxButton messageBoxButtons, MessageBoxResult? defaultButton,
            MessageBoxImage icon, bool usePngImages = false, MessageBoxOptions options = MessageBoxOptions.None,
            WindowStartupLocation windowStartupLocation = WindowStartupLocation.CenterOwner,
            WindowTitleAlignment titleAlignment = WindowTitleAlignment.Left, bool? showActivated = null)
        {
            MessageBoxResult result = defaultButton ?? MessageBoxResult.None;
            return owner == null
                ? MessageBox.Show(text, title, messageBoxButtons, icon, result, options)
                : MessageBox.Show(owner, text, title, messageBoxButtons, icon, result, options);
        }
    }
}
