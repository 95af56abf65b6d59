using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Office.Interop.Excel;
using QUARATOR.Common;

namespace QUARATOR.DataExport
{
    /// <summary>
    /// Work with Excel workbooks: opening a template, reading a sheet into an array, showing rows,
    /// saving, and the addresses of cells. Sheets, rows and columns are numbered from 1.
    /// </summary>
    public static class ExcelWorking
    {
        /// <summary>Starts Excel with the workbook at the given path open.</summary>
        public static Microsoft.Office.Interop.Excel.Application OpenExcel(string path)
        {
            var application = new Microsoft.Office.Interop.Excel.Application();
            application.Workbooks.Open(path);
            return application;
        }

        /// <summary>The values of the first sheet's used range, numbered from 1 in both dimensions.</summary>
        public static object[,] GetArray(string fileName)
        {
            var application = OpenExcel(fileName);
            try
            {
                return (object[,])getList(application.ActiveWorkbook, 1).UsedRange.Value2;
            }
            finally
            {
                application.Quit();
            }
        }

        /// <summary>Shows the rows in a new workbook under a header row of the columns' texts.</summary>
        public static void Show_Data_In_Excel(List<List<RCellValue>> data, List<RCellValue> columns, string name)
        {
            var application = new Microsoft.Office.Interop.Excel.Application();
            _Worksheet sheet = getList(application.Workbooks.Add(), 1);
            sheet.Name = name;
            for (int column = 0; column < columns.Count; column++)
            {
                SetValue(sheet, 1, column + 1, columns[column].Text);
            }
            for (int row = 0; row < data.Count; row++)
            {
                for (int column = 0; column < data[row].Count; column++)
                {
                    RCellValue cell = data[row][column];
                    decimal number;
                    // Cells typed as decimal go in as numbers when their text reads as one.
                    object value = cell.Type == typeof(decimal)
                                   && decimal.TryParse(cell.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out number)
                        ? (object)number : cell.Text;
                    SetValue(sheet, row + 2, column + 1, value);
                }
            }
            application.Visible = true;
        }

        public static _Worksheet getList(Workbook workbook, int index)
        {
            return (_Worksheet)workbook.Worksheets[index];
        }

        public static int LastRow(_Worksheet sheet)
        {
            return ((object[,])sheet.UsedRange.Value2).GetUpperBound(0);
        }

        public static int LastColumn(_Worksheet sheet)
        {
            return ((object[,])sheet.UsedRange.Value2).GetUpperBound(1);
        }

        public static void SaveAs(Workbook workbook, string path, XlFileFormat format)
        {
            workbook.SaveAs(path, format);
        }

        /// <summary>The letters of a column: 1 is A, 26 is Z, 27 is AA.</summary>
        public static string LetterAddres(int column)
        {
            string letters = String.Empty;
            for (; column > 0; column = (column - 1) / 26)
            {
                letters = (char)('A' + (column - 1) % 26) + letters;
            }
            return letters;
        }

        private static void SetValue(_Worksheet sheet, int row, int column, object value)
        {
            string address = LetterAddres(column) + row;
            sheet.get_Range(address, Type.Missing).Value2 = value;
        }
    }
}
