/*
 * The final phase of an export run. On initialisation it loads the "ABSExportFiles" report with
 * the current OPID as parameter, fills its rows on the UI dispatcher, and checks each file named
 * in column S04FLNM. A file that is missing or contains "???" turns its row red with an error text
 * and sets HasError. Selecting a row exposes its file name through SelectedFileName, and
 * ShowFileCommand opens that file in a child view activity, keeping IsLongAction set until it
 * ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.ReportGeneration;
using QUARATOR.Collection;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    internal class RABSExportLastPhaseViewModel : RBaseEditablePhaseViewModel
    {
        #region Fields
        private CydaLixReport report;
        private RABSExportLastPhaseActivity phaseActivity;
        private string reportName;
        private string reportParameters;
        private RReportContext reportContext;
        private CYDALIXDataRowWrapper selectedReportResult;
        private bool hasError;
        private RABSExportFileViewInternalActivity fileViewActivity;
        private ICommand showFileCommand;
        #endregion
        #region Constructors
        public RABSExportLastPhaseViewModel(IActivity activity)
            : base(activity)
        {
            phaseActivity = activity as RABSExportLastPhaseActivity;
        }
        #endregion
        /// <summary>
        /// ReportName must be set before Report is first read, because the Report getter loads the
        /// report by that name once and caches it. Reading ShortName here makes that load happen
        /// inside the try.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            try
            {
                ReportName = "ABSExportFiles";
                ReportParameters = "OPID=" + ScriptState.OPID.ToString();
                string reportShortName = Report.ShortName;

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    FillResult();
                }));
    
            }
            catch (RGeneralException rEx)
            {
                // Errors are shown, added to the script state's error list, and end the activity,
                // so a failed lookup or fill stops this phase.
                ShowErrors(rEx.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(rEx.ErrorCollection);
                Activity.Terminate();
            }
            catch (Exception ex)
            {
                // Other exceptions are wrapped, with their full text, into a framework error
                // collection so they are handled the same way.
                RErrorCollection errCol = new RGeneralException(ex.ToString()).ErrorCollection;
                ShowErrors(errCol);
                ScriptState.ErrorCollection.AddRange(errCol);

                Activity.Terminate();
            }
        }
        private void FillResult()
        {
            // Dropping the cached context makes the getter build a new one bound to the current
            // Report and ReportParameters.
            reportContext = null;
            if (ReportContext != null)
            {
                ReportContext.ParametersString = ReportParameters;
                ReportContext.FillCollection();

                // Reset before the loop; it ends true if at least one row's file fails the check.
                HasError = false;

                foreach (CYDALIXDataRowWrapper sqlRow in ReportContext.SqlCollection)
                {
                    object Res = sqlRow["S04FLNM"];
                    // Rows with a null or empty file name are skipped and keep their normal look.
                    if (Res != null && !string.IsNullOrEmpty(Res.ToString()))
                    {
                        string fileName = Res.ToString();
                        string errorMessage = CheckFile(fileName);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            sqlRow["ROWCOLOR"] = "Red";
                            sqlRow["ERRORTEXT"] = errorMessage;

                            HasError = true;
                        }
                    }
                }
            }

        }
        public bool HasError
        {
            get
            {
                return hasError;
            }
            set
            {
                hasError = value;
                RaisePropertyChanged(() => HasError);
            }
        }
        /// <summary>
        /// Empty when no row is selected or the row's S04FLNM cell is null or empty; that empty
        /// value is what disables ShowFileCommand.
        /// </summary>
        public string SelectedFileName
        {
            get
            {
                string result = string.Empty;
                if (SelectedReportResult != null)
                {
                    object Res = SelectedReportResult["S04FLNM"];
                    if (Res != null && !string.IsNullOrEmpty(Res.ToString()))
                    {
                        result = Res.ToString();
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Returns an empty string when the file exists and its text has no "???"; otherwise it
        /// returns a short error message. The file is read in chunks of 1,000,000 bytes, each
        /// decoded with Encoding.Default, and reading stops at the first chunk with a hit. An empty
        /// file passes.
        /// </summary>
        public string CheckFile(string fileName)
        {
            string result = string.Empty;
            FileInfo fileInfo = new FileInfo(fileName);
            if (!fileInfo.Exists)
            {
                result = "Файл не найден";
            }
            else
            {
                using (FileStream fs = File.OpenRead(fileName))
                {
                    int bufferSize = 1000000;
                    byte[] buffer = new byte[bufferSize];
                    int readCount = 0;
                    while (true)
                    {
                        readCount = fs.Read(buffer, 0, buffer.Length);
                        if (readCount == 0)
                        {
                            break;
                        }

                        string chunk = Encoding.Default.GetString(buffer, 0, readCount);
                        if (chunk.IndexOf("???") != -1)
                        {
                            result = "Ошибка(и) в записях файла";
                            break;
                        }

                    }
                }

            }
            return result;
        }
        /// <summary>
        /// Follows the same pattern as the record view: a new activity for each view, the handler
        /// attached before Start, and IsLongAction cleared in the handler.
        /// </summary>
        private void ShowFile()
        {
            if (CanShowFile())
            {
                fileViewActivity = null;
                FileViewActivity.FileName = SelectedFileName;
                FileViewActivity.Terminated += FileViewActivity_Terminated;
                IsLongAction = true;
                FileViewActivity.Start();
            }
        }
        void FileViewActivity_Terminated(IActivity sender)
        {
            FileViewActivity.Terminated -= FileViewActivity_Terminated;
            IsLongAction = false;
        }
        private bool CanShowFile()
        {
            return !string.IsNullOrEmpty(SelectedFileName);

        }
        private CydaLixReport Report
        {
            get
            {
                if (report == null)
                {
                    report = CydaLixReport.GetReport(ReportName);
                }
                return report;
            }
            set
            {
                report = value;
            }
        }

        public string ReportName
        {
            get
            {
                if (string.IsNullOrEmpty(reportName))
                {
                    reportName = string.Empty;
                }
                return reportName;
            }
            set
            {
                reportName = value;
                RaisePropertyChanged(() => ReportName);
            }
        }
        public string ReportParameters
        {
            get
            {
                if (string.IsNullOrEmpty(reportParameters))
                {
                    reportParameters = string.Empty;
                }
                return reportParameters;
            }
            set
            {
                reportParameters = value;
                RaisePropertyChanged(() => ReportParameters);
            }
        }
        /// <summary>
        /// Created on first read with the current Report and parameters; FillResult discards it to
        /// force a rebuild.
        /// </summary>
        public RReportContext ReportContext
        {
            get
            {
                if (reportContext == null)
                {
                    reportContext = new RReportContext();
                    reportContext.Report = Report;
                    reportContext.ParametersString = ReportParameters;
                }
                return reportContext;
            }
        }
        public CYDALIXDataRowWrapper SelectedReportResult
        {
            get
            {
                return selectedReportResult;
            }
            set
            {
                selectedReportResult = value;
                RaisePropertyChanged(() => SelectedReportResult);
                // SelectedFileName is derived from the selected row, so its change is announced
                // too; this keeps bindings and the command's enabled state up to date.
                RaisePropertyChanged(() => SelectedFileName);

            }
        }
        private RABSExportFileViewInternalActivity FileViewActivity
        {
            get
            {
                if (fileViewActivity == null)
                {
                    fileViewActivity = new RABSExportFileViewInternalActivity();
                }
                return fileViewActivity;
            }
        }
        #region ICommands Member

        public ICommand ShowFileCommand
        {
            get
            {
                if (showFileCommand == null)
                {
                    showFileCommand = new RDelegateCommand(() =>
                    {
                        ShowFile();
                    }, () =>
                    {
                        return CanShowFile();
                    });
                }
                return showFileCommand;
            }
        }
        #endregion

    }
}
