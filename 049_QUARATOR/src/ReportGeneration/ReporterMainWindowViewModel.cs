/*
 * Supplies the commands, toolbar, context menu and shortcut keys of the report list screen, on top
 * of the data-grid view model it extends. Each command property builds its RDelegateCommand on
 * first read. Each pairs an action with a can-execute check based on the current selection,
 * transition rights or operation rights. Selected rows are read through ObjectHelper.GetSubItem
 * using the column names R04RTCD and R04RNSM. Most actions start an activity, such as the report
 * editor, a test run, a progress bar or the master report, or start a bank operation by number.
 * VirtGetToolBarItems and VirtGetContextMenuItems attach the commands to menu items, adding
 * compare and test entries only in debug mode, and OnGetInputCommands binds F9, Ctrl+F9, F11 and
 * Delete.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Controls.Xaml.SpecialControls;
using QUARATOR.Core;
using QUARATOR.Core.Filter;
using QUARATOR.Core.Security;
using QUARATOR.Core.Serialize;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Interfaces;
using QUARATOR.ReportGeneration.ReportEditor;
using QUARATOR.ReportGeneration.ReportEditor.MainWindow;
using QUARATOR.report;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.ReportGeneration
{
    /// <summary>
    /// Adds no state beyond the lazily built commands and two cached right checks; the grid,
    /// SqlCollection, SelectedItems and ScriptState come from the base class.
    /// </summary>
    public class ReporterMainWindowViewModel : DataGridViewModel
    {
        #region fields
        /// <summary>
        /// Backing fields for the command properties below; each stays null until its property is
        /// first read, and from then on the same instance is returned.
        /// </summary>
        private ICommand reloadCommand;
        private ICommand _ReportTestCommand;
        private ICommand editGeneralParametersCommand;
        private ICommand editPossibleValuesListCommand;
        private ICommand editReportCommand;
        private ICommand createReportCommand;
        private ICommand deleteReportCommand;
        private ICommand createWithCopyReportCommand;
        private ICommand saveToXmlCommand;
        private ICommand loadFromXmlCommand;
        private ICommand _compareSqlCommand;
        private ICommand runCommand;
        #endregion

        #region constructors

        /// <summary>
        /// Only forwards the activity, collection and report to DataGridViewModel.
        /// </summary>
        public ReporterMainWindowViewModel(RBasePhaseActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report) : base(activity, sqlCollection, report)
        {
        }

        #endregion

        #region commands
        public ICommand ReloadCommand
        {
            get
            {
                return reloadCommand ??
                    (reloadCommand = new RDelegateCommand(() => this.Reload(), () => this.CanReload()));
            }
        }

        /// <summary>
        /// Refills the grid asynchronously from SqlCollection; CanReload keeps a second fill from
        /// starting while one is running.
        /// </summary>
        private void Reload()
        {
            SqlCollection.AsyncFill();
        }

        private bool CanReload()
        {
            // False with no collection or while State is Loading, so Reload cannot start
            // overlapping fills.
            return this.SqlCollection != null && !(SqlCollection.State == RAsyncCollectionState.Loading);
        }
        public ICommand ReportTestCommand
        {
            get
            {
                // One command serves three test menu entries: the parameter is null for the
                // SQL-only check, and "full" or "Setting" for the other two; it reaches ReportTest
                // as x.
                return _ReportTestCommand ??
                    (_ReportTestCommand = new RDelegateCommand(x => this.ReportTest(x), x => this.CanReportTest(x)));
            }
        }


        private void ReportTest(object x)
        {
            if (SelectedItems == null)
                return;
            if (x != null)
            {
                x.ToString();
            }
            // Collects the R04RNSM value of every selected row as text. Rows where that value is
            // null are skipped, so the list may be shorter than the selection or even empty.
            List<string> names = new List<string>();
            foreach (var item in this.SelectedItems)
            {
                object r04rnsm = ObjectHelper.GetSubItem(item, "R04RNSM");
                if (r04rnsm != null)
                {
                    names.Add(r04rnsm.ToString());
                }
            }
            // The test activity receives the script state, the collected names and the grid's
            // collection, and runs once Start is called.
            RTestReportsActivity activity = new RTestReportsActivity(this.ScriptState, names, SqlCollection);
            activity.Start();
        }
        private bool CanReportTest(object x)
        {
            // Enabled only when the first selected row has a non-null ERROR sub-item; the other
            // selected rows are not checked.
            return (SelectedItems != null)
            && (SelectedItems.Count > 0)
            && (ObjectHelper.GetSubItem(SelectedItems[0], "ERROR") != null);
        }

        public ICommand EditGeneralParametersCommand
        {
            get
            {
                return editGeneralParametersCommand ??
                    (editGeneralParametersCommand = new RDelegateCommand(p => this.EditGeneralParameters(p), p => this.CanEditGeneralParameters(p)));
            }
        }

        /// <summary>
        /// Редактор основных  параметров отчёта
        /// </summary>
        public void EditGeneralParameters(object par)
        {
            // Starts operation 1177 by number with an empty argument list; any exception is
            // wrapped in a message carrying the operation number and shown, not rethrown.
            RNamedNullableValueList arg = new RNamedNullableValueList();

            try
            { REnvironment.Current.OperationEngineHelper.StartBankOperation(1177, arg); }
            catch (Exception ex) { REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка запуска операции  OPTP=\"1177\"", ex)); }
        }
        private bool CanEditGeneralParameters(object par)
        {
            // Needs only READ access on this object, not a row selection.
            return CanExecuteThis(TransitionSystemName.READ);
        }

        public ICommand EditPossibleValuesListCommand
        {
            get
            {
                return editPossibleValuesListCommand ??
                    (editPossibleValuesListCommand = new RDelegateCommand(p => this.EditPossibleValuesList(p), p => this.CanEditPossibleValuesList(p)));
            }
        }

        public void EditPossibleValuesList(object par)
        {
            RNamedNullableValueList arg = new RNamedNullableValueList();

            // Same pattern as EditGeneralParameters, with operation 1213: a failure to start is
            // shown in a message, not rethrown.
            try { REnvironment.Current.OperationEngineHelper.StartBankOperation(1213, arg); }
            catch (Exception ex) { REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка запуска операции  OPTP=\"1213\"", ex)); }
        }
        private bool CanEditPossibleValuesList(object par)
        {
            return CanExecuteThis(TransitionSystemName.READ);
        }


        public ICommand EditReportCommand
        {
            get
            {
                return editReportCommand ??
                    (editReportCommand = new RDelegateCommand(p => this.EditReport(p), p => this.CanEditReport(p)));
            }
        }

        public void EditReport(object par)
        {
            // Re-checks CanEditReport, so a direct call without the EDIT transition or without
            // exactly one selected row does nothing.
            if (CanEditReport(par))
            {
                // ReportID stays 0 when R04RTCD is null; otherwise the cell is converted, so a
                // cell holding 42 gives ReportID 42, and a value Convert.ToDecimal rejects throws
                // here.
                decimal reportIDValue = 0;
                object r04rtcd = ObjectHelper.GetSubItem(SelectedItems[0], "R04RTCD");
                if (r04rtcd != null)
                {
                    reportIDValue = Convert.ToDecimal(r04rtcd);
                }
                ReportFormEditor frm = new ReportFormEditor(ScriptState);
                ActivityParameters activityParameters = new ActivityParameters();
                // The editor gets ReportID and New; New=false is what sets this call apart from
                // CreateWithCopyReport, which passes the selected ID with New=true.
                activityParameters.Add(new RNamedNullableValue("ReportID", new NumberWrapper(reportIDValue)));
                activityParameters.Add(new RNamedNullableValue("New", new BoolWrapper(false)));
                // Subscribed before Start so the editor's final result, including an error,
                // reaches rep_Terminated.
                frm.Terminated += rep_Terminated;
                frm.Start(activityParameters);
            }
        }

        private void rep_Terminated(IActivity sender)
        {
            // Only EditReport attaches this handler, and only to a ReportFormEditor.
            ReportFormEditor aI = ((sender as ReportFormEditor));

            // Unsubscribes first, so the finished editor no longer references this view model
            // through its Terminated event.
            aI.Terminated -= rep_Terminated;

            // Only an Error result that carries an exception is shown; any other result ends
            // without a message.
            if ((aI.Result.Status == ActivityResultStatus.Error) && (aI.Result.ActivityException != null))
            {
                REnvironment.Current.ShowExceptionMessage(aI.Result.ActivityException);
            }
        }

        private bool CanEditReport(object par)
        {

            // Editing needs the EDIT transition and exactly one selected row; with no selection or
            // with several rows the command is disabled.
            if (!CanExecuteSimpleTransition("EDIT"))
            {
                return false;
            }
            if (SelectedItems == null)
            {
                return false;
            }
            return (SelectedItems.Count == 1);
        }
        public ICommand CreateReportCommand
        {
            get
            {
                return createReportCommand ??
                    (createReportCommand = new RDelegateCommand(() => this.CreateReport(), () => this.CanCreateReport()));
            }
        }


        public void CreateReport()
        {
            // Starts the editor with an empty NumberWrapper as ReportID rather than 0. This method
            // is bound only to F11, while the toolbar's Create button uses
            // ConstructorTransitionCommand.
            ReportFormEditor frm = new ReportFormEditor(ScriptState);
            ActivityParameters activityParameters = new ActivityParameters();
            activityParameters.Add(new RNamedNullableValue("ReportID", new NumberWrapper()));
            activityParameters.Add(new RNamedNullableValue("New", new BoolWrapper(false)));
            frm.Start(activityParameters);
        }
        private bool CanCreateReport()
        {
            // Like the parameter editors, this needs only READ access.
            return CanExecuteThis(TransitionSystemName.READ);
        }

        public ICommand DeleteReportCommand
        {
            get
            {
                return deleteReportCommand ??
                    (deleteReportCommand = new RDelegateCommand(() => this.DeleteReport(), () => this.CanDeleteReport()));
            }
        }

        public void DeleteReport()
        {
            // No row is passed here; the base class runs the DELETE transition, and the command is
            // enabled exactly when that transition can run.
            ExecuteSimpleTransition("DELETE");
        }
        private bool CanDeleteReport()
        {
            if (CanExecuteSimpleTransition("DELETE"))
            {
                return true;
            }
            return false;
        }

        public ICommand CreateWithCopyReportCommand
        {
            get
            {
                return createWithCopyReportCommand ??
                    (createWithCopyReportCommand = new RDelegateCommand(() => this.CreateWithCopyReport(), () => this.CanCreateWithCopyReport()));
            }
        }

        public void CreateWithCopyReport()
        {
            // ReportID defaults to 0 when the first row has no R04RTCD value.
            decimal reportIDValue = 0;

            // An empty selection returns early; CanCreateWithCopyReport already requires exactly
            // one row, so this guards direct calls.
            if (SelectedItems.Count == 0)
                return;

            object r04rnsm = ObjectHelper.GetSubItem(SelectedItems[0], "R04RNSM");
            object r04rtcd = ObjectHelper.GetSubItem(SelectedItems[0], "R04RTCD");
            if (r04rnsm != null)
            {
                r04rnsm.ToString();
            }
            if (r04rtcd != null)
            {
                reportIDValue = Convert.ToDecimal(r04rtcd);
            }
            ReportFormEditor frm = new ReportFormEditor(ScriptState);
            ActivityParameters activityParameters = new ActivityParameters();
            activityParameters.Add(new RNamedNullableValue("ReportID", new NumberWrapper(reportIDValue)));
            // New=true with the selected report's ID asks the editor for a copy; unlike
            // EditReport, no Terminated handler is attached to this editor.
            activityParameters.Add(new RNamedNullableValue("New", new BoolWrapper(true)));
            frm.Start(activityParameters);
        }
        private bool CanCreateWithCopyReport()
        {
            // Copying needs the CREATE_AS transition and exactly one selected row.
            if (!CanExecuteSimpleTransition("CREATE_AS"))
            {
                return false;
            }
            if (SelectedItems == null)
            {
                return false;
            }
            return (SelectedItems.Count == 1);
        }


        public ICommand SaveToXmlCommand
        {
            get
            {
                return saveToXmlCommand ??
                    (saveToXmlCommand = new RDelegateCommand(() => this.SaveToXml(), () => this.CanSaveToXml()));
            }
        }

        public void SaveToXml()
        {
            List<object> reportcodes = new List<object>();
            // Every selected row adds its R04RTCD as a decimal. A null cell becomes 0 under
            // Convert.ToDecimal, and a non-numeric one throws.
            foreach (var item in SelectedItems)
            {
                reportcodes.Add(Convert.ToDecimal(ObjectHelper.GetSubItem(item, "R04RTCD")));
            }

            // The export runs inside a progress-bar activity whose inner view model,
            // GerateReportXML, receives the collected codes.
            RProgressBarActivity progressBarActivity = new RProgressBarActivity(ScriptState);
            progressBarActivity.OuterViewModel = new GerateReportXML(progressBarActivity, reportcodes);
            progressBarActivity.Start(new ActivityParameters());
        }

        private bool CanSaveToXml()
        {
            // RightsHelper.HasRight(1204m, 102L) and CanRun must both pass. Through CanRun, export
            // is enabled only for exactly one selected row, even though SaveToXml loops over the
            // whole selection.
            return RightsHelper.HasRight(1204m, 102L) && this.CanRun();
        }



        public ICommand LoadFromXmlCommand
        {
            get
            {
                return loadFromXmlCommand ??
                    (loadFromXmlCommand = new RDelegateCommand(() => this.LoadFromXml(), () => this.CanLoadFromXml()));
            }
        }

        public void LoadFromXml()
        {
            // Import starts operation 1222 with empty arguments; the command is always enabled,
            // and a failure to start is shown in a message.
            RNamedNullableValueList arg = new RNamedNullableValueList();
            try
            { REnvironment.Current.OperationEngineHelper.StartBankOperation(1222, arg); }
            catch (Exception ex) { REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка запуска операции  OPTP=\"1222\"", ex)); }
        }
        private bool CanLoadFromXml()
        {
            return true;
        }


        /// <summary>
        /// The parameter picks the mode. "ForEdit" opens an editable SQL comparison window, and
        /// "InnerComparer" compares report properties visually. Any other value, such as "View"
        /// from the menus, writes both select statements to temporary files and opens them in the
        /// external file comparator.
        /// </summary>
        public ICommand CompareSqlCommand
        {
            get
            {
                return _compareSqlCommand ??
                    (_compareSqlCommand = new RDelegateCommand(x => this.CompareSQL(x), x => this.CanCompareSQL(x)));
            }
        }

        public void CompareSQL(object x)
        {
            // Runs only with a non-null mode and exactly two selected rows; the R04RTCD values of
            // those rows identify the two reports.
            if (x != null && this.SelectedItems.Count == 2)
            {
                object r04rtcd1 = ObjectHelper.GetSubItem(SelectedItems[0], "R04RTCD");
                object r04rtcd2 = ObjectHelper.GetSubItem(SelectedItems[1], "R04RTCD");

                if (x.ToString() == "ForEdit")
                {
                    // ShowDialog blocks until the window closes, so Clear runs only after the user
                    // is done.
                    CompareReportSql frmWindow = new CompareReportSql(r04rtcd1, r04rtcd2);
                    frmWindow.Topmost = true;
                    frmWindow.ShowDialog();
                    frmWindow.Clear();
                }
                else if (x.ToString() == "InnerComparer")
                {
                    CydaLixReport rep1 = CydaLixReport.GetReport(r04rtcd1);
                    CydaLixReport rep2 = CydaLixReport.GetReport(r04rtcd2);
                    CompareExt.CompateVisual(rep1, rep2);
                }
                else
                {
                    CydaLixReport rep1 = CydaLixReport.LoadReport((string)r04rtcd1);
                    // Each report's select is saved to its own temporary file, and the two paths
                    // go to the comparator as left and right.
                    string file1 = CompareReportSqlModel.SaveSelectIntoTmpFile(rep1);
                    CydaLixReport rep2 = CydaLixReport.LoadReport((string)r04rtcd2);
                    string file2 = CompareReportSqlModel.SaveSelectIntoTmpFile(rep2);
                    CompareObjectExt.StartWinMerge(file1, file2);
                }
            }

        }
        private bool CanCompareSQL(object x)
        {
            // Starts false and becomes true only with a mode, a selection, exactly two rows, and
            // either InnerComparer or a configured comparator.
            bool result = false;
            if (x != null)
            {
                try
                {
                    // InnerComparer needs no external tool; the other modes need
                    // FileComparatorPath to be non-blank.
                    if (this.SelectedItems != null && (x.ToString() == "InnerComparer" || !(string.IsNullOrWhiteSpace(CompareObjectExt.FileComparatorPath()))))
                    {
                        result = (this.SelectedItems.Count == 2);
                        // ForEdit also loads both reports and needs HasRight on each; a null code
                        // in the first row disables it. The empty catch keeps whatever result had
                        // been set before an exception.
                        if (result && x.ToString() == "ForEdit")
                        {
                            object r04rtcd = ObjectHelper.GetSubItem(SelectedItems[0], "R04RTCD");
                            if (r04rtcd == null)
                            {
                                result = false;
                            }
                            else
                            {
                                CydaLixReport rep = CydaLixReport.GetReport(r04rtcd);
                                if (!rep.HasRight)
                                {
                                    result = false;
                                }
                                else
                                {
                                    object r04rtcd1 = ObjectHelper.GetSubItem(SelectedItems[1], "R04RTCD");
                                    CydaLixReport rep1 = CydaLixReport.GetReport(r04rtcd1);
                                    if (!rep1.HasRight)
                                    {
                                        result = false;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return result;
        }


        public ICommand RunCommand
        {
            get
            {
                // Enabled through CanRunToTable: the cached table-report operation right plus the
                // per-report check in CanRun.
                return runCommand ??
                    (runCommand = new RDelegateCommand(() => this.ExecuteReport(), () => this.CanRunToTable()));
            }
        }

        /// <summary>
        /// Запуск выбранных отчетов через дочернюю справочную форму RunReportOperation с табл. вывлдом
        /// </summary>        
        public void ExecuteReport()
        {
            // Only the first selected row is used. Its R04RNSM value both looks up the report for
            // the window title and is passed to RunReportOperation; a null value does nothing. For
            // a report named Sales the title becomes "Отчет Sales".
            object r04rnsm = ObjectHelper.GetSubItem(SelectedItems[0], "R04RNSM");
            if (r04rnsm != null)
            {
                string repName = CydaLixReport.GetReport(r04rnsm).Name;
                RReportTransitionService.RunReportOperation(r04rnsm.ToString(), "", true, "Отчет " + repName);
            }
        }
        private bool CanRunToTable()
        {
            // Both the cached operation right and the per-report right from CanRun must hold.
            if (HasRightToTable && CanRun())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same as CanRunToTable but with the report-wizard operation right; used by
        /// MasterExecuteReportCommand.
        /// </summary>
        private bool CanRunToMaster()
        {
            if (HasRightToMaster && CanRun())
            {
                return true;
            }
            return false;
        }
        private bool CanRun()
        {
            bool result = false;
            // Only a single selected row can run; with none or several, the result stays false.
            if (SelectedItems != null && SelectedItems.Count == 1)
            {
                try
                {
                    // The report code comes from the row wrapper's own Value, not from the R04RTCD
                    // sub-item. A row that is not an CYDALIXDataRowWrapper throws here. The catch
                    // below turns that into a disabled command, and does the same for a value
                    // Convert.ToDecimal rejects.
                    object val = (SelectedItems[0] as CYDALIXDataRowWrapper).Value;
                    if (val != null && val != DBNull.Value)
                    {
                        decimal r04rtcd = Convert.ToDecimal(val);
                        // The per-report check passes the converted code together with 616, the
                        // same number the toolbar uses as TypeID for its Create entry.
                        result = RightsHelper.HasRight(r04rtcd, 616);
                    }
                }
                catch (Exception)
                {
                }
            }
            return result;
        }



        /// <summary>
        /// Null until first read. hasRightToOper is then asked once and the answer is kept for the
        /// life of this view model, so later changes to rights are not seen.
        /// </summary>
        private bool? _hasRightToTable;

        public bool HasRightToTable
        {
            get
            {
                if (!_hasRightToTable.HasValue)
                {
                    _hasRightToTable = hasRightToOper(TypicalOperationSystemName.GENERATE_TABLE_REPORT);
                }
                return _hasRightToTable != null && _hasRightToTable.Value;
            }
        }

        /// <summary>
        /// Same lazy caching as _hasRightToTable, for the report-wizard operation used by Ctrl+F9
        /// and the master toolbar button.
        /// </summary>
        private bool? _hasRightToMaster;
        public bool HasRightToMaster
        {
            get
            {
                if (!_hasRightToMaster.HasValue)
                {
                    _hasRightToMaster = hasRightToOper(TypicalOperationSystemName.REPORTWIZARD); ;
                }
                return _hasRightToMaster != null && _hasRightToMaster.Value;
            }
        }

        private bool hasRightToOper(TypicalOperationSystemName systemName)
        {

            bool result = false;
            try
            {
                // Any exception while resolving or checking the operation is shown to the user and
                // yields false. The calling property then caches that false, so the message
                // appears only once.
                ITypicalOperation oper = GetTypicalOperationByTypicalOperationSystemName(systemName);
                result = RightsHelper.HasRight(oper);
            }
            catch (Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage(ex);
            }
            return result;
        }

        private ICommand masterExecuteReportCommand;
        public ICommand MasterExecuteReportCommand
        {
            get
            {
                // Built lazily like the other commands, with CanRunToMaster as its check.
                if (masterExecuteReportCommand == null)
                {
                    masterExecuteReportCommand = new RDelegateCommand(() => this.MasterExecuteReport(), () => this.CanRunToMaster());
                }
                return masterExecuteReportCommand;
            }
        }

        private void MasterExecuteReport()
        {
            try
            {
                // The first row's R04RNSM picks the report handed to the master activity. Any
                // exception in this block is shown as a message with only its text.
                object oid = ObjectHelper.GetSubItem(SelectedItems[0], "R04RNSM");

                RMasterReportActivity masterOubViewWindow = new RMasterReportActivity(ScriptState);


                masterOubViewWindow.Report = CydaLixReport.GetReport(oid);

                ActivityParameters activityParameters = new ActivityParameters();
                activityParameters.Add(new RNamedNullableValue("ShowFilter", new StringWrapper("Show")));

                masterOubViewWindow.Start(activityParameters);
            }
            catch (Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage(ex.Message, null);
            }
        }

        #endregion

        #region  protected fuctions

        protected override ObservableCollection<object> VirtGetToolBarItems()
        {
            // Starts from the base toolbar and appends this screen's buttons, after a separator,
            // in display order.
            ObservableCollection<object> collection = base.VirtGetToolBarItems();
            collection.Add(RViewModelSeparator.Empty);
            collection.Add(new RViewModelMenuItem() { Icon = Images.ValidValues32X32BitmapImage, ToolTip = "Возможные значения колонок", ItemCommand = this.EditPossibleValuesListCommand });
            collection.Add(new RViewModelMenuItem() { Icon = Images.CommonProperty32X32BitmapImage, ToolTip = "Общие параметры отчета", ItemCommand = this.EditGeneralParametersCommand });
            collection.Add(new RViewModelMenuItem() { Icon = Images.Edit32X32BitmapImage, ToolTip = "Редактировать отчет", ItemCommand = this.EditReportCommand });

            // Create goes through the base class ConstructorTransitionCommand with type 616 and
            // transition "Новый", not through CreateReportCommand, which only F11 uses.
            var command = new ConstructorTransitionCommandParameter
            {
                TypeID = 616L,
                TransitionName = "Новый"
            };
            collection.Add(new RViewModelMenuItem() { Icon = Images.Create32X32BitmapImage, ToolTip = "Создать новый", ItemCommand = this.ConstructorTransitionCommand, ItemCommandParameter = command });
            collection.Add(new RViewModelMenuItem() { Icon = Images.CreateCopy32X32BitmapImage, ToolTip = "Создать копированием", ItemCommand = this.CreateWithCopyReportCommand });
            collection.Add(new RViewModelMenuItem() { Icon = Images.FileOpen32X32BitmapImage, ToolTip = "Загрузить из файла", ItemCommand = this.LoadFromXmlCommand });
            collection.Add(new RViewModelMenuItem() { Icon = Images.FileSave32X32BitmapImage, ToolTip = "Выгрузить в файл", ItemCommand = this.SaveToXmlCommand });
            collection.Add(new RViewModelMenuItem() { Icon = Images.ReportWizard32X32BitmapImage, ToolTip = "Выполнить отчет в режиме мастера ctrl+F9", ItemCommand = this.MasterExecuteReportCommand });
            collection.Add(new RViewModelMenuItem() { Icon = Images.Run32X32BitmapImage, ToolTip = "Выполнить отчет F9", ItemCommand = this.RunCommand });
            collection.Add(new RViewModelMenuItem() { Icon = Images.Delete32X32BitmapImage, ToolTip = "Удалить выбранные отчеты", ItemCommand = this.DeleteReportCommand });

            // Compare and test entries appear only in debug mode. The three test entries share
            // ReportTestCommand, differ only by parameter, and are grouped under a drop-down
            // button template.
            if (QUARATOR.Common.REnvironment.Current.IsDebug)
            {

                collection.Add(RViewModelSeparator.Empty);
                collection.Add(new RViewModelMenuItem() { Icon = Images.Compare32X32BitmapImage, ToolTip = "Сравнить отчеты по свойствам ", ItemCommand = this.CompareSqlCommand, ItemCommandParameter = "InnerComparer" });
                collection.Add(new RViewModelMenuItem() { Icon = Images.CompareReport32X32BitmapImage, ToolTip = "Сравнить SQL  выбранных отчетов", ItemCommand = this.CompareSqlCommand, ItemCommandParameter = "View" });
                collection.Add(new RViewModelMenuItem() { Icon = Images.CompareReportEdit32X32BitmapImage, ToolTip = "Сравнить SQL  выбранных отчетов c возможностью редактирования", ItemCommand = this.CompareSqlCommand, ItemCommandParameter = "ForEdit" });

                ObservableCollection<IViewModelMenuItem> clTest = new ObservableCollection<IViewModelMenuItem>();
                clTest.Add(new RViewModelMenuItem() { Icon = Images.Run32X32BitmapImage, ToolTip = "Быстрая проверка Только Sql", ItemCommand = this.ReportTestCommand });
                clTest.Add(new RViewModelMenuItem() { Icon = Images.ReportWizard32X32BitmapImage, ToolTip = "Проверка согласно настройкам", ItemCommand = this.ReportTestCommand, ItemCommandParameter = "full" });
                clTest.Add(new RViewModelMenuItem() { Icon = Images.Tools32X32BitmapImage, ToolTip = "Настройки", ItemCommand = ReportTestCommand, ItemCommandParameter = "Setting" });
                collection.Add(new RAdvansedMenuItemViewModel() { Header = "Тест", ToolTip = "Test", ChildrenItems = clTest, ItemTemplateName = "ButtonWithMenuItems" });
            }

            return collection;
        }

        protected override ObservableCollection<object> VirtGetContextMenuItems()
        {
            ObservableCollection<object> collection = base.VirtGetContextMenuItems();
            // The base may return null, so an empty collection is created first; outside debug
            // mode that empty collection is returned as is.
            if (collection == null)
            {
                collection = new ObservableCollection<object>();
            }
            if (QUARATOR.Common.REnvironment.Current.IsDebug)
            {
                collection.Add(RViewModelSeparator.Empty);

                collection.Add(new RViewModelMenuItem() { Icon = Images.Compare32X32BitmapImage, Header = "Сравнить отчеты по свойствам", ItemCommand = this.CompareSqlCommand, ItemCommandParameter = "InnerComparer" });
                collection.Add(new RViewModelMenuItem() { Icon = Images.CompareReport32X32BitmapImage, Header = "Сравнить SQL  выбранных отчетов", ToolTip = "Сравнить SQL  выбранных отчетов", ItemCommand = this.CompareSqlCommand, ItemCommandParameter = "View" });
                collection.Add(new RViewModelMenuItem() { Icon = Images.CompareReportEdit32X32BitmapImage, Header = "Сравнить/Редактировать SQL  выбранных отчетов", ToolTip = "Сравнить SQL  выбранных отчетов", ItemCommand = this.CompareSqlCommand, ItemCommandParameter = "ForEdit" });
            }

            return collection;
        }

        protected override void OnGetInputCommands(List<KeyBinding> inputCommands)
        {
            // Plain F9 runs to a table and Ctrl+F9 runs in master mode. These bindings are added
            // before the base class appends its own to the same list.
            inputCommands.Add(new KeyBinding(this.RunCommand, Key.F9, ModifierKeys.None));
            inputCommands.Add(new KeyBinding(this.CreateReportCommand, Key.F11, ModifierKeys.None));
            inputCommands.Add(new KeyBinding(this.MasterExecuteReportCommand, Key.F9, ModifierKeys.Control));
            inputCommands.Add(new KeyBinding(this.DeleteReportCommand, Key.Delete, ModifierKeys.None));

            base.OnGetInputCommands(inputCommands);
        }

        #endregion
    }
}
