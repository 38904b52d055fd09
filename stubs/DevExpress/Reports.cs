// Stand-in for the DevExpress reporting API (DevExpress.XtraReports.UI, .XtraPrinting): writes a report's data source into a PDF through PDFsharp.
using System;
using System.Collections;
using System.Reflection;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace DevExpress.XtraPrinting
{
    public enum PdfACompatibility
    {
        None,
        PdfA1b,
        PdfA2b,
        PdfA3b
    }

    public class PdfExportOptions
    {
        /// <summary>Kept only: the PDF is written as plain PDF.</summary>
        public PdfACompatibility PdfACompatibility { get; set; }
    }
}

namespace DevExpress.XtraReports.UI
{
    using DevExpress.XtraPrinting;

    /// <summary>Writes each row of DataSource, with its members and their members, as lines of text.</summary>
    public class XtraReport
    {
        private const double Margin = 40;

        private PdfDocument _document;
        private PdfPage _page;
        private XGraphics _graphics;
        private XFont _font;
        private double _y;

        public object DataSource { get; set; }

        /// <summary>
        /// DevExpress renders the report's designed bands and controls. This stub ignores any
        /// layout and writes only DataSource's public members, at most three levels deep, in
        /// 10-point Malgun Gothic.
        /// </summary>
        public void ExportToPdf(string path, PdfExportOptions options)
        {
            if (OperatingSystem.IsWindows())
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;

            _document = new PdfDocument();
            _font = new XFont("Malgun Gothic", 10);
            NewPage();
            IEnumerable rows = DataSource as IEnumerable ?? new[] { DataSource };
            foreach (object row in rows)
            {
                WriteMembers(row, 0);
                NewPage();
            }
            _graphics.Dispose();
            if (_document.PageCount > 1)
                _document.Pages.RemoveAt(_document.PageCount - 1);
            _document.Save(path);
        }

        // 값이 단순하면 한 줄로, 아니면 그 멤버를 들여 쓴다.
        private void WriteMembers(object value, int depth)
        {
            if (value == null || depth > 2) return;
            foreach (MemberInfo member in value.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                object memberValue;
                if (member is PropertyInfo p && p.GetIndexParameters().Length == 0)
                    memberValue = p.GetValue(value);
                else if (member is FieldInfo f)
                    memberValue = f.GetValue(value);
                else
                    continue;

                if (memberValue == null || IsSimple(memberValue))
                {
                    WriteLine(depth, member.Name + " : " + memberValue);
                }
                else if (memberValue is IEnumerable list)
                {
                    WriteLine(depth, member.Name);
                    foreach (object item in list)
                    {
                        if (IsSimple(item)) WriteLine(depth + 1, Convert.ToString(item));
                        else WriteMembers(item, depth + 1);
                    }
                }
                else
                {
                    WriteLine(depth, member.Name);
                    WriteMembers(memberValue, depth + 1);
                }
            }
        }

        private static bool IsSimple(object value)
        {
            return value == null || value is string || value.GetType().IsPrimitive || value is decimal || value is DateTime || value.GetType().IsEnum;
        }

        private void WriteLine(int depth, string text)
        {
            if (_y > _page.Height.Point - Margin)
                NewPage();
            _graphics.DrawString(text, _font, XBrushes.Black, new XPoint(Margin + depth * 16, _y));
            _y += 14;
        }

        private void NewPage()
        {
            if (_graphics != null)
                _graphics.Dispose();
            _page = _document.AddPage();
            _graphics = XGraphics.FromPdfPage(_page);
            _y = Margin;
        }
    }
}
