// Stand-in for the DevExpress WPF controls (DevExpress.Xpf.Grid): a grid over a WPF DataGrid, one column per GridColumn.
// Grouping and paging are not rebuilt; their properties are only kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ClosedXML.Excel;

namespace DevExpress.Xpf.Grid
{
    public enum MultiSelectMode
    {
        None,
        Row
    }

    public struct RowHandle
    {
        public RowHandle(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }

        public static implicit operator RowHandle(int value)
        {
            return new RowHandle(value);
        }
    }

    public class TableViewHitInfo
    {
        public TableViewHitInfo(int rowHandle)
        {
            RowHandle = rowHandle;
        }

        public int RowHandle { get; private set; }
    }

    public class RowDoubleClickEventArgs : RoutedEventArgs
    {
        public RowDoubleClickEventArgs(int rowHandle)
        {
            HitInfo = new TableViewHitInfo(rowHandle);
        }

        public TableViewHitInfo HitInfo { get; private set; }
    }

    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);

    public class GridSelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);

    public class GridColumn : DependencyObject
    {
        private bool _visible = true;
        private object _header;

        public string FieldName { get; set; }

        public object Header
        {
            get { return _header; }
            set
            {
                _header = value;
                if (Column != null)
                    Column.Header = value ?? FieldName;
            }
        }
        public DataTemplate CellTemplate { get; set; }

        /// <summary>Kept only: grouping is not rebuilt.</summary>
        public int GroupIndex { get; set; }

        internal DataGridColumn Column { get; set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                if (Column != null)
                    Column.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        internal object GetValue(object row)
        {
            if (row is System.Data.DataRowView drv)
                return drv.Row.Table.Columns.Contains(FieldName) ? drv[FieldName] : null;
            var prop = row == null || FieldName == null ? null : TypeDescriptor.GetProperties(row)[FieldName];
            return prop == null ? null : prop.GetValue(row);
        }
    }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        /// <summary>The column of that FieldName, or null.</summary>
        public GridColumn this[string fieldName]
        {
            get { return this.FirstOrDefault(c => c.FieldName == fieldName); }
        }
    }

    /// <summary>The DataContext a CellTemplate sees: bindings read RowData.Row.x.</summary>
    public class GridCellData
    {
        public GridCellData(object row)
        {
            RowData = new RowData { Row = row };
        }

        public RowData RowData { get; private set; }
    }

    public class RowData
    {
        public object Row { get; set; }
    }

    internal class CellDataConverter : IValueConverter
    {
        public static readonly CellDataConverter Instance = new CellDataConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new GridCellData(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class TableView : DependencyObject
    {
        private bool _allowEditing = true;

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event RowDoubleClickEventHandler RowDoubleClick;

        internal GridControl Grid { get; set; }

        public bool AllowEditing
        {
            get { return _allowEditing; }
            set { _allowEditing = value; if (Grid != null) Grid.ApplyView(); }
        }

        /// <summary>Kept only: the group panel is not rebuilt.</summary>
        public bool ShowGroupPanel { get; set; }

        /// <summary>Kept only: paging is not rebuilt.</summary>
        public bool AllowPaging { get; set; }

        internal void RaiseMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (MouseLeftButtonDown != null)
                MouseLeftButtonDown(this, e);
        }

        internal void RaiseRowDoubleClick(int rowHandle)
        {
            if (RowDoubleClick != null)
                RowDoubleClick(this, new RowDoubleClickEventArgs(rowHandle));
        }

        // 보이는 열과 행을 내보낸다.
        private List<GridColumn> VisibleColumns()
        {
            return Grid.Columns.Where(c => c.Visible).ToList();
        }

        public void ExportToXlsx(string path)
        {
            var columns = VisibleColumns();
            using (var book = new XLWorkbook())
            {
                var sheet = book.Worksheets.Add("Sheet1");
                for (int c = 0; c < columns.Count; c++)
                    sheet.Cell(1, c + 1).Value = Convert.ToString(columns[c].Header ?? columns[c].FieldName);
                int r = 2;
                foreach (object row in Grid.Rows())
                {
                    for (int c = 0; c < columns.Count; c++)
                        sheet.Cell(r, c + 1).Value = Convert.ToString(columns[c].GetValue(row));
                    r++;
                }
                book.SaveAs(path);
            }
        }

        public void ExportToCsv(string path)
        {
            var columns = VisibleColumns();
            var sb = new StringBuilder();
            sb.AppendLine(string.Join(",", columns.Select(c => Csv(c.Header ?? c.FieldName))));
            foreach (object row in Grid.Rows())
                sb.AppendLine(string.Join(",", columns.Select(c => Csv(c.GetValue(row)))));
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(true));
        }

        private static string Csv(object value)
        {
            string s = Convert.ToString(value) ?? "";
            return s.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + s.Replace("\"", "\"\"") + "\"" : s;
        }

        public void ExportToImage(string path)
        {
            var target = Grid.InnerGrid;
            // 화면 밖의 행까지 모두 그리도록 높이 제한 없이 다시 잰다.
            target.Measure(new Size(target.ActualWidth, double.PositiveInfinity));
            target.Arrange(new Rect(0, 0, target.ActualWidth, target.DesiredSize.Height));
            var bitmap = new RenderTargetBitmap(Math.Max(1, (int)target.ActualWidth), Math.Max(1, (int)target.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(target);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = File.Create(path))
                encoder.Save(stream);
            Grid.InvalidateMeasure();
        }
    }

    /// <summary>Grid of rows, one DataGrid column per GridColumn.</summary>
    public class GridControl : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(GridControl),
                new PropertyMetadata(null, (d, e) => ((GridControl)d)._grid.ItemsSource = (IEnumerable)e.NewValue));

        private readonly DataGrid _grid = new DataGrid();
        private TableView _view;
        private MultiSelectMode _selectionMode;
        private string _filterString;

        public event GridSelectionChangedEventHandler SelectionChanged;

        public GridControl()
        {
            Columns = new GridColumnCollection();
            Columns.CollectionChanged += (s, e) => BuildColumns();
            _grid.AutoGenerateColumns = false;
            _grid.CanUserAddRows = false;
            _grid.HeadersVisibility = DataGridHeadersVisibility.Column;
            _grid.SelectionUnit = DataGridSelectionUnit.FullRow;
            _grid.SelectionMode = DataGridSelectionMode.Single;
            _grid.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource == _grid && SelectionChanged != null)
                    SelectionChanged(this, new GridSelectionChangedEventArgs());
            };
            _grid.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler((s, e) =>
            {
                if (_view != null)
                    _view.RaiseMouseLeftButtonDown(e);
            }), true);
            _grid.MouseDoubleClick += (s, e) =>
            {
                var row = ItemsControl.ContainerFromElement(_grid, e.OriginalSource as DependencyObject) as DataGridRow;
                if (row != null && _view != null)
                    _view.RaiseRowDoubleClick(row.GetIndex());
            };
            Content = _grid;
            View = new TableView();
        }

        internal DataGrid InnerGrid
        {
            get { return _grid; }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public GridColumnCollection Columns { get; set; }

        public TableView View
        {
            get { return _view; }
            set { _view = value; _view.Grid = this; ApplyView(); }
        }

        public MultiSelectMode SelectionMode
        {
            get { return _selectionMode; }
            set
            {
                _selectionMode = value;
                _grid.SelectionMode = value == MultiSelectMode.Row ? DataGridSelectionMode.Extended : DataGridSelectionMode.Single;
            }
        }

        /// <summary>
        /// Read-only here and taken from the DataGrid's selected item; in DevExpress, CurrentItem
        /// is the focused row and can also be set.
        /// </summary>
        public object CurrentItem
        {
            get { return _grid.SelectedItem; }
        }

        public IList SelectedItems
        {
            get { return _grid.SelectedItems; }
        }

        /// <summary>An empty string removes the row filter.</summary>
        public string FilterString
        {
            get { return _filterString; }
            set
            {
                _filterString = value;
                // A non-empty string is only stored and filters no rows; in DevExpress,
                // FilterString is a criteria expression that the grid applies to its rows.
                if (string.IsNullOrEmpty(value))
                    _grid.Items.Filter = null;
            }
        }

        /// <summary>Kept only: grouping is not rebuilt.</summary>
        public bool AutoExpandAllGroups { get; set; }

        public int[] GetSelectedRowHandles()
        {
            return _grid.SelectedItems.Cast<object>().Select(i => _grid.Items.IndexOf(i)).ToArray();
        }

        public void SelectItem(int rowHandle)
        {
            if (rowHandle < 0 || rowHandle >= _grid.Items.Count) return;
            if (_grid.SelectionMode == DataGridSelectionMode.Single)
                _grid.SelectedItem = _grid.Items[rowHandle];
            else if (!_grid.SelectedItems.Contains(_grid.Items[rowHandle]))
                _grid.SelectedItems.Add(_grid.Items[rowHandle]);
        }

        public void UnselectItem(int rowHandle)
        {
            if (rowHandle < 0 || rowHandle >= _grid.Items.Count) return;
            if (_grid.SelectionMode == DataGridSelectionMode.Single)
                _grid.UnselectAll();
            else
                _grid.SelectedItems.Remove(_grid.Items[rowHandle]);
        }

        internal IEnumerable Rows()
        {
            return _grid.Items.Cast<object>().ToList();
        }

        internal void ApplyView()
        {
            _grid.IsReadOnly = _view != null && !_view.AllowEditing;
        }

        private void BuildColumns()
        {
            _grid.Columns.Clear();
            foreach (GridColumn column in Columns)
            {
                DataGridColumn gridColumn;
                if (column.CellTemplate != null)
                {
                    var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
                    presenter.SetBinding(ContentPresenter.ContentProperty, new Binding { Converter = CellDataConverter.Instance });
                    presenter.SetValue(ContentPresenter.ContentTemplateProperty, column.CellTemplate);
                    gridColumn = new DataGridTemplateColumn { CellTemplate = new DataTemplate { VisualTree = presenter } };
                }
                else
                {
                    gridColumn = new DataGridTextColumn { Binding = new Binding(column.FieldName) { Mode = BindingMode.OneWay } };
                }
                gridColumn.Header = column.Header ?? column.FieldName;
                gridColumn.Visibility = column.Visible ? Visibility.Visible : Visibility.Collapsed;
                column.Column = gridColumn;
                _grid.Columns.Add(gridColumn);
            }
        }
    }
}
