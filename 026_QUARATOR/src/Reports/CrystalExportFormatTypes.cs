/*
 * Lists the export file formats offered for Crystal reports, each pairing a Crystal export format
 * code with a display name and file extension; GetFormat turns a stored code back into the Crystal
 * enum.
 */
namespace QUARATOR.Reports
{
    /// <summary>
    /// Форматы вывода в файл отчетов Crystal; код формата - значение
    /// CrystalDecisions.Shared.ExportFormatType (например, 9 - текст).
    /// </summary>
    public class CrystalExportFormatTypes : ExportFormatTypeCollection
    {
        public CrystalExportFormatTypes()
        {
            // Two extensions repeat: .xls serves Excel and ExcelRecord, and .rtf serves RTF and
            // ERTF. An extension alone therefore cannot identify the format; only the code does.
            Add(Create(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, "PDF", ".pdf"));
            Add(Create(CrystalDecisions.Shared.ExportFormatType.CharacterSeparatedValues, "CSV", ".csv"));
            Add(Create(CrystalDecisions.Shared.ExportFormatType.Excel, "Excel", ".xls"));
            Add(Create(CrystalDecisions.Shared.ExportFormatType.ExcelRecord, "ExcelRecord", ".xls"));
            Add(Create(CrystalDecisions.Shared.ExportFormatType.ExcelWorkbook, "ExcelWorkbook", ".xlsx"));
            Add(Create(CrystalDecisions.Shared.ExportFormatType.WordForWindows, "Word", ".doc"));
            Add(Create(CrystalDecisions.Shared.ExportFormatType.RichText, "RTF", ".rtf"));
            Add(Create(CrystalDecisions.Shared.ExportFormatType.EditableRTF, "ERTF", ".rtf"));
            Add(Create(CrystalDecisions.Shared.ExportFormatType.CrystalReport, "RPT", ".rpt"));
            Add(Create(CrystalDecisions.Shared.ExportFormatType.RPTR, "RPTR", ".rptr"));
            Add(Create(CrystalDecisions.Shared.ExportFormatType.Xml, "XML", ".xml"));
            Add(Create(CrystalDecisions.Shared.ExportFormatType.Text, "TXT", ".txt"));
        }

        /// <summary>
        /// Casts the enum to its integer so the shared ExportFormatType can hold Crystal, Excel and
        /// Word codes alike.
        /// </summary>
        private static ExportFormatType Create(CrystalDecisions.Shared.ExportFormatType format, string name, string extension)
        {
            return new ExportFormatType((int)format, name, extension);
        }

        public static CrystalDecisions.Shared.ExportFormatType GetFormat(int value)
        {
            // A plain cast with no check: any integer converts, and one that is no member of the
            // Crystal enum passes through unnamed.
            return (CrystalDecisions.Shared.ExportFormatType)value;
        }
    }
}
