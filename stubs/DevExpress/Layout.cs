// Stand-in for the DevExpress WPF controls (DevExpress.Xpf.Docking, .Ribbon, .Bars): dock layout, ribbon and bar buttons as plain panels.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace DevExpress.Xpf.Docking
{
    /// <summary>Holds the root LayoutGroup.</summary>
    [ContentProperty("LayoutRoot")]
    public class DockLayoutManager : ContentControl
    {
        private LayoutGroup _layoutRoot;

        public DockLayoutManager()
        {
            DockController = new DockController();
        }

        public LayoutGroup LayoutRoot
        {
            get { return _layoutRoot; }
            set { _layoutRoot = value; Content = value; }
        }

        public DockController DockController { get; private set; }
    }

    public class DockController
    {
        /// <summary>Auto-hides the panel: it folds to a button with its Caption at its group's edge, which shows and hides it.</summary>
        public bool Hide(UIElement item)
        {
            item.Visibility = Visibility.Collapsed;
            var panel = item as LayoutPanel;
            var group = panel == null ? null : panel.Parent as LayoutGroup;
            if (group == null)
                return true;
            var tab = new ToggleButton { Content = panel.Caption, VerticalAlignment = VerticalAlignment.Top, Padding = new Thickness(4) };
            tab.Click += (s, e) => { panel.Visibility = tab.IsChecked == true ? Visibility.Visible : Visibility.Collapsed; group.Arrange(); };
            group.Children.Add(tab);
            return true;
        }
    }

    /// <summary>Lays out its panels side by side (Horizontal) or one above another (Vertical).</summary>
    public class LayoutGroup : System.Windows.Controls.Grid
    {
        private Orientation _orientation = Orientation.Horizontal;

        public LayoutGroup()
        {
            ItemWidth = new GridLength(1, GridUnitType.Star);
        }

        public Orientation Orientation
        {
            get { return _orientation; }
            set { _orientation = value; Arrange(); }
        }

        public GridLength ItemWidth { get; set; }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            Arrange();
        }

        internal void Arrange()
        {
            ColumnDefinitions.Clear();
            RowDefinitions.Clear();
            for (int i = 0; i < Children.Count; i++)
            {
                UIElement child = Children[i];
                if (_orientation == Orientation.Horizontal)
                {
                    var panel = child as LayoutPanel;
                    var group = child as LayoutGroup;
                    GridLength width = panel != null ? panel.ItemWidth : group != null ? group.ItemWidth : new GridLength(1, GridUnitType.Star);
                    // 숨긴 패널과 그 캡션 버튼은 너비를 차지하지 않는다.
                    if (child.Visibility == Visibility.Collapsed || child is ToggleButton)
                        width = GridLength.Auto;
                    ColumnDefinitions.Add(new ColumnDefinition { Width = width });
                    SetColumn(child, i);
                    SetRow(child, 0);
                }
                else
                {
                    // In Vertical mode each child gets an equal star row, whether or not it is
                    // collapsed, and no ItemWidth or height setting is read; in DevExpress, hidden
                    // items take no space.
                    RowDefinitions.Add(new RowDefinition());
                    SetRow(child, i);
                    SetColumn(child, 0);
                }
            }
        }
    }

    /// <summary>A panel with its caption above its content.</summary>
    public class LayoutPanel : ContentControl
    {
        public LayoutPanel()
        {
            ItemWidth = new GridLength(1, GridUnitType.Star);
            ShowCaption = true;

            var dock = new FrameworkElementFactory(typeof(DockPanel));
            var caption = new FrameworkElementFactory(typeof(TextBlock));
            caption.SetValue(DockPanel.DockProperty, Dock.Top);
            caption.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            caption.SetValue(TextBlock.MarginProperty, new Thickness(4, 2, 4, 2));
            caption.SetValue(TextBlock.TextProperty, new TemplateBindingExtension(TagProperty));
            dock.AppendChild(caption);
            dock.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(LayoutPanel)) { VisualTree = dock };
        }

        private string _caption;
        private bool _showCaption;

        // 보이는 제목은 Tag에 둔다.
        public string Caption
        {
            get { return _caption; }
            set { _caption = value; Tag = _showCaption ? value : null; }
        }

        public bool ShowCaption
        {
            get { return _showCaption; }
            set { _showCaption = value; Tag = value ? _caption : null; }
        }

        /// <summary>Kept only: panels are not closed.</summary>
        public bool AllowClose { get; set; }

        public GridLength ItemWidth { get; set; }
    }
}

namespace DevExpress.Xpf.Bars
{
    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(BarButtonItem item)
        {
            Item = item;
        }

        public BarButtonItem Item { get; private set; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>A bar item shown as a button.</summary>
    public class BarButtonItem : DependencyObject
    {
        private bool _isVisible = true;

        public event ItemClickEventHandler ItemClick;

        public BarButtonItem()
        {
            Button = new Button { Margin = new Thickness(2), Padding = new Thickness(8, 4, 8, 4) };
            Button.Click += (s, e) =>
            {
                if (ItemClick != null)
                    ItemClick(this, new ItemClickEventArgs(this));
            };
        }

        internal Button Button { get; private set; }

        public object Content
        {
            get { return Button.Content; }
            set { Button.Content = value; }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; Button.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }

    /// <summary>Bar items shown in a panel.</summary>
    public class BarItemCollection : ObservableCollection<BarButtonItem>
    {
        public BarItemCollection(Panel panel)
        {
            CollectionChanged += (s, e) =>
            {
                // Only added items become buttons in the panel: removing or replacing items leaves
                // their buttons in place, unlike DevExpress, where items taken out of a collection
                // are no longer shown.
                if (e.Action == NotifyCollectionChangedAction.Add)
                    foreach (BarButtonItem item in e.NewItems)
                        panel.Children.Add(item.Button);
            };
        }
    }
}

namespace DevExpress.Xpf.Ribbon
{
    using DevExpress.Xpf.Bars;

    public enum RibbonStyle
    {
        Office2010,
        Office2019
    }

    /// <summary>The page category's tabs below the page header items.</summary>
    public class RibbonControl : DockPanel
    {
        public RibbonControl()
        {
            var header = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            SetDock(header, Dock.Top);
            Children.Add(header);
            PageHeaderItems = new BarItemCollection(header);
        }

        public BarItemCollection PageHeaderItems { get; set; }

        /// <summary>Kept only: themes are not rebuilt.</summary>
        public RibbonStyle RibbonStyle { get; set; }

        /// <summary>Kept only: there is no application button.</summary>
        public bool ShowApplicationButton { get; set; }
    }

    public class RibbonDefaultPageCategory : TabControl
    {
    }

    [ContentProperty("Groups")]
    public class RibbonPage : TabItem
    {
        public RibbonPage()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            Content = panel;
            Groups = panel.Children;
        }

        public string Caption
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public UIElementCollection Groups { get; private set; }
    }

    [ContentProperty("Items")]
    public class RibbonPageGroup : GroupBox
    {
        public RibbonPageGroup()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            Content = panel;
            Items = new BarItemCollection(panel);
            Margin = new Thickness(2);
        }

        public string Caption
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public BarItemCollection Items { get; private set; }
    }
}
