/*
 * Lists the file formats a Word report can be saved in, keyed by the Word interop WdSaveFormat
 * code; GetFormat casts a stored code back to that enum.
 */
using Microsoft.Office.Interop.Word;

namespace QUARATOR.Reports
{
    /// <summary>
    /// Форматы вывода в файл отчетов Word; код формата - значение WdSaveFormat.
    /// </summary>
    public class WordExportFormatTypes : ExportFormatTypeCollection
    {
        public WordExportFormatTypes()
        {
            // Unlike the other entries, this one passes a second name, WORD, after the display
            // name Word.
            Add(new ExportFormatType((int)WdSaveFormat.wdFormatDocument, "Word", "WORD", ".doc"));
            Add(new ExportFormatType((int)WdSaveFormat.wdFormatRTF, "RTF", ".rtf"));
            Add(new ExportFormatType((int)WdSaveFormat.wdFormatPDF, "PDF", ".pdf"));
            Add(new ExportFormatType((int)WdSaveFormat.wdFormatHTML, "HTML", ".html"));
            // Plain text is the only entry given two more strings, the code page names
            // windows-1251 and cp866.
            Add(new ExportFormatType((int)WdSaveFormat.wdFormatText, "TXT", ".txt", "windows-1251", "cp866"));
            Add(new ExportFormatType((int)WdSaveFormat.wdFormatDOSText, "DOSTXT", ".txt"));
            Add(new ExportFormatType((int)WdSaveFormat.wdFormatXPS, "XPS", ".xps"));
        }

        public static WdSaveFormat GetFormat(int value)
        {
            return (WdSaveFormat)value;
        }
    }
}
