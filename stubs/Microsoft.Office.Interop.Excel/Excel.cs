// Stand-in for Microsoft.Office.Interop.Excel, the interop assembly of the Excel office program. The
// program can't be had here: an Application opens no workbook, and ranges keep the values written to
// them without computing, saving or printing anything.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlDirection
    {
        xlDown = -4121,
        xlToLeft = -4159,
        xlToRight = -4161,
        xlUp = -4162
    }

    public enum XlInsertShiftDirection
    {
        xlShiftDown = -4121,
        xlShiftToRight = -4161
    }

    public enum XlFileFormat
    {
        xlWorkbookNormal = -4143,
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
            var workbook = new Workbook();
            workbook.Worksheets.Items.Add(new Worksheet());
            Items.Add(workbook);
            return workbook;
        }
    }

    public class Workbook
    {
        private readonly Sheets _worksheets = new Sheets();

        public bool Saved { get; set; }
        public Sheets Worksheets { get { return _worksheets; } }

        public void Close(object saveChanges, object filename, object routeWorkbook)
        {
        }

        /// <summary>Nothing is written: the file format belongs to the office program.</summary>
        public void SaveAs(object filename, object fileFormat)
        {
            Saved = true;
        }

        public void PrintOut(object from, object to, object copies, object preview, object activePrinter,
            object printToFile, object collate, object prToFileName)
        {
        }
    }

    /// <summary>The sheets of a workbook, numbered from 1.</summary>
    public class Sheets
    {
        internal readonly List<_Worksheet> Items = new List<_Worksheet>();

        public int Count { get { return Items.Count; } }
        public object this[object index] { get { return Items[(int)index - 1]; } }
    }

    public interface _Worksheet
    {
        string Name { get; set; }

        /// <summary>Cells by address: Range[cell1, cell2].</summary>
        Range Range { get; }

        Range get_Range(object cell1, object cell2);

        /// <summary>The block from A1 to the last cell that holds a value; its Value2 is a 1-based array.</summary>
        Range UsedRange { get; }
    }

    public class Worksheet : _Worksheet
    {
        private readonly Range _range;
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public Worksheet()
        {
            _range = new Range(this, null, null);
        }

        public string Name { get; set; }
        public Range Range { get { return _range; } }

        public Range get_Range(object cell1, object cell2)
        {
            return new Range(this, cell1, cell2);
        }

        public Range UsedRange
        {
            get
            {
                int rows = 0, columns = 0;
                foreach (string address in Values.Keys)
                {
                    rows = System.Math.Max(rows, Range.RowOf(address));
                    columns = System.Math.Max(columns, Range.ColumnOf(address));
                }
                var values = (object[,])System.Array.CreateInstance(typeof(object), new[] { rows, columns }, new[] { 1, 1 });
                foreach (KeyValuePair<string, object> cell in Values)
                {
                    values[Range.RowOf(cell.Key), Range.ColumnOf(cell.Key)] = cell.Value;
                }
                return new Range(this, "A1", null) { RowsCount = -1, Value2 = values };
            }
        }
    }

    /// <summary>A block of cells between two addresses.</summary>
    public class Range
    {
        private readonly _Worksheet _sheet;

        internal Range(_Worksheet sheet, object cell1, object cell2)
        {
            _sheet = sheet;
            Cell1 = cell1;
            Cell2 = cell2;
        }

        internal object Cell1 { get; private set; }
        internal object Cell2 { get; private set; }

        public Range this[object cell1, object cell2]
        {
            get { return _sheet.get_Range(cell1, cell2); }
        }

        private object _value2;

        /// <summary>A single cell's value is kept by its sheet, so another range of the same address reads it.</summary>
        public object Value2
        {
            get
            {
                var sheet = _sheet as Worksheet;
                object value;
                return IsCell && sheet != null
                    ? (sheet.Values.TryGetValue(((string)Cell1).ToUpperInvariant(), out value) ? value : null) : _value2;
            }
            set
            {
                var sheet = _sheet as Worksheet;
                if (IsCell && sheet != null)
                    sheet.Values[((string)Cell1).ToUpperInvariant()] = value;
                else
                    _value2 = value;
            }
        }

        private bool IsCell
        {
            get { return Cell1 is string && (Cell2 == null || Cell2 is System.Reflection.Missing || Equals(Cell1, Cell2)) && RowsCount == 0; }
        }

        /// <summary>Set for a used range, whose Value2 is the whole block.</summary>
        internal int RowsCount { get; set; }

        internal static int RowOf(string address)
        {
            return int.Parse(address.TrimStart('A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N',
                'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'));
        }

        internal static int ColumnOf(string address)
        {
            int column = 0;
            foreach (char c in address)
            {
                if (c < 'A' || c > 'Z') break;
                column = column * 26 + (c - 'A' + 1);
            }
            return column;
        }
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
