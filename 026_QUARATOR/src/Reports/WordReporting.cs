/*
 * Fills a Word template with data rows and sends the result to the screen, a printer, a matrix
 * printer or a file. ExecuteReport falls back to ROpenOfficeReport when Word is absent and checks
 * the template. It then exports the whole collection, or, with file division, each group of rows
 * to its own file. ExecuteSimple uses a local template copy when WorkingWitchWord.ExistWord2010
 * reports true, builds the document with MadeWordFile and routes it by direction. CloseTemplate
 * quits Word once no documents remain, and GetTextValue turns a cell into display text.
 */
using System;
using System.Collections.Generic;

using System.Collections.ObjectModel;
using System.Linq;
using System.Data;
using System.IO;


using Microsoft.Win32.SafeHandles;
using System.Windows;
using System.Windows.Interop;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.DataExport;
using QUARATOR.Protocol.Core;
using QUARATOR.Reports;
using Microsoft.Office.Interop.Word;
using Window = Microsoft.Office.Interop.Word.Window;

namespace QUARATOR.Reports
{
    public static partial class WordReporting
    {
        /// <summary>
        /// Word interop takes optional arguments as ref object, so these boxed values are kept as
        /// shared fields. _fals passes false, and _empty passes Type.Missing to leave an argument
        /// at Word's default.
        /// </summary>
        static object _fals = false;
        static object _empty = System.Type.Missing;
        static object _oFont = "Wingdings";
        static object _oUnicode = true;
        static object _oBias = WdFontBias.wdFontBiasDontCare;

        /// <summary>
        /// This field is passed by value into ExecuteSimple. A Word instance that MadeWordFile
        /// assigns there through ref stays in ExecuteSimple's own parameter and is not stored back
        /// here.
        /// </summary>
        private static Microsoft.Office.Interop.Word.Application _wordAppl;

        /// <summary>
        /// Вывод отчета в ворд
        /// </summary>
        public static void ExecuteReport(CydaLixReport report, CYDALIXCollection collection, string templatePath, ProgressRefl progress,
                                  string savePath, ExportFormatType formatType, ExportDirection direction, bool fileDivision, int printCopies, bool newWordDocumentForEachRecord, ref bool? hasWingdings)
        {            

            QUARATOR.Common.REnvironment.Current.Protocol.PutDebugMessage("вывод отчета в ворд");
            // Without Word, the report goes to OpenOffice with the same arguments and a null
            // encoding. Without either program, the error is flagged and nothing is exported.
            if (!WorkingWitchWord.ExistWord())
            {
                if (OpenOfficeWriter.IsOOoInstalled())
                {
                    global::ROpenOfficeReport.ExecuteReport(report, collection, templatePath, progress, savePath, formatType, direction, fileDivision, printCopies, newWordDocumentForEachRecord, null);
                    return;
                }
                else
                {
                    progress.ProgressDescr = string.Format("На компьютере не установлен Word или OpenOffice");
                    progress.Error = true;
                    return;
                }
            }
            if (!File.Exists(templatePath))
            {
                progress.ProgressDescr = string.Format("Не найден файл шаблона '{0}'", templatePath);
                progress.Error = true;
                return;
            }

            progress.ProgressDescr = "Стартуем Word";
            
            
            try
            {
                
                if (fileDivision)
                {
                    string fileNameColumn;
                // Without a usable file-name column, the export stops before any file is written.
                if(!TreeCardRExport.GetFileNameColumn(report, out fileNameColumn, progress, collection.Columns))
                    return ;
                    List<string> divName = new List<string>();
                    var collList = TreeCardRExport.DivCollection(collection, fileNameColumn, ref divName);    
                    progress.ProgressMax = divName.Count;
                    int i = 0;
                    while (i < divName.Count)
                    {

                        // Each group is saved under its own name divName[i]. Progress is null
                        // here, so the outer bar only counts files: with 4 groups it runs to 4 and
                        // is then reset to 0.
                        ExecuteSimple(_wordAppl, collList[i], templatePath, null, direction, divName[i], formatType,
                                      printCopies, newWordDocumentForEachRecord, ref hasWingdings);
                        progress.Progress++;
                        progress.ProgressDescr = "Файл " + divName[i] + " сохранен!";
                        i++;
                    }
                    progress.Progress = 0;
                    progress.ProgressDescr = "Сохранено файлов" + i;
                }
                else
                {
                    ExecuteSimple(_wordAppl, collection, templatePath, progress, direction, savePath, formatType,
                                  printCopies, newWordDocumentForEachRecord, ref hasWingdings);
                }
               
            }
            catch(System.Exception e)
            {
                // Errors from either branch are reported, flagged and logged here without being
                // rethrown, and the final log line is still written.
                progress.ProgressDescr = "Ошибка" + e.Message;
                progress.Error = true;
                REnvironment.Current.Protocol.PutDebugMessage("Ошибка исполнения шаблона Word " + templatePath + " " + e);
            }

            REnvironment.Current.Protocol.PutDebugMessage("Вывод отчета в Word завершен");
        }

        

        public static void ExecuteSimple(Microsoft.Office.Interop.Word.Application wordAppl, ObservableCollection<CYDALIXDataRowWrapper> collection, string templatePath, ProgressRefl progress,
                                  ExportDirection direction, string savePath, QUARATOR.Reports.ExportFormatType formatType, int printCopies,
                                  bool newWordDocumentForEachRecord, ref bool? hasWingdings)
        {
            // This is set only on the branch below; otherwise templatePath is used as given.
            string templatePathNew = null;
            if (WorkingWitchWord.ExistWord2010())
            {

                // The local copy keeps the template's file name in the temp folder, so a template
                // named report.dot becomes report.dot under Path.GetTempPath. Two templates with
                // the same name share that path.
                templatePathNew = Path.GetTempPath();
                templatePathNew += Path.GetFileName(templatePath);
                var copy = true;

                if (File.Exists(templatePathNew))
                {
                    var fileLocal = new FileInfo(templatePathNew);
                    var fileRemote = new FileInfo(templatePath);
                    // A copy whose last-write time differs from the source is deleted and copied
                    // again, and an equal time means the copy is reused. The delete comes first
                    // because File.Copy without overwrite throws when the target exists.
                    if (fileLocal.LastWriteTime != fileRemote.LastWriteTime)
                    {
                        File.Delete(templatePathNew);
                    }
                    else
                    {
                        copy = false;
                    }
                }

                if (copy)
                {
                    File.Copy(templatePath, templatePathNew);
                }

                templatePath = templatePathNew;
            }

          

            // A null document means nothing was built, and the method returns without producing
            // any output.
            Microsoft.Office.Interop.Word.Document finalWordDoc = MadeWordFile(ref wordAppl, collection, templatePath, ref progress, newWordDocumentForEachRecord, ref hasWingdings);
            if (finalWordDoc != null)
            {
                string message = String.Empty;
                switch (direction.TypeName)
                {
                    case ExportDirection.DirectionType.Screen:
                        // RecentFiles is 1-based. Word's file-open folder moves to the most recent
                        // file's folder when that folder still exists.
                        if(wordAppl.RecentFiles.Count > 0)
                            if (System.IO.Directory.Exists(wordAppl.RecentFiles[1].Path))
                                wordAppl.ChangeFileOpenDirectory(wordAppl.RecentFiles[1].Path);
                        progress.ProgressDescr = "Отчет выполнен";
                        // For screen output the document stays open in a visible Word, so neither
                        // the document nor Word is closed.
                        wordAppl.Visible = true;
                        progress.Progress = 0;
                        return;
                    case ExportDirection.DirectionType.Printer:
                        progress.ProgressDescr = "Отчет печатается";
                        object copies = printCopies;
                        finalWordDoc.Activate();
                        object oShow = false;
                        // The first argument turns off background printing. copies fills the
                        // Copies position, and every other argument stays at Word's default.
                        finalWordDoc.PrintOut(ref oShow, ref _empty, ref _empty, ref _empty, ref _empty, ref _empty, ref _empty,
                            ref copies, ref _empty, ref _empty, ref _empty, ref _empty, ref _empty, ref _empty, ref _empty,
                            ref _empty, ref _empty, ref _empty);

                        // The document is closed without saving changes; CloseTemplate then quits
                        // Word if no documents are left.
                        finalWordDoc.Close(ref _fals, ref _empty, ref _empty);
                        CloseTemplate(wordAppl, progress, "Отчет отправлен на печать");
                        return;
                    case ExportDirection.DirectionType.MatrixPrinter:
                    case ExportDirection.DirectionType.MatrixPrinterSlip:
                        ReportExportTool.SetDiscr(progress, string.Format("Печать на матричный принтер"));
                        // The document is saved as DOS text to a temporary file, and that file's
                        // text is then sent to the LPT1 port.
                        var saveFormat = WdSaveFormat.wdFormatDOSText;
                        string tempName = Path.GetTempFileName();
                        WorkingWitchWord.SaveAs(tempName, finalWordDoc, saveFormat);                       
                        message = "Файл сохранен " + tempName;
                        finalWordDoc.Close(ref _fals, ref _empty, ref _empty);
                        CloseTemplate(wordAppl, progress, "Отчет отправлен на печать");
                        string s = File.ReadAllText(tempName);
                        ReportExportTool.SetDiscr(progress, string.Format("Успешно создан временный файл " + tempName));
                        // dialog is true only for the slip variant and false for the plain matrix
                        // printer.
                        var dialog = direction.TypeName != ExportDirection.DirectionType.MatrixPrinter;
                        CoreActivities.DataExport.PrintFactory.sendTextToLPT1(s, dialog, 0, false);
                        ReportExportTool.SetDiscr(progress, string.Format("Временный файл отправлен " + tempName + " на принтер "));
                        // The temporary text file is deleted after its text has been sent.
                        File.Delete(tempName);
                        return;
                    case ExportDirection.DirectionType.File:
                        progress.ProgressDescr = "Сохраняется файл";
                        try
                        {
                            // A save failure is only reported and logged. The document is still
                            // closed and CloseTemplate still runs below, with the success or error
                            // message as the final status.
                            var saveFxFormat = WordExportFormatTypes.GetFormat(formatType.Value);
                            WorkingWitchWord.SaveAs(savePath, finalWordDoc, saveFxFormat);
                            message = "Файл сохранен " + savePath;
                        }
                        catch (System.Exception ex)
                        {
                            message = "Ошибка сохранения " + ex.Message;
                            QUARATOR.Common.REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Error, "Ошибка сохранения\u00AD " + savePath + "\n" + ex);
                            
                        }
                        WorkingWitchWord.Close(finalWordDoc);
                        CloseTemplate(wordAppl, progress, message);
                        return;
                    default:
                        progress.ProgressDescr= "Не задано направление вывода";
                        // An unknown direction is the only case that throws, and ExecuteReport's
                        // catch reports it.
                        throw new System.Exception("Не задано направление вывода");
                }
            }
        }

        /// <summary>
        /// Возвращает значение элемента в виде строки
        /// </summary>
        private static string GetTextValue(QUARATOR.Collection.CYDALIXDataRowWrapper Row, DataColumn column)
        {
            string retString = string.Empty;
            // For date columns, a null or DBNull value gives a single space, and a value whose
            // time is 00:00:00 gives only the short date. Any other time gives the full date and
            // time in the current culture.
            if (column.DataType == typeof(System.DateTime))
            {
                var aDate = Row[column.ColumnName] as Nullable<DateTime>;
                if (aDate == null)
                {
                    retString = " ";
                }
                else
                {
                    if (aDate.Value.Hour == 0 && aDate.Value.Minute == 0 && aDate.Value.Second == 0)
                    {
                        retString = aDate.Value.ToShortDateString();
                    }
                    else
                    {
                        retString = aDate.Value.ToString();
                    }
                }
            }
            else if ((Row[column.ColumnName] == System.DBNull.Value) || string.IsNullOrEmpty(Convert.ToString((Row[column.ColumnName]))))
            {
                retString = " ";
            }
            else
            {

                retString = Convert.ToString((Row[column.ColumnName]));
            }
            return retString;
        }

       
        private static void CloseTemplate(Microsoft.Office.Interop.Word.Application WordAppl, ProgressRefl Progress, string comment)
        {
            // Word quits only when no documents remain open in it, so an instance still holding
            // other documents keeps running. The quit passes false for saving changes.
            if (WordAppl.Documents.Count == 0)
            {
                WordAppl.Quit(ref _fals, ref _empty, ref _empty);
            }
            Progress.ProgressDescr = comment;
            Progress.Progress = 0;
        }

        private static bool useClipboard = true;
    }
}
