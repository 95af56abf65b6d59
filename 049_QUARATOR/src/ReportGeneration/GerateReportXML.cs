/*
 * Exports the selected reports, given by their decimal ids, to .ReportXML files in code page 1251
 * as a progress-bar activity. The constructor runs on the UI dispatcher and asks where to save.
 * One report goes to one chosen file. Several go either to one combined file (FileName) or to one
 * file per report in a chosen folder (directory), and a cancelled dialog sets terminated.
 * onStarting picks the mode by which field is set, gathers each report through GetReportXML, adds
 * the general-parameter and column-value-reference blocks, and writes through WriteFile; closing
 * the window sets interputed, which the loops check before each report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.TypeManager.Report;
using QUARATOR.View.Core;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace QUARATOR.ReportGeneration
{
    internal class GerateReportXML : RProgressBarModel
    {
        /// <summary>
        /// Items are unboxed as Decimal in onStarting and GetColumnValueRefXML, so each must be a
        /// boxed decimal report id.
        /// </summary>
        private IList selectedItems;
        /// <summary>
        /// Target of the combined or single-report file; when it is set, onStarting writes every
        /// report into it.
        /// </summary>
        private string FileName;
        /// <summary>
        /// Folder for one file per report; onStarting uses it only when FileName is empty.
        /// </summary>
        private string directory;
        /// <summary>
        /// Static, so one dialog is created on first use and reused by later exports with its
        /// filter and restored directory; onStarting also reuses it to confirm overwriting an
        /// existing per-report file.
        /// </summary>
        private static SaveFileDialog _saveFileDialog;
        /// <summary>
        /// Set by OnCloseCommand; the export loops test it before each report.
        /// </summary>
        private bool interputed;
        /// <summary>
        /// Set when the user cancels a dialog; onStarting then terminates the activity without
        /// exporting.
        /// </summary>
        private bool terminated;
        /// <summary>
        /// Matches a &lt;?...?&gt; span such as an XML declaration; GetReportXML strips it from
        /// each report so the fragments can sit inside the header written by WriteFile. Singleline
        /// lets the dot cross line breaks.
        /// </summary>
        private Regex reg = new Regex(@"\<\?.*\?\>", RegexOptions.Compiled | RegexOptions.Singleline);

        public GerateReportXML(IActivity activity, IList selectedItems) : base(activity)
        {
            // Invoke runs this synchronously on the UI thread, which the modal dialogs and the
            // message box below need.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(
                () =>
                {
                    this.selectedItems = selectedItems;
                    Title = @"Процесс выгрузки отчетов в xml";
                    if (_saveFileDialog == null)
                    {
                        _saveFileDialog = new SaveFileDialog();
                        _saveFileDialog.RestoreDirectory = true;
                        _saveFileDialog.Filter = @"Отчет в формате  ReportXML|*.ReportXML";
                        _saveFileDialog.DefaultExt = @"ReportXML";
                    }

                    // A single report skips the mode question: its short name, made file-safe,
                    // becomes the suggested file name.
                    if (selectedItems.Count == 1)
                    {
                        _saveFileDialog.FileName = Helper.GetCorrectFileName(RReportsList.GetShortName(Convert.ToDecimal(selectedItems[0]))) + ".ReportXML";
                        if (_saveFileDialog.ShowDialog() == true)
                        {
                            FileName = _saveFileDialog.FileName;
                        }
                        else
                        {
                            terminated = true;
                        }
                        return;
                    }
                    // Yes selects one file per report in a folder; No falls through to a single
                    // combined file.
                    var result = MessageBox.Show("Записывать каждый отчет в отдельный файл?", "Выбор способа сохранения", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        System.Windows.Forms.FolderBrowserDialog fbD = new System.Windows.Forms.FolderBrowserDialog();
                        fbD.Description = @"Выберите директорию сохранения файлов";
                        // The folder dialog starts from the DirREPORT setting.
                        fbD.SelectedPath = Helper.GetСonfigFileDirectorySafety("DirREPORT");
                        if (fbD.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        {
                            terminated = true;
                        }

                        // A cancelled folder dialog still leaves SelectedPath in directory, but
                        // terminated makes onStarting stop anyway.
                        directory = fbD.SelectedPath;
                        fbD.Dispose();
                        return;
                    }


                    // The limit is checked before each append, so at most six ids are listed
                    // before the ellipsis. Ids 1 to 8 give "Отчеты 1,2,3,4,5,6,...", and for ids 1
                    // to 3 the trailing comma is trimmed to "Отчеты 1,2,3".
                    int i = 0;
                    _saveFileDialog.FileName = "Отчеты ";
                    foreach (var item in selectedItems)
                    {
                        if (i > 5)
                        {
                            _saveFileDialog.FileName += "...";
                            break;
                        }
                        _saveFileDialog.FileName += item + ",";
                        i++;
                    }
                    _saveFileDialog.FileName = _saveFileDialog.FileName.Trim(',');

                    // Cancelling here leaves FileName and directory both empty, which onStarting
                    // treats as termination.
                    if (_saveFileDialog.ShowDialog() == true)
                    {
                        FileName = _saveFileDialog.FileName;
                    }

                    return;
                }
                ));
        }

        public override void onStarting()
        {
            // && binds tighter than ||, so this reads as (no file and no folder) or terminated.
            if (string.IsNullOrEmpty(FileName) && string.IsNullOrEmpty(directory) || terminated)
            {
                Activity.Terminate();
                return;
            }

            StringBuilder xml = new StringBuilder(1000);
            String Error = String.Empty;
            String GeneralPar = String.Empty;
            Decimal ReportId = 0;
            String ReportShortName = String.Empty;
            MaxValue = selectedItems.Count;
            // Captures the GeneralId attribute value lazily: in GeneralId="12" Code="3" the group
            // is 12, stopping at the first closing quote.
            var CommonParametersReg = new Regex("GeneralId=\\\"(.*?)\\\"");
            // Ids of general parameters already seen; created once, so it is shared across every
            // report in this run, like GeneralPar.
            var CommonParameters = new Dictionary<String, String>();

            // Count of reports processed, advanced by GetReportXML even when a report fails.
            int i = 0;
            try
            {
                // All fragments collect in one buffer, then the general parameters are gathered
                // from the whole buffer and one file is written.
                if (!String.IsNullOrEmpty(FileName)) //Запись всех выбранных отчетов в один файл
                {
                    foreach (Decimal repId in selectedItems) // main repetition
                    {
                        if (interputed)
                        {
                            // Stopping here writes nothing for the combined file.
                            return;
                        }

                        GetReportXML(ref xml, ref Error, ref ReportId, ref ReportShortName, ref i, repId);
                    }

                    String GenXML = String.Empty;
                    try
                    {
                        // A failure here is shown but is not fatal: GenXML stays empty and the
                        // file is still written.
                        GetGeneralParamXML(xml, ref GeneralPar, CommonParametersReg, CommonParameters, ref GenXML);
                    }
                    catch (Exception e)
                    {
                        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка получения общих параметров", e));
                    }

                    // One column-value-reference block covers every selected id and is placed
                    // ahead of the reports.
                    String Str = GetColumnValueRefXML(selectedItems);
                    WriteFile(FileName, xml, GenXML + Str);
                }
                else //Запись каждого отчета в файл
                {
                    foreach (Decimal repId in selectedItems) // main repetition
                    {
                        if (interputed)
                        {
                            return;
                        }

                        // GetReportXML also sets ReportShortName, which names this report's file
                        // below.
                        GetReportXML(ref xml, ref Error, ref ReportId, ref ReportShortName, ref i, repId);
                        String GenXML = String.Empty;
                        try
                        {
                            // GeneralPar and CommonParameters were created before the loop, so ids
                            // found in earlier reports stay in the list and are emitted again in
                            // later files.
                            GetGeneralParamXML(xml, ref GeneralPar, CommonParametersReg, CommonParameters, ref GenXML);
                        }
                        catch (Exception e)
                        {
                            REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка получения общих параметров", e));
                        }

                        // Path.GetDirectoryName returns null for a root, whose path already ends
                        // in a separator: D:\Out gives D:\Out\Name.ReportXML, while D:\ gives
                        // D:\Name.ReportXML.
                        String Free = String.Empty; String parentDirectory = System.IO.Path.GetDirectoryName(directory);if (parentDirectory != null) { Free = "\\"; }
                        var repFileName = directory + Free + Helper.GetCorrectFileName(ReportShortName) + ".ReportXML";
                        // An existing file is confirmed through the shared save dialog. Invoke is
                        // synchronous, so repFileName or the cleared buffer is settled before the
                        // length check below.
                        if (File.Exists(repFileName))
                        {
                            _saveFileDialog.FileName = repFileName;
                            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                            {
                                // ShowDialog returns bool?, so only an explicit false counts as a
                                // cancel.
                                if (_saveFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow) != false)
                                {
                                    repFileName = _saveFileDialog.FileName;
                                    return;
                                }

                                // Emptying the buffer on cancel makes the length check skip
                                // writing this report.
                                xml.Remove(0, xml.Length);
                            }));
                        }

                        // The buffer is also empty when GetReportXML failed for this report, so no
                        // file is written; after a write it is cleared so the next report starts
                        // fresh.
                        if (xml.Length > 0)
                        {
                            String valueRefXML = GetColumnValueRefXML(new List<Decimal> { repId });
                            WriteFile(repFileName, xml, GenXML + valueRefXML);
                            xml.Remove(0, xml.Length);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception that escapes, such as a failed file write, ends the whole export
                // and is reported together with the per-report errors.
                Error += e.Message + "\n";
            }

            if (!String.IsNullOrEmpty(Error))
            {
                // Errors from all reports are shown together once, at the end.
                MessageBox.Show(Error, "Не удалось выгрузить отчеты");
            }

            Activity.Terminate();
        }

        /// <summary>
        /// Overwrites the file with a Windows-1251 declaration and a Reports root, placing the
        /// general-parameter and column-reference XML (passed as GenXML) ahead of the report
        /// fragments. The bytes use code page 1251 to match the declaration.
        /// </summary>
        private void WriteFile(string FileName, StringBuilder xml, String GenXML)
        {
            File.WriteAllText(FileName, "<?xml version=\"1.0\" encoding=\"Windows-1251\"?><Reports>" + GenXML + xml + "</Reports>", Encoding.GetEncoding(1251));
        }

        /// <summary>
        /// Scans only lines containing CommonParameterName and records each new GeneralId. Ids
        /// other than 0 go into GeneralPar with a trailing comma, so ids 12, 0, 12, 15 give 12,15,
        /// and the whole accumulated list is then turned into XML.
        /// </summary>
        private static void GetGeneralParamXML(StringBuilder xml, ref String GeneralPar, Regex CommonParametersReg, Dictionary<String, String> CommonParameters, ref String GenXML)
        {
            String[] b = xml.ToString().Split('\n');

            foreach (var s in b)
            {
                if (s.Contains("CommonParameterName"))
                {
                    var matches = CommonParametersReg.Matches(s);
                    foreach (Match match in matches)
                    {
                        var id = match.Groups[1].Value;
                        if (!CommonParameters.ContainsKey(id))
                        {
                            CommonParameters.Add(id, id);
                            if (id != "0")
                            {
                                GeneralPar += id + ",";
                            }
                        }
                    }
                }
            }

            GenXML = Business.TypeManager.Report.ReportXml.GeneralParamAsXml(GeneralPar);
        }


        /// <summary>
        /// Joins the ids with commas (5, 7, 9 give 5,7,9) and asks ReportXml for the matching
        /// column-value-reference XML.
        /// </summary>
        private static String GetColumnValueRefXML(IList selectedItems)
        {
            StringBuilder a = new StringBuilder();
            int t = 0;
            foreach (decimal repId in selectedItems) // main repetition
            {
                if (t > 0)
                {
                    a.Append(',');
                }

                a.Append(repId);
                t++;
            }

            return Business.TypeManager.Report.ReportXml.ColumnValuesRefXml(a.ToString());
        }


        /// <summary>
        /// Appends one report's XML to the shared buffer without its &lt;?...?&gt; declaration.
        /// ReportShortName and ReportId are passed back so onStarting can name per-report files. On
        /// failure a line is added to Error, the report is skipped, and i still advances.
        /// </summary>
        private void GetReportXML(ref StringBuilder xml, ref string Error, ref decimal ReportId, ref string ReportShortName, ref int i, decimal repId)
        {
            // Progress shows the report being processed (i+1), while Text1 counts the reports
            // already finished (i).
            Progress = i + 1;
            try
            {
                ReportShortName = RReportsList.GetShortName(repId);
                ReportId = repId;
                Text1 = String.Format("Выгружено {0} из {1}", i, MaxValue);
                Text2 = "Выгружается отчет=\"" + ReportShortName + "\"";
                String str = Business.TypeManager.Report.ReportXml.ReportToXml(repId);
                xml.Append(reg.Replace(str, ""));
            }
            catch (Exception e)
            {
                Error += String.Format("Отчет \"{0}\" id=\"{1}\"\n ошибка генерации \n {2}\n", ReportShortName, ReportId, e.Message);
                // The full exception with its stack trace goes to the debug protocol; the user
                // sees only the message.
                REnvironment.Current.Protocol.PutDebugMessage(e.ToString());
            }

            i++;
        }

        /// <summary>
        /// Closing the progress window flags the export loops to stop at the next report.
        /// </summary>
        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();
            interputed = true;
        }
    }
}
