using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using QUARATOR.Collection;
using Microsoft.Office.Interop.Word;

namespace QUARATOR.Reports
{
    public static partial class WordReporting
    {
        private const string MergeFieldPrefix = " MERGEFIELD";

        /// <summary>
        /// Builds one Word document from the template with a filled copy of it for each row: every
        /// merge field named as a column gets the row's value. Each copy after the first starts on a
        /// new page when a document is made for each record, else goes on in the same page. Word is
        /// started when none is given.
        /// </summary>
        public static Document MadeWordFile(ref Microsoft.Office.Interop.Word.Application wordAppl, ObservableCollection<CYDALIXDataRowWrapper> collection,
            string templatePath, ref ProgressRefl progress, bool newWordDocumentForEachRecord, ref bool? hasWingdings)
        {
            if (progress == null)
                progress = new ProgressRefl(null);
            if (wordAppl == null)
                wordAppl = new Microsoft.Office.Interop.Word.Application();
            wordAppl.Visible = false;

            object template = templatePath;
            object sectionBreak = newWordDocumentForEachRecord ? WdSectionStart.wdSectionNewPage : WdSectionStart.wdSectionContinuous;
            string tempPath = Path.GetTempFileName() + ".doc";
            object tempFile = tempPath;

            Document finalDoc = wordAppl.Documents.Add(ref _empty, ref _empty, ref _empty, ref _empty);
            progress.ProgressDescr = "Заполняем поля";
            progress.ProgressMax = collection.Count;
            int count = 0;
            lock (collection)
                foreach (CYDALIXDataRowWrapper row in collection)
                {
                    Document rowDoc = wordAppl.Documents.Add(ref template, ref _empty, ref _empty, ref _empty);
                    rowDoc.Activate();
                    foreach (Microsoft.Office.Interop.Word.Field field in rowDoc.Fields)
                    {
                        string fieldName = GetMergeFieldName(field.Code == null ? null : field.Code.Text);
                        if (fieldName == null)
                            continue;
                        foreach (DataColumn column in row.Row.Table.Columns)
                        {
                            if (string.Equals(column.ColumnName, fieldName, StringComparison.OrdinalIgnoreCase))
                            {
                                field.Select();
                                wordAppl.Selection.TypeText(GetTextValue(row, column));
                                break;
                            }
                        }
                    }
                    rowDoc.SaveAs(ref tempFile, ref _empty, ref _empty, ref _empty, ref _empty, ref _empty, ref _empty, ref _empty,
                        ref _empty, ref _empty, ref _empty, ref _empty, ref _empty, ref _empty, ref _empty, ref _empty);
                    rowDoc.Close(ref _fals, ref _empty, ref _empty);

                    finalDoc.Activate();
                    if (count > 0)
                        wordAppl.Selection.InsertBreak(ref sectionBreak);
                    wordAppl.Selection.InsertFile(tempPath, ref _empty, ref _empty, ref _empty, ref _empty);
                    count++;
                    progress.Progress = count;
                }
            if (File.Exists(tempPath))
                File.Delete(tempPath);
            return finalDoc;
        }

        /// <summary>
        /// The name of a merge field from its code (" MERGEFIELD  Name  \* MERGEFORMAT"), null for other fields
        /// </summary>
        private static string GetMergeFieldName(string fieldCode)
        {
            if (fieldCode == null || !fieldCode.StartsWith(MergeFieldPrefix))
                return null;
            string name = fieldCode.Substring(MergeFieldPrefix.Length);
            int switches = name.IndexOf('\\');
            if (switches >= 0)
                name = name.Substring(0, switches);
            return name.Trim().Replace("\"", "");
        }
    }
}
