/*
 * Turns a report grid's configured transitions into commands and context-menu items that either
 * open another report or start a bank operation from the selected rows. A view model given through
 * SetViewModel supplies the closed state, the script state and the operation engine. Report
 * supplies the transition list, while the grid pushes in SelectedItems, CollectionParameters and
 * CollectionView. Availability goes through CanExecuteTransition, which asks a reused
 * RTransionCheckerWrapper per transition and then applies the selection rule. Report transitions
 * end in RunReportTransition, which packs mappings into a parameter string; operation transitions
 * build draft documents and parameter lists with MakeMapping. Commands, checkers and menus are
 * built lazily, and OnClose, the Report setter and ResetReportTransitionCache each drop part of
 * that cache.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Text;
using System.Windows.Input;
using System.Collections;
using System.ComponentModel;
using System.Windows.Data;
using System.Linq;
using System.Linq.Expressions;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection.Builder;
using QUARATOR.CoreActivities;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.Interfaces;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.View.SDK;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.PresentationCore.RViewModelResources;


namespace QUARATOR.CoreActivities.DataGrid
    {
    /// <summary>
    /// RReportTransitionService
    /// </summary>
    public class RReportTransitionService : IReportTransitionService
        {
        #region private members
        /// <summary>
        /// Resolved from the ServiceLocator on first use and then kept; only the menu builder reads
        /// it, for item icons.
        /// </summary>
        private IImages _images;
        IImages Images {
            get
                {
                if (_images == null)
                    _images = ServiceLocator.Instance.Resolve<IImages>();
                return _images;
                }
            }

        /// <summary>
        /// Holds one checker per transition, created on demand by CanExecuteTransitionInner. The
        /// SelectedItems setter flags every entry with ReCalculate. ResetReportTransitionCache sets
        /// the field to null, which is why readers test it for null before using it.
        /// </summary>
        private Dictionary<RReportTransition, RTransionCheckerWrapper> _transionsCheckerWrapperDict = new Dictionary<RReportTransition, RTransionCheckerWrapper>();
        #endregion
        #region public proterties
        /// <summary>
        /// Only read to commit a pending row edit, and only when the view is a ListCollectionView;
        /// any other view type is left alone.
        /// </summary>
        public ICollectionView CollectionView
            {
            get;
            set;
            }

        /// <summary>
        /// Может содержаться ссылка на коллекцию параметров отчета, откуда отчего, сформировавшего отчет, могут быть получены необходимые данные.
        /// Например оклад к расчетному листку.
        /// </summary>
        public IEnumerable<ICheckedNamedValue> CollectionParameters
            {
            // Copied into a fresh list for each availability check and searched by name when
            // operation mappings use Param sources. It is also passed to MakeReportParam, which
            // throws when a Param mapping meets a null collection.
            get;
            set;
            }

        /// <summary>
        /// перегрузженый конструктор
        /// </summary>
        public RReportTransitionService()
            {
            }

        /// <summary>
        /// RReportTransitionService
        /// </summary>
        public RReportTransitionService(IViewModel viewModel)
            {
            // SetViewModel throws unless the view model is an RBaseViewModel, so this constructor
            // fails fast. The parameterless constructor leaves ViewModel null, so SetViewModel
            // must run before any command check, because those checks read ViewModel.IsClosed.
            SetViewModel(viewModel);
            }



        protected RDelegateCommand m_Report2OperationTransitionCommand = null;
        /// <summary>
        /// команда перехода на операцию
        /// </summary>
        public ICommand Report2OperationTransitionCommand
            {
            get
                {
                // Created on first access; OnClose sets the field back to null, and the next read
                // builds a new command. Both menu commands share the same CanExecuteTransition
                // check.
                if (m_Report2OperationTransitionCommand == null)
                    m_Report2OperationTransitionCommand = new RDelegateCommand(p => ExecuteReport2OperationTransition(p), p => CanExecuteTransition(p));

                return m_Report2OperationTransitionCommand;
                }
            }

        protected RDelegateCommand m_Report2ReportTransitionCommand = null;
        /// <summary>
        /// команда перехода на отчет
        /// </summary>
        public ICommand Report2ReportTransitionCommand
            {
            get
                {
                // Same lazy pattern as the operation command. This is the command bound to
                // report-transition menu items, with the transition object itself as the command
                // parameter.
                if (m_Report2ReportTransitionCommand == null)
                    m_Report2ReportTransitionCommand = new RDelegateCommand(p => ExecuteReport2ReportTransition(p), p => CanExecuteTransition(p));

                return m_Report2ReportTransitionCommand;
                }
            }

        protected ICommand m_Report2OperationTransitionToolbarCommand = null;
        /// <summary>
        /// команда перехода на операцию
        /// </summary>
        public ICommand Report2OperationTransitionToolbarCommand
            {
            get
                {
                // Toolbar commands receive a key instead of a transition object: a target report
                // name or an operation ID, which the toolbar methods resolve. ValidateCommands
                // does not raise CanExecuteChanged for this command or for the report toolbar
                // command.
                if (m_Report2OperationTransitionToolbarCommand == null)
                    m_Report2OperationTransitionToolbarCommand = new RDelegateCommand(p => ExecuteReport2OperationTransitionToolbar(p), p => CanExecuteTransitionToolbar(p));
                return m_Report2OperationTransitionToolbarCommand;
                }
            }

        private IReport _report;
        public IReport Report
            {
            get
                {
                return _report;
                }
            set
                {
                _report = value;
                // Only the customized-menu cache is dropped, so the next menu build queries the
                // menu definition again for the new report ID. m_ReportTransitionMenuItems is kept
                // until OnClose.
                _customizedContextMenu = null;
                }
            }

        /// <summary>
        /// Задает модель представления
        /// </summary>
        /// <param name="viewModel"></param>
        public void SetViewModel(IViewModel viewModel)
            {
            // A view model of any other type gives null here and is rejected with
            // NullReferenceException instead of being stored.
            ViewModel = viewModel as RBaseViewModel;
            if (ViewModel == null)
                throw new NullReferenceException("IViewModel должна быть типа RBaseViewModel");
            var baseEditablePhaseViewModel = ViewModel as RBaseEditablePhaseViewModel;
            // ScriptState is taken only from editable phase view models. For any other view model
            // it keeps its previous value, which is null on a fresh instance, and the checkers
            // receive that value.
            if (baseEditablePhaseViewModel != null)
                {
                ScriptState = baseEditablePhaseViewModel.ScriptState;
                }
            }
        private RBaseViewModel ViewModel { get; set; }
        private IScriptState ScriptState { get; set; }





        private IList _selectedItems;
        /// <summary>
        /// Выделенные строки
        /// </summary>
        public IList SelectedItems
            {
            get
                {
                return _selectedItems;
                }
            set
                {
                _selectedItems = value;
                // Any change of selection marks every reused checker for recalculation. The null
                // test covers the window after ResetReportTransitionCache and before
                // CanExecuteTransitionInner rebuilds the dictionary.
                if (_transionsCheckerWrapperDict != null)
                foreach (var t in _transionsCheckerWrapperDict.Values)
                    {
                    t.ReCalculate = true;
                    }
                }
            }
        #endregion

        #region Toolbar methods
        protected ICommand m_Report2ReportTransitionToolbarCommand = null;
        /// <summary>
        /// перехода на отчет
        /// </summary>
        public ICommand Report2ReportTransitionToolbarCommand
            {
            get
                {
                // The report toolbar command resolves its parameter as a target report name in
                // both its check and its execution.
                if (m_Report2ReportTransitionToolbarCommand == null)
                    m_Report2ReportTransitionToolbarCommand = new RDelegateCommand(p => ExecuteReport2ReportTransitionToolbar(p), p => CanExecuteTransitionToolbar(p));
                return m_Report2ReportTransitionToolbarCommand;
                }
            }

        /// <summary>
        /// Определяет можно ли выполнить переход.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected bool CanExecuteTransitionToolbar(object parameter)
        {
            // A closed view model or a null parameter disables the button before any lookup runs.
            var result = !ViewModel.IsClosed;
            if (result)
                result = parameter != null;
            if (!result)
                return result;
            var name = Convert.ToString(parameter);

            // The toolbar key is tried first as a report name. Only when no report transition has
            // exactly that TargetReportName is it read as an operation ID.
            var reportToReportTransition = GetTransitionReport2Report(name);
            if (reportToReportTransition != null)
            {
                result = CanExecuteTransition(reportToReportTransition);
            }
            else
            {
                // GetTransitionReport2Operation converts the key with Convert.ToDecimal, so text
                // that matches no report and is not numeric throws FormatException here. For
                // example, "42" with no report of that name resolves to the transition whose
                // TargetOperationID is 42.
                var reportToOperationTransition = GetTransitionReport2Operation(name);
                if (reportToOperationTransition != null)
                {

                    // Operation transitions also need RightsHelper to grant the operation before
                    // the checker runs.
                    result = RightsHelper.HasRight(reportToOperationTransition.Operation);
                    if (result)
                        result = CanExecuteTransition(reportToOperationTransition);
                }
            }
            // When neither lookup finds a transition, result is still true from the first checks.
            // The button stays enabled, and the execute methods then find nothing to run.
            return result;
        }


        /// <summary>
        /// Выполняет переход на отчет в соответствии с параметром
        /// </summary>
        /// <param name="parameter">Параметр перехода с формы на отчет, по сути надо было бы использовать ссылку на функцию перехода, синтаксис where для них,то есть при запросе переходов в будущем мы можем дополнять необходимые нам части запроса в функции</param>
        protected void ExecuteReport2ReportTransitionToolbar(object parameter)
        {
            var name = Convert.ToString(parameter);
            // Only the report lookup is used here, so a key that names no report transition makes
            // the click do nothing.
            var reportToReportTransition = GetTransitionReport2Report(name);
            if (reportToReportTransition != null)
            {
                ExecuteReport2ReportTransition(reportToReportTransition);
            }
        }

        protected void ExecuteReport2ReportTransition(object parameter)
        {
            // The checker is evaluated again at click time against the current SelectedItems and
            // CollectionParameters. A false result, or a parameter that is not a report-to-report
            // transition, ends the call silently.
            if (!CanExecuteTransitionInner(parameter))
                return;
            var transition = parameter as RReport2ReportTransition;
            if (transition == null)
                return;
            ICollectionView cv = CollectionView;
            // The commit comes first so that a cell still in edit mode is written into its row
            // before RunReportTransition reads column values from SelectedItems.
            var list_cv = cv as ListCollectionView;
            if (list_cv != null)
            {
                //завершаем редактирование записи
                list_cv.CommitEdit();
            }
            // In the static runner, the transition's IsConfirmStart, StartOnEachRecord and
            // Mappings decide how many reports start and which parameter string each one gets.
            RunReportTransition(SelectedItems, transition, CollectionParameters);
        }

        #endregion

        #region Common methods

        /// <summary>
        /// Внутренняя реализация необходимости для реализации try/catch.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected bool CanExecuteTransitionInner(object parameter)
        {
            // Returns false without touching the checker cache for a closed view model, a null
            // parameter or anything that is not an RReportTransition.
            var result = !(ViewModel.IsClosed || (parameter == null));
            if (!result)
                return false;
            var reportToReportTransition = parameter as RReportTransition;
            if (reportToReportTransition == null)
            {
                result =  false;
                return result;
            }
            // Recreated here after ResetReportTransitionCache has set it to null.
            if (_transionsCheckerWrapperDict == null)
                _transionsCheckerWrapperDict = new Dictionary<RReportTransition, RTransionCheckerWrapper>();
            RTransionCheckerWrapper transionChecker;
            // A checker is built once per transition key and reused on later calls. The
            // SelectedItems setter marks it with ReCalculate when the selection changes.
            if (!_transionsCheckerWrapperDict.TryGetValue(reportToReportTransition, out transionChecker))
            {
                transionChecker = new RTransionCheckerWrapper(reportToReportTransition);
                _transionsCheckerWrapperDict.Add(reportToReportTransition, transionChecker);
            }
            // The checker gets its own list holding the current parameters, not the collection
            // object the grid holds.
            var extendedParameters = new List<ICheckedNamedValue>();
            if (CollectionParameters != null)
                extendedParameters.AddRange(CollectionParameters);
            try
            {
                // The context is the transition's target report or operation, as returned by
                // GetContext.
                var context = GetContext(reportToReportTransition);
                result = transionChecker.Execute(SelectedItems, extendedParameters, ScriptState, context);
            }
            catch (Exception e)
            {
                // A failing checker is logged, counted as false and sets _err. After that,
                // CanExecuteTransition returns false for every transition, and nothing in this
                // class clears _err.
                REnvironment.Current.Protocol.PutExceptionMessage(e);
                result = false;
                _err = true;
            }
            return result;
        }

        /// <summary>
        /// возвращает объект - результат работы перехода, используется для определения контекста работы, последующего вызова сметы для статистической отчетности
        /// </summary>
        public static IBDObjectReference GetContext(RReportTransition reportTransition)
        {
            // Tests the report and operation subtypes in turn; a transition of any other type
            // yields null, which the checker then receives as its context.
            if (reportTransition is RReport2ReportTransition)
            {
                return ((RReport2ReportTransition)reportTransition).TargetReport;
            }
            if (reportTransition is RReport2OperationTransition)
            {
                return ((RReport2OperationTransition)reportTransition).Operation;
            }
            return null;
        }

        public void ResetReportTransitionCache()
        {
            // Dropping the dictionary discards every checker, and CanExecuteTransitionInner
            // creates new ones lazily. _err and the cached menu items are not reset here.
            _transionsCheckerWrapperDict = null;
        }

        /// <summary>
        /// Set to true by a checker exception in CanExecuteTransitionInner and read by
        /// CanExecuteTransition as a stop flag.
        /// </summary>
        private bool _err = false;
        /// <summary>
        /// Определяет можно ли работать с данными переходами на операций (стоит ли visible)
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected bool CanExecuteTransition(object parameter)
        {
            bool result = false;
            // Returns early, before the checker runs, when the view is closed or an earlier
            // checker has failed.
            if (ViewModel.IsClosed || _err) return false;
            try
            {
                try
                {
                    // The checker call itself is already wrapped inside. Exceptions that escape
                    // CanExecuteTransitionInner outside that block are shown to the user and leave
                    // result false.
                    result = CanExecuteTransitionInner(parameter);
                }
                catch (Exception ex)
                {
                    REnvironment.Current.ShowExceptionMessage(ex);
                }
                if (result)
                {
                    // After the checker allows the transition, one with SelectedObjectNeeds set
                    // also needs at least one selected row. Both transition kinds apply this rule,
                    // so SelectedObjectNeeds with SelectedItems null or empty gives false even
                    // when the checker returned true.
                    var reportToOperationTransition = parameter as RReport2OperationTransition;
                    if (reportToOperationTransition != null)
                    {
                        if (reportToOperationTransition.SelectedObjectNeeds)
                        {
                            if ((SelectedItems == null) || (SelectedItems.Count == 0))
                            {
                                result = false;
                            }
                        }
                    }
                    else
                    {
                        //Если переход осуществляется на отчет и переход должен выполняться не на каждую строку отчета отдельно.
                        var reportToReportTransition = parameter as RReport2ReportTransition;
                        if (reportToReportTransition != null)
                        {
                            if (reportToReportTransition.SelectedObjectNeeds)
                            {
                                if ((SelectedItems == null) || (SelectedItems.Count == 0))
                                {
                                    result = false;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // В результате выполнения CanExecuteTransition может неудачка случиться.
                // Это приводит к тому что кнопка перехода будет неактивна и пользователь не будет знать почему.
                // поэтому ошибку отработаем здесь,
                // В связи с тем что мы не знаем что именно вызвало ошибку то выводим сообшение exception сразу
                REnvironment.Current.Protocol.PutExceptionMessage(e);
            }
            return result;
        }


        /// <summary>
        /// Выполнение перехода на операцию в соответствии с параметром из тулбара
        /// </summary>
        /// <param name="parameter">Параметр перехода с формы на операцию</param>
        protected void ExecuteReport2OperationTransitionToolbar(object parameter)
        {
            // The toolbar key is an operation ID in text form. Convert.ToDecimal throws on
            // non-numeric text, and nothing in this method catches that.
            var name = Convert.ToString(parameter);
            var reportToOperationTransition = GetTransitionReport2Operation(name);
            if (reportToOperationTransition != null)
            {
                ExecuteReport2OperationTransition(reportToOperationTransition);
            }
        }

        /// <summary>
        /// Выполнение перехода на операцию.
        /// </summary>
        /// <param name="parameter">Параметр перехода с формы на операцию</param>
        protected void ExecuteReport2OperationTransition(object parameter)
        {
            try
            {
                // The full availability check runs again. A closed view, a checker error or a
                // missing required selection ends the call without any message.
                if (CanExecuteTransition(parameter))
                {

                    var selectedItems = SelectedItems;
                    var transition = parameter as RReport2OperationTransition;

                    // When IsConfirmStart is set, pressing Cancel in the OK/Cancel box stops the
                    // call before any edit is committed or anything starts.
                    if (transition.IsConfirmStart)
                        if (MessageBox.Show(string.Format("Будет запущeна операция «{0}» {1} Выполнить?", transition.Operation.Name, Environment.NewLine),
                                            "Запуск операции", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                            return;
                    

                    var cv = CollectionView;
                    var list_cv = cv as ListCollectionView;
                    // Pending grid edits are committed so that mapped column values reflect what
                    // the user typed.
                    if (list_cv != null)
                    {
                        //завершаем редактирование записи
                        list_cv.CommitEdit();
                    }
                    var parametersMapping = transition.Mappings;
                    if (transition != null)
                    {


                        var operation = transition.Operation;

                        #region если в транзакции не указано, что операция выполняется на все выделенные записи

                        // Without SelectedObjectNeeds, the operation starts once with no draft
                        // documents, each mapping becomes a string-wrapped named value, and no
                        // rows are read.
                        if (!transition.SelectedObjectNeeds)
                        {
                            var list = new RNamedNullableValueList();
                            foreach (var mapping in parametersMapping)
                            {
                                string parameterName = mapping.DestinationParameterName;
                                object res = null;
                                // Param mappings look their Source up with GetValueByName on
                                // CollectionParameters. Every other source type, Column included,
                                // passes the Source text itself as the value.
                                if (mapping.SourceType == ReportMappingSourceType.Param)
                                {
                                    res = CollectionParameters.GetValueByName(mapping.Source);
                                }
                                else
                                {
                                    res = mapping.Source;
                                }
                                // A null value becomes an empty string, so every mapping yields
                                // one entry in the list.
                                list.Add(new RNamedNullableValue(parameterName, new StringWrapper(res != null ? res.ToString() : string.Empty)));
                            }
                            ViewModel.OperationEngineHelper.StartBankOperation(operation.ID, list);
                            return;
                        }
                        #endregion

                        // With SelectedObjectNeeds set but no selected rows, nothing is started.
                        if (SelectedItems.Count > 0)
                        {
                            // Scans for a mapping whose destination name satisfies
                            // IsParameterNeedN02 and stops at the first one. hasN02 ends up true
                            // if any non-empty name qualifies.
                            var hasN02 = false;
                            foreach (var mapping in parametersMapping)
                            {
                                if (!string.IsNullOrEmpty(mapping.DestinationParameterName))
                                {
                                    hasN02 = mapping.DestinationParameterName.IsParameterNeedN02();
                                    if (hasN02)
                                        break;
                                }
                            }
                            
                            // bankorder217 is set only when no such mapping exists, the operation
                            // is a bank-order operation and one of its typical phases has
                            // TypicalPhase.ID 460. It adds a marker parameter and, for the
                            // combined start, switches the separator.
                            bool bankorder217 = false;
                            if (!hasN02 && operation.IsBankOrderOperation)
                            {
                                foreach (var phase in operation.TypicalPhasesInOperation)
                                    if (phase.TypicalPhase.ID == 460)
                                    {
                                        bankorder217 = true;
                                        break;
                                    }
                            }

                            // StartOnEachRecord starts one operation per selected row, each with
                            // its own parameter list and at most one draft document. With three
                            // selected rows, the engine is called three times.
                            if (transition.StartOnEachRecord)
                            {
                                foreach (var selecteItem in selectedItems)
                                {
                                    var paramList = new RNamedNullableValueList();
                                    var operationdocument = ServiceLocator.Instance.Resolve<IDraftOperationDocument>();
                                    var listOfOperDoc = new List<IDraftOperationDocument>();
                                    // A draft document is resolved for each row, but it is passed
                                    // on only when MakeMapping wrote at least one document-level
                                    // value into it. Otherwise the document list stays empty and
                                    // only paramList carries that row.
                                    if (MakeMapping(operation, operationdocument, paramList, selecteItem, parametersMapping, ","))
                                        listOfOperDoc.Add(operationdocument);

                                    // The marker is added to each row's own list, after that row's
                                    // mappings.
                                    if (bankorder217)
                                        paramList.Add("$$bankorder217$$", 1);

                                    ViewModel.OperationEngineHelper.StartBankOperation(operation.ID,
                                         listOfOperDoc,
                                         paramList);
                                }
                            }
                            else
                            {
                                // The combined start uses one parameter list shared by all rows,
                                // one draft document per row that has document values, and a
                                // single engine call.
                                var paramList = new RNamedNullableValueList();
                                var listOfOperDoc = new List<IDraftOperationDocument>();

                                // The separator joins Column values that several rows map to the
                                // same non-document parameter, when the first value is
                                // string-wrapped. For example, rows holding 7, 8 and 9 give
                                // "7,8,9", or "7|8|9" when bankorder217 is set.
                                string separator = ",";
                                if (bankorder217)
                                {
                                    paramList.Add("$$bankorder217$$", 1);
                                    separator = Convert.ToString('|');
                                }

                                foreach (var selecteItem in selectedItems)
                                {
                                    var operationdocument = ServiceLocator.Instance.Resolve<IDraftOperationDocument>();
                                    if (MakeMapping(operation, operationdocument, paramList, selecteItem, parametersMapping, separator))
                                        listOfOperDoc.Add(operationdocument);
                                }

                                // This call runs after every row is mapped, so the shared list
                                // already holds the joined values.
                                ViewModel.OperationEngineHelper.StartBankOperation(operation.ID,
                                        listOfOperDoc,
                                        paramList);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or starting is logged and shown through the view
                // model. With StartOnEachRecord, operations already started for earlier rows stay
                // started.
                REnvironment.Current.Protocol.PutExceptionMessage(ex);
                ViewModel.ShowErrors(ex);
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// получает переход с отчета на отчет по имени отчета, определененом в переходе
        /// </summary>
        private RReport2ReportTransition GetTransitionReport2Report(string reportName)
        {
            RReport2ReportTransition transition = null;
            RReportTransition i;
            RReport2ReportTransition reportToReportTransition;
            foreach (var item in Report.Transitions)
            {
                i = (RReportTransition)item;
                reportToReportTransition = i as RReport2ReportTransition;
                // Uses an exact, case-sensitive comparison with TargetReportName; the first match
                // wins, and null is returned when none matches. Every element of
                // Report.Transitions is cast to RReportTransition, so an element of another type
                // throws InvalidCastException.
                if ((reportToReportTransition != null) && (reportToReportTransition.TargetReportName == reportName))
                {
                    {
                        transition = reportToReportTransition;
                        break;
                    }
                }
            }
            return transition;
        }


        /// <summary>
        /// получает переход с отчета на операцию по ID операции
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private RReport2OperationTransition GetTransitionReport2Operation(object parameter)
        {
            RReport2OperationTransition outare = null;
            // Convert.ToDecimal works on the raw parameter: a numeric string such as "42" becomes
            // 42, null becomes 0, and non-numeric text throws FormatException.
            var id = Convert.ToDecimal(parameter);
            RReportTransition i;
            RReport2OperationTransition reportToOperationTransition;
            foreach (var item in Report.Transitions)
            {
                i = (RReportTransition)item;
                reportToOperationTransition = i as RReport2OperationTransition;
                if (reportToOperationTransition != null)
                    if (reportToOperationTransition.TargetOperationID == id)
                    {
                        outare = reportToOperationTransition;
                        break;
                    }
            }
            return outare;
        }





        /// <summary>
        /// Формирует внутренний объект #см. документ Формат взаимодействия операционного зала и сервера расчетов
        /// операции с выгрузками и приемниками указанных в переходах текущего этапа операции
        /// </summary>
        /// <param name="operation">Операция переход</param>
        /// <param name="operationDocument">Наборы данных</param>
        /// <param name="paramList">Дополнительные параметры.</param>
        /// <param name="selectedItem">Выделенный объект возьмется из этого параметра в случае, если параметр в маппинге SourceType = ReportMappingSourceType.Column</param>
        /// <param name="parametersMapping">маппинг параметров по которому будет происходить выгузка параметров.</param>
        /// <param name="separator">Разделать 2-х параметров.</param>
        /// <returns></returns>
        private bool MakeMapping(ITypicalOperation operation, IDraftOperationDocument operationDocument, RNamedNullableValueList paramList, object selectedItem, RBaseViewObjCollection<RReportTransitionMapping> parametersMapping, string separator)
        {
            // Becomes true as soon as one mapping with a non-null value is a document parameter or
            // an N02-named parameter. This holds even when that value is DBNull and nothing is
            // written.
            var result = false;

            foreach (RReportTransitionMapping mapping in parametersMapping)
            {

                string parameterName = mapping.DestinationParameterName;
                // Mappings with a null destination name are skipped entirely.
                if (parameterName != null)
                {
                    object value = null;

                    // Column sources are trimmed before the cell is read from the row object
                    // through GetSubItem.
                    if (mapping.SourceType == ReportMappingSourceType.Column)
                    {
                        //если ячейка строки отчета
                        value = selectedItem.GetSubItem(mapping.Source.Trim());
                    }
                    else if (mapping.SourceType == ReportMappingSourceType.Param)
                    {
                        //если значение одного из параметров отчета
                        if (mapping.Source != null)
                        {
                            // The lookup is by "Name" with the source trimmed. Only the first
                            // match is used, and a disabled CydaLixParameter leaves the value null,
                            // which skips the mapping.
                            var parameter = CollectionParameters.Find("Name", mapping.Source.Trim());
                            if (parameter.Count > 0)
                            {
                                var sqlParam = parameter[0] as CydaLixParameter;
                                if (sqlParam != null)
                                {
                                    if (sqlParam.IsEnabled)
                                        value = sqlParam.Value;
                                }
                                else
                                    value = (parameter[0] as INamedValue).Value;
                            }
                        }
                    }
                    else
                    {
                        //если значение это статичный текст
                        value = mapping.Source;

                    }

                    // A null value, from any source type, skips the mapping without changing the
                    // result.
                    if (value != null)
                    {
                        ITypicalOperationParameter p = null;
                        // Operation parameter metadata is looked up only for names that do not
                        // satisfy IsParameterNeedN02. Exceptions from the lookup are swallowed and
                        // treated as not found.
                        if (!parameterName.IsParameterNeedN02())
                        {
                            try
                            {
                                p = operation.Parameters.FindByName(parameterName);
                            }
                            catch
                            {}

                            // An unknown name gets a new RTypicalOperationParameter of Type_N01 so
                            // that the type-based code below still has a type. The notice is only
                            // a debug-level log entry.
                            if (p == null)
                            {
                                REnvironment.Current.Protocol.PutDebugMessage("В операции " + operation.Name + " Не найден параметр  " + parameterName + " параметр будет создан");
                                p = new RTypicalOperationParameter(operation as RTypicalOperation, false);
                                (p as RTypicalOperationParameter).Type = TypeOfParameter.Type_N01;
                            }
                        }
                        // Document parameters and N02-named parameters go into the draft document;
                        // everything else goes into paramList.
                        if (mapping.IsOperDocumentParam || parameterName.IsParameterNeedN02())
                        {
                            result = true;
                            // DBNull values are skipped here but still count toward the true
                            // result.
                            if (value != DBNull.Value)
                            {
                                long val = 0;
                                try
                                {
                                    // Only N02-named values are converted to a number, and an
                                    // RValueCollection contributes its first element: a collection
                                    // holding 15 and 16 gives val 15. For other names, val stays
                                    // 0.
                                    if (parameterName.IsParameterNeedN02())
                                    {
                                        var collection = value as RValueCollection;
                                        if (collection != null && collection.Count > 0)
                                        {
                                            value = collection[0];
                                        }
                                        val = Convert.ToInt64(value);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // A failed conversion is rethrown with the parameter name and
                                    // value, which ends the whole transition in the caller's
                                    // catch.
                                    throw new Exception(string.Format("Невозможно преобразовать значение параметра '{0}' = '{1}' в число", parameterName, value), e);
                                }
                                // The fixed GL_ names fill the document's object, division and
                                // source-document fields from val. Any other name is added to the
                                // document's own parameter set, typed by the operation parameter.
                                switch (parameterName)
                                {
                                    case ("GL_DCID"):
                                        {
                                            operationDocument.PrimaryObjectID = (decimal)val;
                                            break;
                                        }
                                    case ("GL_DCTP"):
                                        {
                                            operationDocument.PrimaryObjectBaseTypeID = val;
                                            break;
                                        }
                                    case ("GL_DWID"):
                                        {
                                            operationDocument.PrimaryObjectDivisionID = (decimal)val;
                                            break;
                                        }
                                    case ("GL_SDID"):
                                        {
                                            operationDocument.SecondaryObjectID = (decimal)val;
                                            break;
                                        }
                                    case ("GL_SDTP"):
                                        {
                                            operationDocument.SecondaryObjectBaseTypeID = val;
                                            break;
                                        }
                                    case ("GL_SWID"):
                                        {
                                            operationDocument.SecondaryObjectDivisionID = (decimal)val;
                                            break;
                                        }
                                    case ("GL_FDID"):
                                        {
                                            operationDocument.SourceDocumentID = (decimal)val;
                                            break;
                                        }
                                    default:
                                        {
                                            // Type_N02 stores a decimal and Type_N03 a DateTime,
                                            // both converted from the raw value; every other type
                                            // is stored as text.
                                            switch (p.Type)
                                            {
                                                case TypeOfParameter.Type_N02:
                                                    operationDocument.Parameters.Add(parameterName, Convert.ToDecimal(value));
                                                    break;
                                                case TypeOfParameter.Type_N03:
                                                    operationDocument.Parameters.Add(parameterName, Convert.ToDateTime(value));
                                                    break;
                                                default:
                                                    operationDocument.Parameters.Add(parameterName, Convert.ToString(value));
                                                    break;
                                            }
                                            break;
                                        }
                                }
                            }
                        }
                        else
                        {
                            // Non-document values are wrapped according to the operation
                            // parameter's type by CommonExt.GetWrapperForOperation.
                            DataTypeWrapper dataWrapper = CommonExt.GetWrapperForOperation(p.Type, value);
                            // The first mapping to a name sets its value. Later mappings to the
                            // same name matter only for Column sources: the value is appended
                            // after the separator, and only when the existing value is a
                            // StringWrapper.
                            if (!paramList.Exists(v => v.Name == parameterName))
                            {
                                paramList.Add(new RNamedNullableValue(parameterName, dataWrapper));
                            }
                            else
                            {
                                //что если в один параметр нужно положить несколько значений и работает как с кнопкой "обзор".
                                if (mapping.SourceType == ReportMappingSourceType.Column)
                                {
                                    var currentParam = paramList.Find(v => v.Name == parameterName) as RNamedNullableValue;
                                    var valueInList = currentParam.Value;
                                    
                                    var stringValues = valueInList as StringWrapper;
                                    if (stringValues != null)
                                    {
                                        currentParam.Value = new StringWrapper(stringValues.Value + separator + value);
                                    }
                                    else
                                    {
                                        //две ситуации 
                                        //параметр в обычном отчете числовой, можть быть несколько значений или не быть вообще
                                        //если указывается размаппинг, то можно присвоить напрмиме GL_DCID и т.д  и тогда dataWrapper будет другой;
                                        var ex = new Exception(string.Format("Попытка установить в параметр операциии {0} параметр {1} типа {2} более одного значения!", operation.Name, parameterName, p.Type));
                                        // An existing value that is not a string cannot take a
                                        // second value, so the conflict is logged and the first
                                        // value is kept.
                                        REnvironment.Current.Protocol.PutExceptionMessage(ex);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Надо покрасивее - кастомизация через ДС.
        /// </summary>
        /// <param name="contextMenuItems"></param>
        /// <returns></returns>
        private ObservableCollection<IViewModelMenuItem> CustomizedMenuReBuilder(ObservableCollection<IViewModelMenuItem> contextMenuItems)
            {
            //Недочет платформы: команды назначаются при создании коллекции меню.
            var menuToDelete = new List<IViewModelMenuItem>();
            // Separator positions and items to delete are collected first, because an
            // ObservableCollection cannot be changed while a foreach runs over it.
            var deletedSeparatorsArray = new List<int>();
            // The finally block runs even on continue, so this counter advances for every visited
            // item and always equals the item's index in contextMenuItems.
            var separatorInd = 0;

            foreach (var item in contextMenuItems)
                {
                try
                    {
                    // A separator's position is remembered and the item is then skipped.
                    if (item.IsSeparator)
                        {
                        deletedSeparatorsArray.Add(separatorInd);
                        continue;
                        }
                    // Leaf items are rebound here; items with children are handled recursively in
                    // the else branch.
                    if ((item.ChildrenItems == null) || (item.ChildrenItems.Count == 0))
                        {
                        var actionedVmMenuItem = item as RActionedTransitionMenuItem;
                        // Leaf items of any other type are left as they are.
                        if (actionedVmMenuItem == null)
                            continue;
                        if (actionedVmMenuItem.Transition != null)
                            {

                                var reportToOperationTransition = actionedVmMenuItem.Transition as RReport2OperationTransition;
                                if (reportToOperationTransition != null)
                                    {
                                        // A missing operation keeps the item but adds an error
                                        // with the configured operation ID to its header, and it
                                        // gets no command. An operation that lacks HasRight
                                        // removes the item.
                                        if (reportToOperationTransition.Operation == null)
                                        {
                                            actionedVmMenuItem.Header = actionedVmMenuItem.Header + " ERROR (Типовая операция id=\"" + reportToOperationTransition.TargetOperationID + "\" отсутствует)";
                                        }
                                        else if (reportToOperationTransition.Operation.HasRight)
                                        {
                                            actionedVmMenuItem.ItemCommand = Report2OperationTransitionCommand;
                                        }
                                        else
                                        {
                                            menuToDelete.Add(actionedVmMenuItem);
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        var reportToReportTransition = actionedVmMenuItem.Transition as RReport2ReportTransition;

                                        // Report targets follow the same rule: a missing report
                                        // marks the header with the target name, and a report
                                        // without HasRight is removed.
                                        if (reportToReportTransition.TargetReport == null)
                                       {
                                            actionedVmMenuItem.Header = actionedVmMenuItem.Header + "  ERROR (Отчет \"" + reportToReportTransition.TargetReportName + "\" отсутствует)";
                                       }
                                       else if (reportToReportTransition.TargetReport.HasRight)
                                       {
                                            actionedVmMenuItem.ItemCommand = Report2ReportTransitionCommand;
                                       }
                                       else
                                        {
                                            menuToDelete.Add(actionedVmMenuItem);
                                            continue;
                                        }
                                    }
                                // Reached by items that were bound and by items marked with an
                                // error. The transition becomes the command parameter that
                                // CanExecuteTransition and the execute methods receive.
                                actionedVmMenuItem.ItemCommandParameter = actionedVmMenuItem.Transition;
                                actionedVmMenuItem.HideWhenDisabled = actionedVmMenuItem.Transition.HideWhenDisabled;
                            }
                        else
                            menuToDelete.Add(actionedVmMenuItem);
                        }
                    else
                        {
                        // Children are rebuilt in place. A submenu left with no children is
                        // removed too, so a branch in which every transition lacks rights
                        // disappears.
                        CustomizedMenuReBuilder(item.ChildrenItems);
                        if (item.ChildrenItems.Count == 0)
                            {
                            menuToDelete.Add(item);
                            continue;
                            }
                        }
                    }
                catch (Exception ex)
                    {
                    // A failing item is logged and kept unchanged.
                    REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Ошибка перепривязования пункта меню " + item.Header, ex));
                    }
                finally
                    {
                    separatorInd++;
                    }
                }
            // Separators are replaced with new RViewModelSeparator instances at their recorded
            // indices before any removal, while those indices still match positions in the list.
            foreach (var i in deletedSeparatorsArray)
                {
                contextMenuItems.RemoveAt(i);
                contextMenuItems.Insert(i, new RViewModelSeparator());
                }
            // Removal is by reference, so it is unaffected by the index-based separator swap
            // above.
            foreach (var i in menuToDelete)
                {
                contextMenuItems.Remove(i);
                }
            return contextMenuItems;
            }

        private RActionedObjectMenu _customizedContextMenu;
        /// <summary>
        /// Кастомизированное меню.
        /// </summary>
        private RActionedObjectMenu CustomizedContextMenu
        {
            get
            {
                if (_customizedContextMenu == null)
                {
                    // Looks up a menu definition row for this report's ID. Without one, an empty
                    // RActionedObjectMenu is cached, so the query runs once per Report assignment.
                    var res = SqlHelper.ExecuteSelectSimple("select * from p12 where  p12obtp=616 and p12Stid=:Stid", new NamedValue(Report.ID, "Stid"));
                    if (res != null)
                    {
                        // The scalar result is read as the menu definition ID and passed with the
                        // report ID and the same object type value used in the query.
                        var id = Convert.ToInt64(res);
                        var menuDef = new RObjectContextMenu((decimal)id, Report.ID, 616L);
                        _customizedContextMenu = new RActionedObjectMenu(menuDef, null, null);
                    }
                    else
                        _customizedContextMenu = new RActionedObjectMenu();
                }
                return _customizedContextMenu;
            }
        }

        private ObservableCollection<IViewModelMenuItem> m_ReportTransitionMenuItems = null;
        /// <summary>
        /// Возвращает перехода к отчетов
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<IViewModelMenuItem> GetReportTransitionsContextMenuItems()
        {

            // Returns the cached list when there is one. With no Report the result is null.
            var cmi = m_ReportTransitionMenuItems;
            if (cmi == null && Report != null)
            {
                // A customized menu with at least one item takes precedence over the transition
                // list and is rebound in place by CustomizedMenuReBuilder.
                if (CustomizedContextMenu.ObservableMenu != null && CustomizedContextMenu.ObservableMenu.Count > 0)
                {
                    cmi = CustomizedMenuReBuilder(CustomizedContextMenu.ObservableMenu);
                }
                else if (Report.Transitions.Count > 0)
                {
                    // Otherwise items are built from Report.Transitions into two groups,
                    // operations first.
                    cmi = new ObservableCollection<IViewModelMenuItem>();
                    ObservableCollection<IViewModelMenuItem> operationsMenuItems = new ObservableCollection<IViewModelMenuItem>();
                    ObservableCollection<IViewModelMenuItem> reportsMenuItems = new ObservableCollection<IViewModelMenuItem>();
                    foreach (var i in Report.Transitions)
                    {
                        var item = (RReportTransition)i;
                        RViewModelMenuItem vitem = null;
                        var reportToReportTransition = item as RReport2ReportTransition;
                        if (reportToReportTransition != null)
                        {
                            try
                            {
                                // A missing target report still yields an item, with an error
                                // header and the Failed icon but no command.
                                if (reportToReportTransition.TargetReport == null)
                                {
                                    vitem = new RViewModelMenuItem();
                                    vitem.Header = "Ошибка получения отчета \"" + reportToReportTransition.TargetReportName + "\" определенного в переходе";
                                    vitem.Icon = Images.GetImageSourceX16("Failed");
                                }
                                else if (reportToReportTransition.TargetReport.HasRight)
                                {
                                    vitem = new RViewModelMenuItem();
                                    // Underscores are doubled because a WPF menu header treats a
                                    // single underscore as an access-key marker, so "Pay_Slip"
                                    // becomes "Pay__Slip" and shows as written.
                                    vitem.Header = reportToReportTransition.Name.Replace("_", "__");
                                    vitem.HideWhenDisabled = reportToReportTransition.HideWhenDisabled;
                                    var icon = reportToReportTransition.Picture;
                                    // An empty or whitespace Picture falls back to the
                                    // ReportWizard icon.
                                    if (string.IsNullOrWhiteSpace(icon))
                                        icon = "ReportWizard";
                                    try
                                    {
                                        // Icon lookup falls back from Images to the resolved
                                        // IResourceDictionary. If both fail, the failure is logged
                                        // and the item is kept without an icon.
                                        vitem.Icon = Images.GetImageSourceX16(icon);
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            var _imgDict = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<QUARATOR.View.Core.IResourceDictionary>();
                                            vitem.Icon = _imgDict.GetImageSource(icon);
                                        }
                                        catch
                                        {
                                            REnvironment.Current.Protocol.PutExceptionMessage(new Exception(string.Format("Не найдено изображение {0} определенное в переходе отчета {1} на отчет {2}", icon, Report.ShortName, reportToReportTransition.TargetReportName)));
                                        }
                                    }
                                    vitem.ItemCommand = Report2ReportTransitionCommand;
                                    vitem.ItemCommandParameter = reportToReportTransition;
                                }
                                else
                                    continue;
                            }
                            catch (Exception ex)
                            {
                                // Any exception while reading the target becomes a logged error
                                // item instead of dropping the transition.
                                var message = "Ошибка получения отчета \"" + reportToReportTransition.TargetReportName + "\" определенного в переходе";
                                REnvironment.Current.Protocol.PutExceptionMessage(new Exception(message, ex));
                                vitem = new RViewModelMenuItem();
                                vitem.Header = message;
                                vitem.Icon = Images.GetImageSourceX16("Failed");
                            }
                        }

                        var reportToOperationTransition = item as RReport2OperationTransition;
                        if (reportToOperationTransition != null)
                        {
                            try
                            {
                                // Operation transitions mirror the report case, with Create as the
                                // default icon and no dictionary fallback.
                                if (reportToOperationTransition.Operation == null)
                                {
                                    vitem = new RViewModelMenuItem();
                                    vitem.Header = "Ошибка получения операции \"" + reportToOperationTransition.TargetOperationID + "\" определенной в переходе";
                                    vitem.Icon = Images.GetImageSourceX16("Failed");
                                }
                                else if (reportToOperationTransition.Operation.HasRight)
                                {
                                    vitem = new RViewModelMenuItem();
                                    vitem.HideWhenDisabled = item.HideWhenDisabled;
                                    vitem.Header = item.Name == null ? "" : item.Name.Replace("_", "__");
                                    var icon = item.Picture;
                                    if (string.IsNullOrEmpty(icon))
                                        icon = "Create";
                                    try
                                    {
                                        vitem.Icon = Images.GetImageSourceX16(icon);
                                    }
                                    catch
                                    { 
                                        REnvironment.Current.Protocol.PutExceptionMessage(new Exception(string.Format("Не найдено изображение {0} определенное в переходе отчета {1} на операцию {2}", icon, Report.ShortName, reportToOperationTransition.Operation.ID)), Report);
                                    }
                                    vitem.ItemCommand = Report2OperationTransitionCommand;
                                    vitem.ItemCommandParameter = reportToOperationTransition;
                                }
                                else
                                    continue;

                            }
                            catch (Exception ex)
                            {
                                // Here the exception is only logged, so the transition gets no
                                // menu item.
                                REnvironment.Current.Protocol.PutExceptionMessage(new Exception(string.Format("Ошибка получения операции \"{0}\" определенной в переходе", reportToOperationTransition.TargetOperationID), ex), Report);

                            }
                        }
                        // Items whose command parameter is an operation transition go to the
                        // operations group; every other item goes to the reports group.
                        if (vitem != null)
                        {
                            if ((vitem.ItemCommandParameter is RReport2OperationTransition))
                            {
                                operationsMenuItems.Add(vitem);
                            }
                            else
                            {
                                reportsMenuItems.Add(vitem);
                            }
                        }
                    }
                    // Each group is wrapped in a parent item only when it has entries, so the
                    // returned collection may be empty.
                    if (operationsMenuItems.Count > 0)
                    {
                        var opvitem = new RViewModelMenuItem();
                        opvitem.Icon = Images.GetImageSourceX16("Right");
                        opvitem.Header = "Переходы на операции";
                        opvitem.ChildrenItems = operationsMenuItems;
                        cmi.Add(opvitem);
                    }
                    if (reportsMenuItems.Count > 0)
                    {
                        var opvitem = new RViewModelMenuItem();
                        opvitem.Icon = Images.GetImageSourceX16("Right");
                        opvitem.Header = "Переходы на отчеты";
                        opvitem.ChildrenItems = reportsMenuItems;
                        cmi.Add(opvitem);
                    }
                }
                // A null result leaves the cache empty, so the next call evaluates again; an empty
                // collection is cached like any other.
                m_ReportTransitionMenuItems = cmi;
            }
            return cmi;
        }

        /// <summary>
        /// Приводит команды перехода к актуальному состоянию
        /// </summary>
        public void ValidateCommands()
            {
            // Only the two menu commands are refreshed; the toolbar commands are not raised here.
            if (m_Report2OperationTransitionCommand != null)
                m_Report2OperationTransitionCommand.RaiseCanExecuteChanged();
            if (m_Report2ReportTransitionCommand != null)
                m_Report2ReportTransitionCommand.RaiseCanExecuteChanged();
            }

        public void OnClose()
            {
                // Dropping the commands and the menu cache lets the next access build fresh ones.
                // Checkers, _err and the customized menu stay as they are.
                m_Report2OperationTransitionCommand = null;
                m_Report2ReportTransitionCommand = null;
                m_ReportTransitionMenuItems = null;
            }
        #endregion
        /// <summary>
        /// Запускает отчет, привязанный к переходу из другого отчета
        /// </summary>
        public static void RunReportTransition(IList selectedItems, IReportTransition reportTransition, IEnumerable<INamedValue> collectionParameters)
        {
            // Accepts only report-to-report transitions; any other kind throws
            // NullReferenceException.
            var reportToReportTransition = reportTransition as RReport2ReportTransition;
            if (reportToReportTransition == null)
                throw new NullReferenceException("IReportTransition должна быть типа RReport2ReportTransition");
            //если требуется подтверждение запуска отчета
            if (reportToReportTransition.IsConfirmStart)
            {
                // The prompt shows TargetReport.Name, and answering No returns before any report
                // starts.
                var result = REnvironment.Current.ShowMessage("Запустить переход на отчет " + reportToReportTransition.TargetReport.Name, "Требуется подтверждение", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                if (result == MessageBoxServiceResult.No)
                    return;
            }
            // StartOnEachRecord runs the target once per selected row, each time with a parameter
            // string built from that row alone. Otherwise a single run gets every selected row, so
            // their Column values are joined with commas.
            if (reportToReportTransition.StartOnEachRecord)
            {
                //если переходить нужно с каждой записи отчета
                foreach (var item in selectedItems)
                    {
                    string reportParams = MakeReportParam(reportToReportTransition.Mappings, new List<object>() { item }, collectionParameters);
                    runReport(reportToReportTransition, reportParams);
                    }
            }
            else
            {
                //если переходить нужно с отчета
                var reportParams = MakeReportParam(reportToReportTransition.Mappings, selectedItems, collectionParameters);
                runReport(reportToReportTransition, reportParams);
            }
        }
        #region вызов отчета

        /// <summary>
        /// Starts the target report. With UsingMaster it goes through operation 1271, passing the
        /// master-window settings from OperationParameters; otherwise it goes through
        /// RunReportOperation (operation 1154). CydaLixReport.GetReport is called before either
        /// branch, so a target name it cannot resolve fails here before anything starts.
        /// </summary>
        private static void runReport(RReport2ReportTransition reportToReportTransition, string reportParams)
            {
            //Обращение к ТО сопровождения отчетов для получения значений, необходимых для открытия отчета (требуется тип окна).

            var reportName = reportToReportTransition.TargetReportName;

            // The caption is used only for the window header in the RunReportOperation branch.
            var reportCaption = CydaLixReport.GetReport(reportToReportTransition.TargetReportName).Name;
            if (reportToReportTransition.UsingMaster)
                {
                // Each master-window setting from OperationParameters is copied into its own
                // wrapper before it is added to the parameter list.
                var templateFormName = new StringWrapper();
                templateFormName.Value = reportToReportTransition.OperationParameters.TemplateFormName;
                var reportDir = new StringWrapper();
                reportDir.Value = reportToReportTransition.OperationParameters.ReportDir;
                var savePath = new StringWrapper();
                savePath.Value = reportToReportTransition.OperationParameters.SavePath;
                var exportFormatString = new StringWrapper();
                exportFormatString.Value = reportToReportTransition.OperationParameters.ExportFormatString;
                var encodingString = new StringWrapper();
                encodingString.Value = reportToReportTransition.OperationParameters.EncodingString;
                var fileDivision = new BoolWrapper();
                fileDivision.Value = reportToReportTransition.OperationParameters.FileDivision;
                var closeMasterWindowIfOk = new NumberWrapper();
                closeMasterWindowIfOk.Value = reportToReportTransition.OperationParameters.CloseMasterWindowIfOk ? 1 : 0;
 
                var paramList = new RNamedNullableValueList();
                paramList.Add(new RNamedNullableValue("ReportName", new StringWrapper(reportName)));
                // ShowFilter is sent as 1 or 2 from EnterOtherParameters, while RunReportOperation
                // sends 1 or 0 for the same flag.
                paramList.Add(new RNamedNullableValue("ShowFilter", new NumberWrapper(reportToReportTransition.EnterOtherParameters ? 1 : 2)));
                paramList.Add(new RNamedNullableValue("ParametersString", new StringWrapper(reportParams)));
                paramList.Add(new RNamedNullableValue("TemplateFormName", templateFormName));
                paramList.Add(new RNamedNullableValue("ReportDir", reportDir));
                paramList.Add(new RNamedNullableValue("SavePath", savePath));
                paramList.Add(new RNamedNullableValue("ExportFormatString", exportFormatString));
                paramList.Add(new RNamedNullableValue("EncodingString", encodingString));
                paramList.Add(new RNamedNullableValue("FileDivision", fileDivision));
                paramList.Add(new RNamedNullableValue("CloseMasterWindowIfOk", closeMasterWindowIfOk));
                try
                {
                    // The debug entry is written only after StartBankOperation returns. A failure
                    // is shown to the user and not rethrown.
                    REnvironment.Current.OperationEngineHelper.StartBankOperation(1271, new List<IDraftOperationDocument>(), paramList);
                    REnvironment.Current.Protocol.PutDebugMessage("Запуск операции \"Выполнение отчета\" OPTP=\"1271\"\n Имя отчета=" + reportName + " Параметры=" + reportParams);
                }
                catch (Exception e)
                {
                    REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка запуска операции \"WPF Справка\" OPTP=\"1271\"", e));
                }
            }
            else
            {
                RunReportOperation(reportName, reportParams, reportToReportTransition.EnterOtherParameters, string.Format("Отчет {0}", reportCaption));
            }
            }

        /// <summary>
        /// Запускает отчет-операцию
        /// </summary>
        /// <param name="reportName">Имя отчета</param>
        /// <param name="param">Параметры отчета(параметр1=значение1;параметр2=значение2)</param>
        public static void RunReportOperation(string reportName,string param,bool showFilter,string header)
        {
            // The four named values carry the report name, the filter flag as 1 or 0, the
            // parameter string from MakeReportParam and the window header.
            var paramList = new RNamedNullableValueList();
            paramList.Add(new RNamedNullableValue("ИмяОтчета", new StringWrapper(reportName)));
            paramList.Add(new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(showFilter ? 1 : 0)));
            paramList.Add(new RNamedNullableValue("ПараметрыОтчета", new StringWrapper(param)));
            paramList.Add(new RNamedNullableValue("ЗаголовокОкнаЭтапа", new StringWrapper(header)));
            try
            {
                // Started with no draft documents. An exception is shown and swallowed, so callers
                // cannot tell that the start failed.
                REnvironment.Current.OperationEngineHelper.StartBankOperation(1154, new List<IDraftOperationDocument>(), paramList);
                REnvironment.Current.Protocol.PutDebugMessage("Запуск операции \"WPF Справка\" OPTP=\"1154\"\n Имя отчета=" + reportName + " Параметры=" + param);
            }
            catch (Exception e)
            {
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка запуска операции \"WPF Справка\" OPTP=\"1154\"", e));
            }
        }

        #endregion
        /// <summary>
        /// возвращает строку маппинга параметров, необходимую в дальнейшем при запуске операций , отчетов
        /// </summary>
        public static string MakeReportParam(RBaseViewObjCollection<RReportTransitionMapping> parametersMapping, System.Collections.IEnumerable selectedObjects, IEnumerable<INamedValue> coll)
        {
            // Builds "name=value;name=value" from the mappings in order, leaving out, name and
            // all, any mapping whose value text is empty. A Column mapping ACC over rows holding
            // 10 and 20 plus a Constant mapping MODE with X gives "ACC=10,20;MODE=X".
            StringBuilder param = new StringBuilder(100);
            for (int i = 0; i < parametersMapping.Count; i++)
            {
                var parameterMapping = parametersMapping[i];
                StringBuilder par = new StringBuilder(100);
                if (parameterMapping.SourceType == ReportMappingSourceType.Column)
                {
                    // Every selected object contributes its cell, comma-separated. A null cell
                    // appends nothing, so rows holding 10, null and 30 give "10,,30".
                    foreach (var selectedObject in selectedObjects)
                    {
                        var res = selectedObject.GetSubItem(parameterMapping.Source);
                        if (par.Length > 0)
                            par.Append(",");
                        par.Append(res);
                    }
                }
                else if (parameterMapping.SourceType == ReportMappingSourceType.Param)
                {
                    //если значение одного из параметров отчета
                    if (coll == null)
                    {
                        // A Param mapping with no parameter collection aborts the whole string,
                        // and the exception reaches the caller.
                        throw new Exception("Если при настройке перехода используются параметры отчета необходимо задать коллекцию параметров ");

                    }
                    if (parameterMapping.Source != null)
                    {
                        // Names are compared upper-cased and trimmed on both sides, so a source of
                        // " acc " matches a parameter named ACC.
                        var source = parameterMapping.Source.ToUpper().Trim();
                        foreach (var parameter in coll)
                        {
                            if (parameter.Name.ToUpper().Trim() == source)
                            {
                                var sqlParam = parameter as CydaLixParameter;
                                if (sqlParam != null)
                                {
                                    // Values is appended before IsEnabled is checked, so even a
                                    // disabled CydaLixParameter contributes text. The continue does
                                    // not stop the scan, so later parameters with the same name
                                    // are appended too. Only a plain INamedValue ends the search
                                    // on the first match.
                                    par.Append(sqlParam.Values);
                                    if (!sqlParam.IsEnabled)
                                        continue;
                                }
                                else
                                {
                                    par.Append(parameter.Value);
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (parameterMapping.SourceType == ReportMappingSourceType.Constant)
                {
                    // Constant mappings copy Source verbatim.
                    par.Append(parameterMapping.Source);
                }
                if (par.Length > 0)
                {
                    if (param.Length > 0)
                        param.Append(";");
                    param.Append((parameterMapping.DestinationParameterName));
                    param.Append("=");
                    param.Append(par.ToString());

                }

            }
            return param.ToString();
        }
    }
}
