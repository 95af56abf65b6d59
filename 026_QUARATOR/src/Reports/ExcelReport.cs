/*
 * Fills Excel templates with data rows and sends the result to the screen, a printer or a file.
 * ReportExecute starts Excel on the template through StartEx. It does this once for the whole
 * collection, or, when fileDivision is set, once for each group of rows split by a key column, and
 * hands each Excel instance to ExcelReportExecute. That method takes the active workbook and lets
 * SetSheetData walk every sheet row by row through RExcelRow, which replaces field markers and
 * expands collection rows; it then shows, prints or saves the workbook. StartEx and
 * ExcelReportExecute report failures through the shared ProgressRefl (its Error flag and
 * description) and the protocol instead of throwing them on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using Microsoft.Office.Interop.Excel;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QuaratorDataExort = QUARATOR.DataExport;
using QUARATOR.TypeManager.DataExchanger.RExport;
using MessageBox = System.Windows.MessageBox;

namespace QUARATOR.Reports
{
    using Application = Microsoft.Office.Interop.Excel.Application;

    public static class ExcelReport
    {
        /// <summary>
        /// In split mode savePath is not used: each group is saved under its key from keysList, and
        /// the caller's progress counts files rather than sheet rows.
        /// </summary>
        public static void ReportExecute(CydaLixReport report, CYDALIXCollection sqlCollection, string templPath,
            ProgressRefl progress, string savePath, ExportFormatType formatType, ExportDirection direction, bool fileDivision, int printCopies)
        {
            Application appl = null;
            if (fileDivision)
            {
                string fileKey;
                // Without a column to name the files by, the method returns before Excel is
                // started.
                if (!TreeCardRExport.GetFileNameColumn(report, out fileKey, progress, sqlCollection.Columns))
                {
                    return;
                }
                List<string> keysList = new List<string>();
                // DivCollection fills keysList in step with the returned list, and the loop below
                // relies on observList[i] holding the rows for keysList[i].
                List<ObservableCollection<CYDALIXDataRowWrapper>> observList = TreeCardRExport.DivCollection(sqlCollection, fileKey, ref keysList);
                progress.ProgressMax = keysList.Count;
                int i;
                for (i = 0; i < keysList.Count; i++)
                {
                    // Each group gets its own Excel instance opened on the template. If one fails
                    // to start, progress.Error stops the loop, and the files saved for earlier
                    // groups stay.
                    appl = null;
                    StartEx(ref appl, progress, templPath);
                    if (progress.Error)
                    {
                        return;
                    }
                    ObservableCollection<CYDALIXDataRowWrapper> list = observList[i];
                    // progress is passed as null, so ExcelReportExecute builds its own
                    // ProgressRefl for the report, and keysList[i] takes the place of the save
                    // path.
                    ExcelReportExecute(ref appl, list, templPath, null, direction, keysList[i],
                        formatType, printCopies, sqlCollection.Report);
                    progress.Progress++;
                    progress.ProgressDescr = "Файл " + keysList[i] + " сохранен!";
                }
                progress.Progress = 0;
                // After a full loop i equals keysList.Count, so the message gives the number of
                // groups written.
                progress.ProgressDescr = "Сохраненно файлов " + i;
            }
            else
            {
                StartEx(ref appl, progress, templPath);
                if (progress.Error)
                {
                    return;
                }
                ExcelReportExecute(ref appl, sqlCollection, templPath, progress, direction, savePath,
                    formatType, printCopies, sqlCollection.Report);
            }
            // Marking the workbook that is still active as saved stops Excel from asking to save
            // it, for example in Screen mode, where the instance is left open and visible.
            if (appl != null && appl.ActiveWorkbook != null)
            {
                appl.ActiveWorkbook.Saved = true;
            }
        }
        private static void ExcelReportExecute(ref Application appl,
            ObservableCollection<CYDALIXDataRowWrapper> sqlCollection,
            string templPath, ProgressRefl progress, ExportDirection direction,
            string savePath, ExportFormatType exportFormatType, int printCopies, IReport report)
        {
            // The split path passes null here, so a fresh ProgressRefl bound to the report is
            // used.
            if (progress == null)
            {
                progress = new ProgressRefl(report);
            }
            int maxRow = 0;
            int maxCol = 0;
            Workbook WB = null;

            try
            {
                // StartEx opened the template, so the active workbook is the template copy that
                // gets filled.
                WB = appl.ActiveWorkbook;
                int progressMax = 0;
                // The first pass sums the last used row of every sheet into the progress maximum;
                // SetSheetData then adds one step per processed row.
                for (int i = 1; i <= WB.Worksheets.Count; i++)
                {
                    _Worksheet sheet = QUARATOR.DataExport.ExcelWorking.getList(WB, i);
                    progressMax += QuaratorDataExort.ExcelWorking.LastRow(sheet);
                }
                progress.ProgressMax = progressMax;
                try
                {
                    for (int i = 1; i <= WB.Worksheets.Count; i++)
                    {
                        _Worksheet sheet = QUARATOR.DataExport.ExcelWorking.getList(WB, i);
                        SetSheetData(sheet, sqlCollection, progress, maxRow, maxCol);

                    }
                }
                catch (RParseExpection ex)
                {
                    MessageBox.Show(ex.Message);
                    REnvironment.Current.Protocol.PutMessage(Protocol.Core.RProtocolMessageTypes.Error,
                        ex.ToString());
                }
                // Screen leaves Excel visible and open for the user. Printer prints and then
                // closes. Any other direction saves to savePath if one is given.
                if (direction.TypeName == ExportDirection.DirectionType.Screen)
                {
                    progress.ProgressDescr = "Отчет выполнен";
                    appl.Visible = true;
                    progress.Progress = 0;
                }
                else if (direction.TypeName == ExportDirection.DirectionType.Printer)
                {
                    progress.ProgressDescr = "Отчет печатается";
                    object copies = printCopies;
                    // The third PrintOut argument is the number of copies; the others are
                    // Type.Missing, so Excel uses its defaults.
                    WB.PrintOut(empty, empty, copies, empty, empty, empty, empty, empty);
                    progress.ProgressDescr = "Отчет отправлен на печать";
                    closeExcel(appl, WB);
                    progress.Progress = 0;
                }

                else if (!String.IsNullOrEmpty(savePath))
                {
                    String state = String.Empty;
                    // Whether or not saving succeeds, the workbook is closed afterwards; state
                    // carries either the saved path or the error text into the progress
                    // description.
                    try
                    {
                        XlFileFormat format = ExcelExportFormatTypes.GetFormat(exportFormatType.Value);
                        QuaratorDataExort.ExcelWorking.SaveAs(WB, savePath, format);
                        state = "Файл сохранен " + savePath;
                    }

                    catch (Exception ex)
                    {
                        state = "Ошибка сохранения " + savePath + "\n" + ex.ToString();
                        progress.Error = true;
                        REnvironment.Current.Protocol.PutMessage(Protocol.Core.RProtocolMessageTypes.Error,
                            "Ошибка сохранения " + savePath + "\n" + ex.ToString());
                    }
                    closeExcel(appl, WB);
                    progress.ProgressDescr = state;
                    progress.Progress = 0;
                }
                else
                {
                    progress.ProgressDescr = "Не задано имя файла для сохранения";
                    progress.Error = true;
                    progress.Progress = 0;
                }
            }
            catch (ThreadAbortException)
            {
                if (WB != null)
                {

                    try
                    {
                        closeExcel(appl, WB);
                    }
                    catch
                    {
                    }
                    progress.Progress = 0;
                    progress.ProgressDescr = "Выполнение прерванно!";
                }
            }
            catch (Exception ex)
            {
                // Here the workbook is closed without saving, but Excel itself is not quit, unlike
                // in closeExcel.
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка выполнения Excel отчета", ex));
                if (WB != null)
                {
                    try
                    {
                        WB.Close(fals, empty, empty);
                    }
                    catch
                    {
                    }
                    progress.Progress = 0;
                    progress.ProgressDescr = "Выполнение прерванно из за ошибки!";
                }
            }
        }

        /// <summary>
        /// Closes the workbook without saving (fals). Excel is quit only when that instance has no
        /// workbook left open.
        /// </summary>
        private static void closeExcel(Application appl, Workbook WB)
        {
            WB.Close(fals, empty, empty);
            if (appl.Workbooks.Count == 0)
            {
                appl.Quit();
            }
        }

        /// <summary>
        /// On failure Appl keeps the value it had (null from the callers) and Progress.Error is
        /// set, which every caller checks right after this call.
        /// </summary>
        private static void StartEx(ref Application Appl, ProgressRefl Progress, string TemplPath)
        {
            Progress.ProgressDescr = "Стартую Excel";
            try
            {
                Appl = QuaratorDataExort.ExcelWorking.OpenExcel(TemplPath);
            }
            catch (Exception ex)
            {

                // The message tells a missing template apart from other start errors; the path
                // shown joins the current directory with TemplPath, as a relative template path
                // would be resolved.
                if (!File.Exists(TemplPath))
                {
                    Progress.ProgressDescr = "Отсутствует шаблон " + Environment.CurrentDirectory + '/' +
                                             TemplPath;
                    REnvironment.Current.Protocol.PutMessage(Protocol.Core.RProtocolMessageTypes.Error, ex.ToString());
             
                }
                else
                {
                    Progress.ProgressDescr = "Ошибка старта  Excel" + ex.Message;
                    REnvironment.Current.Protocol.PutMessage(Protocol.Core.RProtocolMessageTypes.Error, ex.ToString());
                }
                Progress.Error = true;

            }
        }

        //Вставка данных
        private static void SetSheetData(_Worksheet sheet, ObservableCollection<CYDALIXDataRowWrapper> collection,
            ProgressRefl progress, int maxRow, int maxCol)
        {
            // maxRow and maxCol are measured again for each sheet, so the values passed in do not
            // matter.
            maxRow = QuaratorDataExort.ExcelWorking.LastRow(sheet);
            maxCol = QuaratorDataExort.ExcelWorking.LastColumn(sheet);
            for (int rowNumber = 1; rowNumber <= maxRow; rowNumber++)
            {
                RExcelRow row = new RExcelRow(collection, sheet, rowNumber, maxCol);
                // A collection row has inserted its copies and moved RowNumber past them, so the
                // loop jumps there and moves its end by the same distance. For example, a marker
                // row 5 with 3 matching records leaves RowNumber at 8, maxRow grows by 3 and the
                // next pass starts at 9.
                if (row.IsForInsertCollection)
                {
                    maxRow += (row.RowNumber - rowNumber);
                    rowNumber = row.RowNumber;
                }
                progress.ProgressDescr = "Oбрабатывается строка " + rowNumber + " лист " + sheet.Name;
                progress.Progress++;
            }
        }

        private static string beg = @"\{";
        private static string end = @"\}";

        /// <summary>
        /// Boxed values for COM optional parameters: fals is the SaveChanges flag for Close, and
        /// empty stands for an argument that is left out.
        /// </summary>
        private static object fals = false;
        private static object empty = Type.Missing;
    }
}
