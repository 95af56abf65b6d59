/*
 * Holds the shared list, marking and filtering logic for the file exchange screens, and leaves row
 * scanning and file processing to subclasses. OnProcessReportStart clears FileCollection and the
 * filter cache, and subclasses then fill the collection row by row. OnProcessReportComplete runs
 * its automatic step only after the first load: it marks everything and may press OK when AutoLoad
 * or a hidden interface is set. OK reloads while the filter panel is open; otherwise it confirms
 * and starts saving. OnProcessSaveStart runs the abstract ProcessFiles, and a successful save
 * re-enters OK with isOkSave set so the form can close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ExternalSystem.Applications.Implements.View;
using QUARATOR.ExternalSystem.DALDAVEL.Collection;
using QUARATOR.ExternalSystem.DALDAVEL.Service;
using QUARATOR.Collection;
using System.Text.RegularExpressions;
using System.Text;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public abstract class ReceivingFileFileViewModel : RBaseFileExchangeViewModel
    {
        /// <summary>
        /// The FileCollection getter creates this on first read, so the property never returns
        /// null.
        /// </summary>
        private RReceivingExchangeFileCollection fileCollection;
        private IList selectedFiles;
        /// <summary>
        /// Holds the compiled patterns for one report parameter; null means they are not built yet,
        /// and CheckFilterReportParameter resets the field to null.
        /// </summary>
        private List<Regex> fileNameReportParameterRegex;

        private RReceivingExchangeFile selectedFile;

        private bool isBlockView;
        /// <summary>
        /// Stays true until the first report completes, so the automatic mark-all and OK in
        /// OnProcessReportComplete follow only the initial load, not later reloads.
        /// </summary>
        private bool isAfterStartLoading;
        /// <summary>
        /// Set only while OnProcessSaveComplete re-executes OkCommand; it tells OnOkCommand to take
        /// its closing branch instead of asking to process again.
        /// </summary>
        private bool isOkSave;

        protected abstract bool ProcessFiles();

        public ReceivingFileFileViewModel(IActivity activity)
            : base(activity)
        {
            isAfterStartLoading = true;
        }

        public RReceivingExchangeFileCollection FileCollection
        {
            get
            {
                if (fileCollection == null)
                {
                    fileCollection = new RReceivingExchangeFileCollection();
                }
                return fileCollection;
            }
            set
            {
                fileCollection = value;
                RaisePropertyChanged(() => FileCollection);
            }
        }

        public RReceivingExchangeFile SelectedFile
        {
            get
            {
                return selectedFile;
            }
            set
            {
                selectedFile = value;
                RaisePropertyChanged(() => SelectedFile);
            }
        }

        public IList SelectedFiles
        {
            get
            {
                return selectedFiles;
            }
            set
            {
                selectedFiles = value;
                RaisePropertyChanged(() => SelectedFiles);
                RaisePropertyChanged(() => SelectedMarkedFiles);
            }
        }

        /// <summary>
        /// Returns the marked files among the current grid selection, rebuilt on every read; an
        /// unset SelectedFiles gives an empty list.
        /// </summary>
        public List<RReceivingExchangeFile> SelectedMarkedFiles
        {
            get
            {
                List<RReceivingExchangeFile> result = new List<RReceivingExchangeFile>();
                if (SelectedFiles != null)
                {
                    foreach (RReceivingExchangeFile file in SelectedFiles)
                    {
                        if (file.IsMark)
                            result.Add(file);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Ordered by ascending MarkNumber, so ProcessFiles handles files in the order the
        /// collection numbered them when they were marked.
        /// </summary>
        public List<RReceivingExchangeFile> MarkedFiles
        {
            get
            {
                return FileCollection.Where(v => v.IsMark).OrderBy(o => o.MarkNumber).ToList();
            }
        }

        /// <summary>
        /// Шаблон фильтрации для имен файлов в формат Regex
        /// </summary>
        protected string GetFilterTemplatesForRegexScan(string fileName)
        {
            // Turns a wildcard name into a regex: a dot becomes [.], an asterisk becomes .*, and
            // other characters are copied unchanged. Both ends are anchored unless the name starts
            // or ends with an asterisk. For example, ab*.txt gives ^ab.*[.]txt$, and *123 gives
            // .*123$, which matches any text ending in 123.
            StringBuilder sb = new StringBuilder();

            for (int ii = 0; ii < fileName.Length; ii++)
            {
                string charItem = fileName.Substring(ii, 1);
                if (charItem == ".")
                {
                    sb.Append("[" + charItem + "]");
                }
                else if (charItem == "*")
                {
                    sb.Append(".*");
                }
                else
                {
                    sb.Append(charItem);
                }
            }
            // The length check keeps the Substring calls off an empty name, which yields an empty
            // pattern with no anchors.
            if (sb.Length > 0)
            {
                if (fileName.Substring(0, 1) != "*")
                {
                    sb.Insert(0, "^");
                }

                if (fileName.Substring(fileName.Length - 1, 1) != "*")
                {
                    sb.Append("$");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Получить шаблон фильтрации файлов по параметру отчета в формате Regex
        /// </summary>
        protected List<Regex> GetFilterReportParameterRegex(string parameterName)
        {
            // The list is built once and then returned for whatever parameterName is passed; only
            // a reset through CheckFilterReportParameter lets a different name be read.
            if (fileNameReportParameterRegex == null)
            {
                fileNameReportParameterRegex = new List<Regex>();
                NamedValue originalParameter = ReportParametersList.Where(v => v.Name.Equals(parameterName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (originalParameter != null)
                {
                    // The parameter value is a comma-separated list such as 12*,7, with empty
                    // items dropped, and each item becomes one case-insensitive pattern.
                    string[] strNames = originalParameter.Value.ToString().Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                    foreach (string nameItem in strNames)
                    {
                        string strRegex = GetFilterTemplatesForRegexScan(nameItem);
                        if (!string.IsNullOrEmpty(strRegex))
                        {
                            fileNameReportParameterRegex.Add(new Regex(strRegex, RegexOptions.IgnoreCase));
                        }
                    }
                }
            }
            return fileNameReportParameterRegex;
        }

        protected void CheckFilterReportParameter()
        {
            fileNameReportParameterRegex = null;
        }

        /// <summary>
        /// With no patterns every name passes, so an absent or empty parameter disables filtering;
        /// otherwise a single matching pattern is enough. For example, with 12*,7 the names 125 and
        /// 7 pass and 17 does not.
        /// </summary>
        protected bool MatchFilterParameter(string parameterName, string fileName)
        {
            bool result = true;
            List<Regex> strRegex = GetFilterReportParameterRegex(parameterName);
            if (strRegex.Count > 0)
            {
                result = false;
                foreach (Regex regexItem in strRegex)
                {
                    Match match = regexItem.Match(fileName);
                    if (match.Success)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        public bool IsBlockView
        {
            get
            {
                return isBlockView;
            }
            set
            {
                isBlockView = value;
                RaisePropertyChanged(() => IsBlockView);
                IsLongAction = isBlockView;
            }
        }

        public override bool IsFilterExpanded
        {
            get
            {
                return base.IsFilterExpanded;
            }
            set
            {
                base.IsFilterExpanded = value;
                // Opening the filter panel sets IsBlockView and with it IsLongAction, and closing
                // the panel clears both.
                IsBlockView = base.IsFilterExpanded;
            }
        }

        /// <summary>
        /// Subclasses return true to let a hidden run go on to OK when the scan found nothing to
        /// mark.
        /// </summary>
        protected virtual bool ContinueOnNoData { get { return false; } }
        /// <summary>
        /// Загрузка файлов и метода приёма/отправки
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Unattended or auto-loading runs start the report at once; otherwise the filter panel
            // opens so the user can set parameters first.
            if (AutoLoad || IsHideUserInterface)
            {
                Reload();
            }
            else
            {
                IsFilterExpanded = true;
            }
        }

        protected override void OnProcessReportComplete()
        {
            if (isAfterStartLoading)
            {
                isAfterStartLoading = false;
                if (IsHideUserInterface || AutoLoad)
                {
                    // Selecting all marks every loaded file, so MarkedFiles now holds the whole
                    // list.
                    SelectAllFiles(true);
                    if (MarkedFiles.Count > 0)
                    {
                        if (IsHideUserInterface)
                        {
                            OkCommand.Execute(null);
                        }
                    }
                    else
                    {
                        if (IsHideUserInterface)
                        {
                            // Because && binds tighter than ||, this reads as (not AutoSave and
                            // hidden script) or ContinueOnNoData. Clearing the errors and calling
                            // OnOkCommand directly bypasses OnCanOkCommand, which would refuse
                            // because nothing is marked.
                            if (!AutoSave && ScriptState.IsHideUserInterface || ContinueOnNoData)
                            {
                                ScriptState.ErrorCollection.Clear();
                                OnOkCommand();
                            }
                        }
                    }
                }
                RaisePropertyChanged(() => MarkedFiles);
            }
        }

        protected override void OnProcessReportStart()
        {
            // Each run starts from an empty list and rebuilds the filter patterns, so changed
            // report parameters take effect.
            FileCollection.Clear();
            CheckFilterReportParameter();
        }

        protected override bool OnCanOkCommand()
        {
            // OK is enabled while the filter is open, where it means reload, or when nothing is
            // starting and at least one file is marked.
            return base.OnCanOkCommand() && (IsFilterExpanded || (!IsPocessStarting && MarkedFiles.Count > 0));
        }

        protected override void OnCloseCommand()
        {
            // Close first collapses an open filter panel; only a second close, with the panel
            // hidden, closes the form.
            if (IsFilterExpanded)
            {
                HideFilter();
            }
            else
            {
                base.OnCloseCommand();
            }
        }

        protected virtual bool OnOkCloseForm()
        {
            return true;
        }

        protected override void OnOkCommand()
        {
            // OK has three roles: reload from the filter panel, ask and then start saving, or
            // close through the base OK when a completed save has set isOkSave.
            if (IsFilterExpanded)
            {
                Reload();
            }
            else
            {
                if (!isOkSave)
                {
                    bool isSave = false;
                    if (IsHideUserInterface)
                    {
                        // Hidden runs skip the confirmation, and the dialog defaults to No, so
                        // only an explicit Yes saves.
                        isSave = true;
                    }
                    else
                    {
                        IsLongAction = true;
                        MessageBoxResult result = MessageBox.Show("Обработать выбранные файлы?", "Подтверждение операции",
                                                                    MessageBoxButton.YesNo, MessageBoxImage.Question,
                                                                    MessageBoxResult.No);
                        isSave = (result == MessageBoxResult.Yes);
                        IsLongAction = false;
                    }

                    if (isSave)
                    {
                        StartSaving();
                    }
                }
                else
                {
                    if (OnOkCloseForm())
                    {
                        base.OnOkCommand();
                    }
                    else
                    {
                        // When a subclass declines to close through OK, a hidden run falls back to
                        // CloseCommand.
                        if (IsHideUserInterface)
                        {
                            CloseCommand.Execute(null);
                        }
                    }
                }
            }
        }

        protected override void OnProcessSaveStart(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            // The boolean result is discarded here; the ProcessFiles implementations in this code
            // report failure by throwing.
            ProcessFiles();
        }

        protected override void OnProcessSaveComplete(bool isOk)
        {
            if (isOk)
            {
                // The flag is raised only for this OkCommand call, which routes OnOkCommand to its
                // closing branch, and is lowered right after.
                isOkSave = true;
                OkCommand.Execute(null);
                isOkSave = false;
            }
        }

        private void SetSelect(RReceivingExchangeFile file, bool selectFlag)
        {
            if (selectFlag)
            {
                // An already marked file is unmarked first, so SetAsMarked always receives an
                // unmarked file.
                if (file.IsMark)
                {
                    FileCollection.SetAsNonMarked(file);
                }
                FileCollection.SetAsMarked(file);
            }
            else
            {
                if (file.IsMark)
                {
                    FileCollection.SetAsNonMarked(file);
                }
            }
        }

        private void SelectFiles(bool selectFlag)
        {
            // SelectedFiles must be set by the view before this runs, because the loop reads it
            // without a null check.
            foreach (RReceivingExchangeFile file in SelectedFiles)
            {
                SetSelect(file, selectFlag); 
            }
            RaisePropertyChanged(() => SelectedMarkedFiles);
            RaisePropertyChanged(() => MarkedFiles);
        }

        private void SelectAllFiles(bool selectFlag)
        {
            foreach (RReceivingExchangeFile file in FileCollection)
            {
                SetSelect(file, selectFlag);
            }
            RaisePropertyChanged(() => SelectedMarkedFiles);
            RaisePropertyChanged(() => MarkedFiles);
        }

        private void SelectSingleFile()
        {
            if (SelectedFile != null)
            {
                SetSelect(SelectedFile, !SelectedFile.IsMark);
                RaisePropertyChanged(() => SelectedMarkedFiles);
                RaisePropertyChanged(() => MarkedFiles);
            }
        }

        private void ShowFilter()
        {
            IsFilterExpanded = true;
        }
        private void HideFilter()
        {
            IsFilterExpanded = false;
        }

        public System.Windows.Input.ICommand SelectFilesCommand
        {
            get
            {
                // Each read builds a new command, and every file command shares
                // IsNoProcessStarting as its can-execute check.
                return new RDelegateCommand(() => SelectFiles(true), IsNoProcessStarting);
            }
        }

        public System.Windows.Input.ICommand DeSelectFilesCommand
        {
            get
            {
                return new RDelegateCommand(() => SelectFiles(false), IsNoProcessStarting);
            }
        }

        public System.Windows.Input.ICommand SelectAllFilesCommand
        {
            get
            {
                return new RDelegateCommand(() => SelectAllFiles(true), IsNoProcessStarting);
            }
        }

        public System.Windows.Input.ICommand DeSelectAllFilesCommand
        {
            get
            {
                return new RDelegateCommand(() => SelectAllFiles(false), IsNoProcessStarting);
            }
        }

        public System.Windows.Input.ICommand SelectSingleFileCommand
        {
            get
            {
                return new RDelegateCommand(() => SelectSingleFile(), IsNoProcessStarting);
            }
        }

        public System.Windows.Input.ICommand ShowFilterCommand
        {
            get
            {
                return new RDelegateCommand(ShowFilter, IsNoProcessStarting);
            }
        }
    }

}
