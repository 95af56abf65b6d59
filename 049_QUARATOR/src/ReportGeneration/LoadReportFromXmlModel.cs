/*
 * Loads report definitions from files the user picks, either ReportXML or RSF, into the report
 * store while a progress bar runs. The constructor opens a shared multi-select file dialog.
 * onStarting runs Start on a new thread; Start passes each chosen file to XmlLoad or RSFLoad by
 * extension, then shows one summary with the count of saved reports and the collected protocol
 * lines, and terminates the activity. XmlLoad first stores column value sets and general
 * parameters, then each report. When a report's name or short name already exists, RenameDialog
 * decides between rename, reload and cancel, either by asking through a dialog opened on the UI
 * thread or by reusing a remembered choice. The reload flag, the stop flag, the success counter
 * and the protocol list live in fields and carry over from one file to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using QUARATOR.Activity.Core;
using QUARATOR.ControlsView.Core;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.TypeManager.Report;
using System.Xml;
using QUARATOR.IntegrationService.Script;
using System.Collections;
using QUARATOR.Business.BankOperation.MatchingTransition;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;
using QUARATOR.Business;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;

namespace QUARATOR.ReportGeneration
{
    /// <summary>
    /// Progress-bar view model for the load; all loading runs on the thread started in onStarting,
    /// not on the UI thread.
    /// </summary>
    public class LoadReportFromXmlModel : RProgressBarModel
    {
        /// <summary>
        /// Lines collected while loading, such as a report skipped as unchanged, and appended to
        /// the final summary message.
        /// </summary>
        private List<String> _protokol = new List<string>();

        #region Поля

        #region temp
        /// <summary>
        /// Set only by the two-argument constructor, which sets neither the title nor MaxValue and
        /// does not open the file dialog.
        /// </summary>
        public Boolean ForTest { get; set; }
        #endregion

        private IScriptState _scriptState;
        /// <summary>
        /// When the activity is a phase activity, each read takes the script state from it and
        /// overwrites the stored value; otherwise the value last given to the internal setter is
        /// returned.
        /// </summary>
        public IScriptState ScriptState
        {
            get
            {
                if (Activity is RBasePhaseActivity)
                    _scriptState = ((RBasePhaseActivity)Activity).ScriptState;
                return _scriptState;
            }
            internal set
            {
                _scriptState = value;
            }
        }

        private CydaLixReport generalParamReport;
        /// <summary>
        /// Fetched lazily with id -1 and cached for the life of this model, so parameters that
        /// LoadGeneralParameters adds or changes stay on this one instance until XmlLoad saves it.
        /// </summary>
        private CydaLixReport GeneralParamReport
        {
            get
            {
                if (generalParamReport == null)
                    generalParamReport = CydaLixReport.GetReport(-1);
                return generalParamReport;
            }
            set
            {
                generalParamReport = value;
            }
        }

        /// <summary>
        /// Created on the UI thread inside RenameReportDialog and read by the loading thread once
        /// that dialog has terminated.
        /// </summary>
        private RenameReportDialogViewModel _renameReportDialogModel = null;
        public RenameReportDialogViewModel RenameReportDialogModel
        {
            get
            {
                if (_renameReportDialogModel == null)
                    return null;
                return _renameReportDialogModel;
            }
        }

        /// <summary>
        /// NaN until the first rename dialog closes; afterwards they hold its last size, so each
        /// later dialog opens at that size.
        /// </summary>
        private double _width = double.NaN;
        private double _height = double.NaN;

        /// <summary>
        /// Static, so every load reuses one dialog, with its filter and folder; on a repeat load
        /// only the file name of the previous choice is kept.
        /// </summary>
        private static OpenFileDialog _openFileDialog;

        private IList _items;

        /// <summary>
        /// Reload-or-rename choice for conflicting reports. ReloadFlag and Reload both read and
        /// write this same field. It is passed by ref into RenameDialog, so a remembered choice
        /// holds for later reports and later files.
        /// </summary>
        private Boolean _reload;
        internal Boolean ReloadFlag
        {
            get { return _reload; }
            set {_reload = value;}
        }

        private String _fileName;

        internal Boolean Reload
        {
            get { return _reload; }
            set { _reload = value; }
        }

        /// <summary>
        /// Used only by RSFLoad's RenameDialog call; XmlLoad passes a flag local to Start instead.
        /// </summary>
        private Boolean _mergeTransitions;

        /// <summary>
        /// True when the file dialog was cancelled, or when the user cancelled a rename with
        /// "remember choice" set; Start then skips loading or stops before the next file.
        /// </summary>
        private Boolean _close = false;

        /// <summary>
        /// Reports saved across all files of this run; shown in the summary.
        /// </summary>
        private int _number_successful;

        #endregion

        public LoadReportFromXmlModel(IActivity Activity, Boolean forTest)
            : base(Activity)
        {
            ForTest = forTest;
        }
        
        /// <summary>
        /// Shows the file dialog modally during construction. A false or null result counts as
        /// cancel, so Start only terminates the activity.
        /// </summary>
        public LoadReportFromXmlModel(IActivity Activity)
            : base(Activity)
        {
            Title = "Процесс Загрузки отчетов из Файла";
            MaxValue = 100;
            if (_openFileDialog == null) // загрузка
            {

                _openFileDialog = new OpenFileDialog();
                _openFileDialog.RestoreDirectory = true;
                // Start sends only the ReportXML extension to the XML loader; any other extension,
                // including the catch-all filter, is read as RSF.
                _openFileDialog.Filter = "Отчет в формате ReportXML  |*.ReportXML|Отчет в формате  RSF |*.RSF|Все форматы |*.*";
                _openFileDialog.DefaultExt = "ReportXML";
                _openFileDialog.Multiselect = true;
            }
            else // повторная загрузка
                _openFileDialog.FileName = Path.GetFileName(_openFileDialog.FileName);
            // GetValueOrDefault maps a null dialog result to false, which is treated the same as
            // Cancel.
            if (!(_openFileDialog.ShowDialog().GetValueOrDefault()))
            {
                _close = true;
            }
        }

        /// <summary>
        /// Loading runs on a separate named thread, so the UI thread stays free to show the rename
        /// dialog that RenameReportDialog dispatches to it.
        /// </summary>
        public override void onStarting()
        {
            Thread _thread = new Thread(Start);
            _thread.Name = "Загрузка отчетов";
            _thread.Start();
        }

        private void Start()
        {
            if (!_close)
            {
                Boolean reloadAll = false;
                Boolean mergeTransitions = false;
                Boolean reserchLoadAll = false;
                // Files are handled in the order the dialog returns them. reloadAll and
                // mergeTransitions are declared outside the loop, so a choice remembered in one
                // XML file still applies to the files after it.
                foreach (string _fileName in _openFileDialog.FileNames)
                {
                    // XmlLoad sets _close when the user cancels with "remember choice"; the
                    // remaining files are then skipped.
                    if (_close)
                        break;

                    // The extension is upper-cased, so the match ignores case.
                    if (Path.GetExtension(_fileName).ToUpper() == ".REPORTXML")
                    {
                        reserchLoadAll = XmlLoad(_fileName, ref reloadAll, ref mergeTransitions) ? true : reserchLoadAll;
                    }
                    else
                    {
                        // Errors from RSFLoad, such as a read failure or a non-numeric count line,
                        // are shown here and the loop goes on with the next file; XmlLoad catches
                        // its own errors.
                        try
                        {
                            reserchLoadAll = RSFLoad(_fileName, ref reloadAll) ? true : reserchLoadAll;
                        }
                        catch (Exception ex)
                        {
                            REnvironment.Current.ShowExceptionMessage(ex);
                        }
                    }
                };

                {
                    // The summary is shown even when no report was saved; the protocol lines
                    // follow the count.
                    var builder = new StringBuilder();
                    foreach (string m in _protokol)
                        builder.AppendLine(m);
                    
                    REnvironment.Current.ShowMessage("Загружено " + _number_successful + " отч." + Environment.NewLine + builder, "", MessageBoxServiceButton.OK,
                        MessageBoxServiceImage.Information);

                }
            }

            // Runs on every path, including a cancelled file dialog, and closes the progress
            // activity.
            Activity.Terminate();
        }

        /// <summary>
        /// Loads one ReportXML file. Column value sets and general parameters are handled before
        /// any report. After that, every Parameter node that names a common parameter gets that
        /// parameter's stored ID. Each report is then parsed, compared or passed through
        /// RenameDialog, saved, and run through the XAML correction service. Returns true if at
        /// least one report was saved. It returns early when the user cancels with "remember
        /// choice".
        /// </summary>
        public Boolean XmlLoad(string fileName, ref Boolean rememberChoice, ref Boolean megreTransitions)
        {
            Boolean reserchLoadAll = false;
            try
            {
                // Progress restarts at zero for each file; MaxValue is set to this file's report
                // count further down.
                Progress = 0;

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(fileName);

                XmlNode root = xmlDocument.DocumentElement;
                IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                // Value sets are stored first, then general parameters, so that what the reports
                // refer to already exists when the reports are saved.
                LoadColumnValueRef(root, provider);
                Dictionary<string, decimal> generalParametersIds = LoadGeneralParameters(root);
                // General parameters are saved in their own transaction. On failure it is rolled
                // back and the error shown, but the reports are still loaded.
                if (GeneralParamReport.NeedToSave)
                {
                    provider.BeginTransaction(ScriptState);
                    try
                    {
                        GeneralParamReport.Save(provider);
                        provider.Commit();
                    }
                    catch (Exception ex)
                    {
                        provider.Rollback();
                        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка сохранения общих параметров", ex));
                    }
                }
                // Only the dictionary keys are used. Example: if the file has GeneralParameter
                // Name="X" and the stored general parameter X has ID 57, every Parameter node with
                // CommonParameterName="X" gets GeneralId="57" before the report nodes are parsed
                // below.
                foreach (string name in generalParametersIds.Keys)
                {
                    RReportParameter parameter = GeneralParamReport.Parameters.FindByName(name);
                    if (parameter != null)
                    {
                        XmlNodeList nodes = root.SelectNodes($"//Parameter [@CommonParameterName=\"{name}\"]");
                        if (nodes != null)
                            foreach (XmlNode node in nodes)
                                QUARATOR.Core.XMLHelper.SetAttrSafety(node, "GeneralId", parameter.ID.ToString());
                    }
                }

                XmlNodeList reportList = root.SelectNodes("//Report");
                // Progress moves once per report at the end of the loop body and on the rollback
                // path; the continue statements for unchanged and declined reports skip it.
                MaxValue = reportList.Count;
                foreach (XmlNode node in reportList)
                {
                    // A Report node without Name or ShortName throws here, outside the per-report
                    // try. The outer handler catches it, and the rest of the file is abandoned.
                    string name = node.Attributes["Name"].Value;
                    string shortName = node.Attributes["ShortName"].Value;
                    decimal oldID = 0;
                    Boolean existShortName = RReportsList.ExistShortName(shortName, -1);
                    Boolean existName = RReportsList.ExistName(name, -1);
                    try
                    {
                        CydaLixReport report = new CydaLixReport(true);
                        report.LoadFromXmlNode(node);

                        // если нет ни того ни другого то это новый отчет - другие действия не требуются
                        if (existShortName)
                        // могут быть отчеты с ОДИНАКОВЫМ НАЗВАНИЕМ но с разными ShortName
                        // могут быть отчета с одинаковым shortName но разными названиями
                        // если что-то одно совпадает отчеты могут быть одинаковыми
                        {
                            // Only when both short name and name match is the stored report
                            // compared; if they are equal the report is skipped with a protocol
                            // line. If just one matches, the report goes on to RenameDialog.
                            if (existName)
                            {
                                CydaLixReport SameReport = CydaLixReport.GetReport(shortName);
                                var compareResult = report.Compare(SameReport, false);
                                if (compareResult.AreEqual)
                                {
                                    _protokol.Add("Отчет «" + shortName + @"» не нуждается в перегрузке.");
                                    continue;
                                }
                            }
                        }
                        // _reload goes into the reload slot and mergeTransitions into the merge
                        // slot.
                        if (RenameDialog(report, node, ref rememberChoice, provider, ref oldID, existShortName, existName, ref _reload, ref megreTransitions))
                        {
                            // oldID is still 0 for a new or renamed report. For a reload it is the
                            // existing report's ID, found by RenameDialog.
                            report.ID = oldID;

                            try
                            {
                                // The transaction is committed below, after the XAML correction
                                // service has run. If an RGeneralException makes ShowErrors return
                                // false, the save is rolled back and the report skipped. If
                                // ShowErrors returns true, the code goes on to the commit.
                                provider.BeginTransaction(ScriptState);
                                report.NeedUserValidate = false;
                                report.Save(provider);
                                // Runs the REPORT_MANAGER.CorrectReportXaml service with the ID
                                // the report has after Save, inside the still-open transaction.
                                var correctXamlService = new CorrectReportXamlAdapter(report.ID);
                                correctXamlService.Execute();
                            }
                            catch (RGeneralException ex)
                            {
                                if (!ShowErrors(ex))
                                {
                                    provider.Rollback();
                                    Progress++;
                                    continue;
                                }
                            }
                            provider.Commit();
                            _number_successful++;
                            reserchLoadAll = true;
                        }
                        else
                        {
                            // RenameDialog returns false only on Cancel. With remember set, this
                            // file stops and _close stops the remaining files. The result is true
                            // if Progress had already moved in this file.
                            if (rememberChoice)
                            {
                                _close = true;
                                return Progress > 0 ? true : false; ;
                            }
                            // Cancel without "remember choice" skips only this report.
                            continue;
                        }
                    }
                    catch (RReportNotFoundException ex)
                    {
                        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка удаления отчета отчета \"" + name + "\"", ex));
                        // The exception can occur before BeginTransaction, for example while
                        // parsing the node, so rollback happens only when a transaction is active.
                        if (provider.IsTransactionActive)
                            provider.Rollback();
                    }
                    catch (Exception ex)
                    {
                        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка сохранения отчета \"" + name + "\"", ex));
                        if (provider.IsTransactionActive)
                            provider.Rollback();
                    }
                    Progress++;
                }
            }
            catch (Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage(ex);
            }
            return reserchLoadAll;
        }

        /// <summary>
        /// For each GeneralParameter node, a name that is not yet stored is added to the general
        /// report in memory. A stored one that differs is handled in one of three ways. A
        /// developer-made parameter is never replaced by a non-developer one; a warning is shown
        /// instead. When both are developer-made and the current user is not a developer, it is
        /// overwritten without asking. In every other case the user is asked. A name that appears
        /// twice in the file makes Dictionary.Add throw, which abandons the file in XmlLoad.
        /// </summary>
        private Dictionary<string, decimal> LoadGeneralParameters(XmlNode root)
        {
            Dictionary<string, decimal> generalParametersIds = new Dictionary<string, decimal>();
            foreach (XmlNode node in root.SelectNodes("//GeneralParameter"))
            {
                string name = node.Attributes["Name"].Value;
                generalParametersIds.Add(name, 0);
                RReportParameter oldParameter = GeneralParamReport.Parameters.FindByName(name);
                if (oldParameter == null)
                {
                    // Added in memory only; it is persisted when XmlLoad saves GeneralParamReport.
                    oldParameter = AddGenParameter(node, oldParameter);
                }
                else
                {
                    RReportParameter newParameter = new RReportParameter(GeneralParamReport);
                    newParameter.GetFromXml(node.OuterXml);
                    var compareResult = newParameter.Compare(oldParameter, false) as RCompareResalt;
                    if (!compareResult.AreEqual)
                    {
                        // The description is shown when it is set; the name is used when the
                        // description is blank.
                        string parameterName = String.IsNullOrWhiteSpace(newParameter.Description) ? newParameter.Name : newParameter.Description;
                        if (oldParameter.IsDevelopers && !newParameter.IsDevelopers)
                            REnvironment.Current.ShowMessage("Загружаемый общий параметр \"" + parameterName +
                                "\" не может заменить параметр с таким же именем созданный разработчиками!", "", MessageBoxServiceButton.OK,
                                MessageBoxServiceImage.Warning);
                        else if (oldParameter.IsDevelopers 
                            && newParameter.IsDevelopers 
                            && !REnvironment.Current.IsDeveloper)
                        {
                            ResetParamValues(oldParameter, newParameter);
                        }
                        else if (MessageBox.Show("Заменить общий параметр \"" + parameterName +
                                "\"  отличающийся свойством\n" + compareResult.Differense, "Внимание", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            ResetParamValues(oldParameter, newParameter);
                        }
                    }
                }
            }
            return generalParametersIds;
        }

        /// <summary>
        /// Загрузка до отчетов так как параметры колонок могут ссылаться на всзвожные значения
        /// </summary>
        /// <param name="root"></param>
        /// <param name="pConnection"></param>
        private void LoadColumnValueRef(XmlNode root, IRSaveProvider pConnection)
        {

            // Clears the cache so Find below sees the value sets that are stored now.
            QUARATOR.TypeManager.Report.ReportColumnPossibleValuesList.Reset();

            
            // Sets not yet stored are always reloaded. Stored ones are reloaded only when they
            // differ and the user presses OK. Identical sets are left alone.
            List<SetOfValues> reloadList = new List<SetOfValues>();
            foreach (XmlNode node in root.SelectNodes("//SetOfValues"))
            {
                SetOfValues newflagProperties = new SetOfValues(node);
                SetOfValues oldflagProperties = QUARATOR.TypeManager.Report.ReportColumnPossibleValuesList.Find(newflagProperties.ID);
                if (oldflagProperties != null)
                {
                    var compareResult = oldflagProperties.Compare(newflagProperties, false) as RCompareResalt;
                    if (!compareResult.AreEqual)
                    {
                        if (MessageBox.Show(compareResult.Differense, "Перегрузить набор значений колонки (T93) отличающийся ", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                            reloadList.Add(newflagProperties);
                    }
                }
                else
                    reloadList.Add(newflagProperties);
            }
            // All chosen sets are replaced by ID in one transaction: any stored copy is deleted,
            // then the new one is saved. Any failure rolls back every one of them and shows the
            // error, and report loading still goes on.
            if (reloadList.Count > 0)
            {
                pConnection.BeginTransaction(null);
                try
                {
                    foreach (SetOfValues flagProperties in reloadList)
                    {
                        SetOfValues cur = ReportColumnPossibleValuesList.Find(flagProperties.ID);
                        if (cur != null)
                            cur.Delete(pConnection);
                        flagProperties.Save(pConnection);
                    }
                    pConnection.Commit();
                }
                catch (Exception ex)
                {
                    REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка перегрузки списка возможных значений колонки \"", ex));
                    pConnection.Rollback();
                }
                // Cleared again after the save, so the reports loaded next see the new sets.
                ReportColumnPossibleValuesList.Reset();
            }
        }

        /// <summary>
        /// Returns false only when the user picks Cancel in the dialog. With no name conflict it
        /// returns true and leaves oldId at 0. Otherwise it sets oldId to the existing report's ID
        /// for a reload, or renames the loaded report so that it is saved as a new one.
        /// rememberChoice, reload and megreTransitions are by ref, so the caller's copies keep the
        /// decision for later reports.
        /// </summary>
        private Boolean RenameDialog(CydaLixReport loadedReport, XmlNode xmlNode, ref Boolean rememberChoice,
            IRSaveProvider pConnection, ref decimal oldId, Boolean existShortName, Boolean existName, ref Boolean reload, ref Boolean megreTransitions)
        {
            string name = (loadedReport).Name;
            string shortName = loadedReport.ShortName;
            if (existShortName || existName)
            {
                if (!rememberChoice)
                {
                    var renameReportDialogModel = RenameReportDialog(loadedReport, xmlNode);
                    // The dialog's "remember" checkbox and its reload decision go back to the
                    // caller; with remember set, later conflicts do not open the dialog.
                    rememberChoice = renameReportDialogModel.RememberChoice;
                    reload = renameReportDialogModel.Result == RenameResult.Reload
                        || renameReportDialogModel.Result == RenameResult.ReloadAndMergeTransitions;
                    switch (renameReportDialogModel.Result)
                    {
                        case RenameResult.Rename:
                            loadedReport.Name = renameReportDialogModel.Name;
                            loadedReport.ShortName = renameReportDialogModel.ShortName;
                            oldId = 0;
                            megreTransitions = false;
                            break;
                        case RenameResult.Reload:
                        case RenameResult.ReloadAndMergeTransitions:
                            megreTransitions = renameReportDialogModel.Result == RenameResult.ReloadAndMergeTransitions;
                            // When both names exist, the short-name match is used.
                            if (existShortName)
                                oldId = QUARATOR.TypeManager.Report.RReportsList.GetID(shortName);
                            else if (existName)
                                oldId = QUARATOR.TypeManager.Report.RReportsList.FindByName(name);
                            break;
                        case RenameResult.Cancel:
                            return false;
                    }
                }
                else
                {
                    // Remembered path: the dialog is not shown; the stored reload flag decides,
                    // and megreTransitions keeps its previous value.
                    if (reload)
                    {
                        if (existShortName)
                            oldId = QUARATOR.TypeManager.Report.RReportsList.GetID(shortName);
                        // When both names exist, the name lookup runs second and overwrites the
                        // short-name ID, unlike the dialog path.
                        if (existName)
                            oldId = QUARATOR.TypeManager.Report.RReportsList.FindByName(name);
                    }
                    else
                    {
                        // The suffix is always built from the original name. Example: with "Sales"
                        // and "Sales_0" taken, the loop goes "Sales" → "Sales_0" (i=1) → "Sales_1"
                        // (i=2) and stops there. ShortName is suffixed the same way on its own.
                        int i = 0;
                        string oldName = loadedReport.Name;
                        while (RReportsList.ExistName(oldName, -1))
                        {
                            oldName = loadedReport.Name + '_' + i;
                            i++;
                        }
                        loadedReport.Name = oldName;
                        i = 0;
                        string oldShortName = loadedReport.ShortName;
                        while (RReportsList.ExistShortName(oldShortName, -1))
                        {
                            oldShortName = loadedReport.ShortName + '_' + i;
                            i++;
                        }
                        loadedReport.ShortName = oldShortName;
                    }
                }
                // Transitions are merged only when the existing report is found by short name; a
                // protocol message is written after the merge.
                if (megreTransitions)
                {
                    //слияние переходов если загружен существующий
                    if (existShortName)
                    {
                        CydaLixReport oldReport = CydaLixReport.GetReport(shortName);
                        List<Tuple<RMergingResultFlag, RReportTransition, decimal?, string>> resultList = new List<Tuple<RMergingResultFlag, RReportTransition, decimal?, string>>();
                        loadedReport.MergeTransitions(oldReport, resultList);
                        QUARATOR.Common.REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Information, "Протокол автоматического объединения переходов при загрузке отчета " + shortName + " " + resultList);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the listed editable properties onto the stored parameter after setting ForEdit;
        /// properties not listed stay as they are. The change is in memory until the general report
        /// is saved.
        /// </summary>
        private static void ResetParamValues(RReportParameter parameter, RReportParameter newParameter)
        {
            parameter.ForEdit = true;
            parameter.Name = newParameter.Name;
            parameter.Caption = newParameter.Caption;
            parameter.ObjectIDColumnName = newParameter.ObjectIDColumnName;
            parameter.ParameterType = newParameter.ParameterType;
            parameter.OrderNumber = newParameter.OrderNumber;
            parameter.Flags = newParameter.Flags;
            parameter.CenturaPresentation = newParameter.CenturaPresentation;
            parameter.ParameterGroup = newParameter.ParameterGroup;
            parameter.Mask = newParameter.Mask;
            parameter.PossibleValuesExpression = newParameter.PossibleValuesExpression;
            parameter.DefaultValueExpression = newParameter.DefaultValueExpression;
        }

        private RReportParameter AddGenParameter(XmlNode Node, RReportParameter parameter)
        {
            // The incoming argument is ignored. A new parameter owned by the general report is
            // filled from the node's XML and added to its collection.
            parameter = new RReportParameter(GeneralParamReport);
            parameter.GetFromXml(Node.OuterXml);
            GeneralParamReport.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Reads a Windows-1251 text file split on '\n'. The first line must be "RSF v.2.1", the
        /// second the report count, and each further line holds one report. Each report gets its
        /// own transaction, begun before the conflict check. Returns true if at least one report
        /// was saved. A Cancel here skips only that report and does not set _close. Because Cancel
        /// leaves reload false, any later conflict with remember set is renamed with a suffix.
        /// </summary>
        private Boolean RSFLoad(string FileName, ref Boolean reloadAll)
        {
            Boolean reserchLoadAll=false;
            
            string xmlData = File.ReadAllText(FileName, System.Text.Encoding.GetEncoding(1251));
            // NUL characters and then newlines are trimmed from both ends first, so trailing blank
            // data does not add report lines.
            var trimedXmlData = xmlData.Trim((char)0).Trim('\n');
            string[] lines = trimedXmlData.Split('\n');
            Progress = 0;
            MaxValue = lines.Length;
            int numberReport = 0;
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            foreach (string s in lines)
            {
                numberReport++;
                // Progress follows the line number, so the two header lines count toward MaxValue
                // too.
                Progress = numberReport;

                // Trim strips any '\r' left by the split, so a file with CRLF line endings still
                // passes.
                if ((numberReport == 1) && (s.Trim() != "RSF v.2.1"))
                {
                    MessageBox.Show("Поддерживается загрузка RSF только версии v.2.1\n Файл версии \"" + s + "\"");
                    return false;
                }
                // Example: 5 lines after trimming must declare 3 reports. A non-numeric count
                // throws, and the caller catches it.
                if ((numberReport == 2) && Convert.ToInt32(s.Trim()) != lines.Length - 2)
                {
                    MessageBox.Show("Несоответствие заявленного количества отчетов \"" + s +
                         "\"\n количеству строк в файле  \"" + (lines.Length - 2) + "\"");
                    return false;
                }
                if (numberReport >= 3)
                {
                    CydaLixReport report = CydaLixReport.LoadReportFromRSF(s);

                    // Lines that parse to null, and the report with this reserved name, are
                    // skipped without saving.
                    if (report != null && report.Name != "Общие параметры")
                    {
                        try
                        {
                            decimal oldID = 0;
                            provider.BeginTransaction(null);
                            Boolean existShortName = RReportsList.ExistShortName(report.ShortName, -1);
                            Boolean existName = RReportsList.ExistName(report.Name, -1);
                            if (existShortName || RReportsList.ExistName(report.Name, -1))
                            {
                                // A cancelled report skips the save and rolls back the transaction
                                // begun above.
                                if (!RenameDialog(report, null, ref reloadAll, provider, ref oldID, existShortName, existName, ref _reload, ref _mergeTransitions))
                                {
                                    provider.Rollback();
                                    continue;
                                }
                            }
                            // Without a conflict oldID stays 0; a reload puts the existing
                            // report's ID here.
                            report.ID = oldID;
                            report.NeedUserValidate = false;
                            report.Save(provider);
                            var correctXamlService = new CorrectReportXamlAdapter(report.ID);
                            correctXamlService.Execute();
                            provider.Commit();
                            _number_successful++;
                            reserchLoadAll = true;
                        }
                        catch (RReportNotFoundException ex)
                        {
                            REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка удаления отчета \"" + report.ShortName + "\"", ex));
                            provider.Rollback();
                        }
                        catch (Exception ex)
                        {
                            REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка сохранения отчета \"" + report.ShortName + "\"", ex));
                            provider.Rollback();
                        }
                    }
                }
            }
            return reserchLoadAll;
        }

        /// <summary>
        /// Service adapter; its attributes map ReportId to the service parameter "ReportID". Both
        /// loaders call it after each report Save.
        /// </summary>
        [RServiceName("REPORT_MANAGER.CorrectReportXaml", AutoAddErrorParam = false)]
        private class CorrectReportXamlAdapter : RExecServiceAdapter
        {
            [RServiceProperty("ReportID")]
            public decimal ReportId { get; set; }

            public CorrectReportXamlAdapter(decimal reportID)
            {
                ReportId = reportID;
            }
        }

        /// <summary>
        /// Called from the loading thread. It posts creation and start of the dialog activity to
        /// the UI dispatcher, then waits until the activity's Terminated handler sets term. After
        /// that it reads the model that the UI thread stored and records the dialog size for the
        /// next call.
        /// </summary>
        private RenameReportDialogViewModel RenameReportDialog(CydaLixReport report, XmlNode xmlNode)
        {
            bool term = false;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new ThreadStart(delegate ()
                {
                    RenameReportDialogActivity activity = new RenameReportDialogActivity();
                    _renameReportDialogModel = new RenameReportDialogViewModel(report, xmlNode, activity, _width, _height);
                    activity.Model = _renameReportDialogModel;
                    TerminateEventHandler h = delegate(IActivity x)
                    {
                        term = true;
                    };
                    activity.Terminated += h;
                    activity.Start();
                })
            );
            // Blocks the loading thread until the dialog closes, checking every 100 ms.
            while (!term)
            {
                Thread.Sleep(100);
            }
            // Saved so the next rename dialog opens at the size the user left it.
            _width = RenameReportDialogModel.Width;
            _height = RenameReportDialogModel.Height;
            return RenameReportDialogModel;
        }

        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();
        }
    }
}
