// Stand-in for the DevExpress spreadsheet API (DevExpress.Spreadsheet): reads and writes xlsx through ClosedXML.
using System;
using System.Collections.Generic;
using System.Drawing;
using ClosedXML.Excel;

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat
    {
        Xlsx
    }

    public enum BorderLineStyle
    {
        None,
        Thin
    }

    public class Workbook : IDisposable
    {
        private XLWorkbook _book = new XLWorkbook();

        public IList<Worksheet> Worksheets { get; private set; }

        public Workbook()
        {
            // A new DevExpress Workbook holds one empty worksheet. Here Worksheets stays empty
            // until LoadDocument fills it.
            Worksheets = new List<Worksheet>();
        }

        public void LoadDocument(string path, DocumentFormat format)
        {
            _book = new XLWorkbook(path);
            Worksheets = new List<Worksheet>();
            foreach (IXLWorksheet sheet in _book.Worksheets)
                Worksheets.Add(new Worksheet(sheet));
        }

        public void SaveDocument(string path)
        {
            _book.SaveAs(path);
        }

        public void Dispose()
        {
            _book.Dispose();
        }
    }

    public class Worksheet
    {
        private readonly IXLWorksheet _sheet;

        internal Worksheet(IXLWorksheet sheet)
        {
            _sheet = sheet;
            Cells = new CellCollection(sheet);
        }

        public CellCollection Cells { get; private set; }

        /// <summary>From A1 to the last used cell.</summary>
        public CellRange GetDataRange()
        {
            IXLRow last = _sheet.LastRowUsed();
            return new CellRange(last == null ? 0 : last.RowNumber());
        }
    }

    public class CellRange
    {
        internal CellRange(int rowCount)
        {
            RowCount = rowCount;
        }

        public int RowCount { get; private set; }
    }

    public class CellCollection
    {
        private readonly IXLWorksheet _sheet;

        internal CellCollection(IXLWorksheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>Zero-based row and column.</summary>
        public Cell this[int row, int column]
        {
            get { return new Cell(_sheet.Cell(row + 1, column + 1)); }
        }
    }

    public class Cell
    {
        private readonly IXLCell _cell;

        internal Cell(IXLCell cell)
        {
            _cell = cell;
            Formatting = new Formatting(cell);
        }

        /// <summary>The cell's text; "" for an empty cell.</summary>
        public string Value
        {
            // DevExpress returns a CellValue that keeps numbers, dates and text apart; this stub
            // returns only the text.
            get { return _cell.Value.ToString(); }
        }

        public Formatting Formatting { get; private set; }
    }

    public class Formatting
    {
        internal Formatting(IXLCell cell)
        {
            Borders = new Borders(cell);
        }

        public Borders Borders { get; private set; }
    }

    public class Borders
    {
        private readonly IXLCell _cell;

        internal Borders(IXLCell cell)
        {
            _cell = cell;
        }

        public void RemoveBorders()
        {
            _cell.Style.Border.OutsideBorder = XLBorderStyleValues.None;
        }

        public void SetOutsideBorders(Color color, BorderLineStyle style)
        {
            _cell.Style.Border.OutsideBorder = style == BorderLineStyle.Thin ? XLBorderStyleValues.Thin : XLBorderStyleValues.None;
            _cell.Style.Border.OutsideBorderColor = XLColor.FromColor(color);
        }
    }
}
