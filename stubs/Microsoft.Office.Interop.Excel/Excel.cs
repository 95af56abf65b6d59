// Stand-in for Microsoft.Office.Interop.Excel, the interop assembly of the Excel office program. The
// program can't be had here: workbooks open with one empty sheet whose cells hold nothing, and
// saving, printing, copying and inserting produce nothing.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlDirection
    {
        xlToLeft = -4159
    }

    public enum XlInsertShiftDirection
    {
        xlShiftDown = -4121
    }

    public enum XlFileFormat
    {
        xlCSV = 6,
        xlTextWindows = 20,
        xlHtml = 44,
        xlOpenXMLWorkbook = 51,
        xlExcel8 = 56
    }

    public class Application
    {
        private readonly Workbooks _workbooks = new Workbooks();

        public bool Visible { get; set; }
        public Workbooks Workbooks { get { return _workbooks; } }

        /// <summary>The workbook in front, or null when none is open.</summary>
        public Workbook ActiveWorkbook
        {
            get { return _workbooks.Count == 0 ? null : _workbooks.Items[_workbooks.Count - 1]; }
        }

        public void Quit()
        {
            _workbooks.Items.Clear();
        }
    }

    /// <summary>The open workbooks.</summary>
    public class Workbooks
    {
        internal readonly List<Workbook> Items = new List<Workbook>();

        public int Count { get { return Items.Count; } }

        /// <summary>A file's contents can't be read without the office program: it opens as one empty sheet.</summary>
        public Workbook Open(string filename)
        {
            return Add();
        }

        public Workbook Add()
        {
            Workbook workbook = new Workbook(this);
            Items.Add(workbook);
            return workbook;
        }
    }

    public class Workbook
    {
        private readonly Workbooks _owner;
        private readonly Sheets _worksheets = new Sheets();

        internal Workbook(Workbooks owner)
        {
            _owner = owner;
        }

        public bool Saved { get; set; }
        public Sheets Worksheets { get { return _worksheets; } }

        public void Close(object saveChanges, object filename, object routeWorkbook)
        {
            _owner.Items.Remove(this);
        }

        public void SaveAs(object filename, object fileFormat)
        {
        }

        public void PrintOut(object from, object to, object copies, object preview, object activePrinter,
            object printToFile, object collate, object prToFileName)
        {
        }
    }

    /// <summary>The sheets of a workbook, numbered from 1: one empty sheet.</summary>
    public class Sheets
    {
        private readonly Worksheet _sheet = new Worksheet();

        public int Count { get { return 1; } }
        public object this[object index] { get { return (int)index == 1 ? _sheet : null; } }
    }

    public interface _Worksheet
    {
        string Name { get; set; }

        /// <summary>Cells by address: Range[cell1, cell2].</summary>
        Range Range { get; }

        Range get_Range(object cell1, object cell2);

        Range UsedRange { get; }
    }

    public class Worksheet : _Worksheet
    {
        public string Name { get; set; }
        public Range Range { get { return new Range(); } }

        public Range get_Range(object cell1, object cell2)
        {
            return new Range();
        }

        /// <summary>The sheet is empty, so its used range is the one empty cell A1.</summary>
        public Range UsedRange { get { return new Range(); } }
    }

    /// <summary>A block of cells.</summary>
    public class Range
    {
        public Range this[object cell1, object cell2]
        {
            get { return new Range(); }
        }

        public object Value2 { get; set; }
        public object Formula { get; set; }
        public object HasFormula { get { return Formula is string && ((string)Formula).StartsWith("="); } }
        public Range Rows { get { return this; } }
        public Range EntireRow { get { return this; } }

        public object Copy(object destination)
        {
            return true;
        }

        public object Insert(object shift, object copyOrigin)
        {
            return true;
        }

        public object Delete(object shift)
        {
            return true;
        }
    }
}
