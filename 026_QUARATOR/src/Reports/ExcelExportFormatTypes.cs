/*
 * Lists the file formats an Excel report can be saved in, keyed by the Excel interop XlFileFormat
 * code; GetFormat casts a stored code back to that enum.
 */
using Microsoft.Office.Interop.Excel;

namespace QUARATOR.Reports
{
    /// <summary>
    /// Форматы вывода в файл отчетов Excel; код формата - значение XlFileFormat.
    /// </summary>
    public class ExcelExportFormatTypes : ExportFormatTypeCollection
    {
        public ExcelExportFormatTypes()
        {
            Add(new ExportFormatType((int)XlFileFormat.xlExcel8, "Excel", ".xls"));
            Add(new ExportFormatType((int)XlFileFormat.xlOpenXMLWorkbook, "ExcelWorkbook", ".xlsx"));
            Add(new ExportFormatType((int)XlFileFormat.xlCSV, "CSV", ".csv"));
            Add(new ExportFormatType((int)XlFileFormat.xlTextWindows, "TXT", ".txt"));
            Add(new ExportFormatType((int)XlFileFormat.xlHtml, "HTML", ".html"));
        }

        /// <summary>
        /// There is no range check, so a Crystal or Word code converts silently to whatever
        /// XlFileFormat has the same number.
        /// </summary>
        public static XlFileFormat GetFormat(int value)
        {
            return (XlFileFormat)value;
        }
    }
}
