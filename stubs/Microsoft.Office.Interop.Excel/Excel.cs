/*
 * Stand-in for Microsoft Excel's interop types (Excel is a host program and is not rebuilt). It
 * holds just the types and members FlowCalc's Excel batch calls, so that code builds and runs up
 * to Excel: without Excel there is no workbook to open, and Workbooks.Open says so.
 */
using System;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    public class Application
    {
        public bool Visible { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
        public void Quit() { }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null,
            object Password = null, object WriteResPassword = null, object IgnoreReadOnlyRecommended = null,
            object Origin = null, object Delimiter = null, object Editable = null, object Notify = null,
            object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            throw new InvalidOperationException("Microsoft Excel is not installed; cannot open " + Filename + ".");
        }
    }

    public abstract class Workbook
    {
        public abstract Sheets Sheets { get; }
        public abstract void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null);
    }

    public abstract class Sheets
    {
        public abstract int Count { get; }
        public abstract dynamic this[int index] { get; }
    }

    public abstract class Worksheet
    {
        public abstract string Name { get; }
        public abstract Range UsedRange { get; }
        public abstract void SaveAs(string Filename, object FileFormat = null, object Password = null,
            object WriteResPassword = null, object ReadOnlyRecommended = null, object CreateBackup = null,
            object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null);
    }

    public abstract class Range
    {
        public abstract Range Columns { get; }
        public abstract Range Rows { get; }
        public abstract Range Cells { get; }
        public abstract int Count { get; }
        public abstract dynamic this[int row, int column] { get; }
        public abstract dynamic Value2 { get; set; }
    }
}
