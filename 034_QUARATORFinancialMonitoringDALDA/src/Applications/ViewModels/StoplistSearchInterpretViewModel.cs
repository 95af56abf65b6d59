/*
 * Backs a screen for interpreting stop-list search results. Two report resultsets are loaded once:
 * current matches and matches left from old stop lists. Their rows are grouped into client and
 * match view models that the user checks, annotates and, for old matches, re-maps to a new
 * stop-list entry picked through a typical operation. Filtering by working mode and stop list runs
 * in memory, and most list properties rebuild their collections on every read. After confirmation,
 * the OK command passes a save mode to a BackgroundWorker, whose Save runs SaveResults or
 * PurgeResults and then writes client history inside one provider transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Views;
using QUARATOR.FinancialMonitoring.Services;
using QUARATOR.Transfer;
using QUARATOR.View.Core;
using QUARATOR.Protocol.Core;
using System.ComponentModel;
using QUARATOR.Unity.Core;
using QUARATOR.Activity.OperationEngine;
using System.Globalization;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Интерпретация результатов поиска клиентов в стоп-листах
    /// </summary>
    /// 
    public class StoplistSearchInterpretViewModel : RBaseEditablePhaseViewModel
    {

        #region Fields
        /// <summary>
        /// Report definition for current matches, looked up by name in the constructor; its
        /// SqlExpression seeds m_reportResultset.
        /// </summary>
        CydaLixReport m_report;
        CydaLixReport m_reportOldStoplists;
        /// <summary>
        /// Rows of the current search results, filled once in the constructor. Nothing in this
        /// class fills it again, so every later view is an in-memory filter over these rows.
        /// </summary>
        CYDALIXCollection m_reportResultset;
        /// <summary>
        /// Rows for matches that came from old stop lists, filled together with m_reportResultset
        /// and read through OldStoplistsMatchesList.
        /// </summary>
        CYDALIXCollection m_reportOldStoplistsResultset;
        /// <summary>
        /// Set by clientList_CollectionChanged. While true, RefreshStoplistEntries copies the
        /// selected client's check state onto the already loaded matches instead of rebuilding them
        /// from rows.
        /// </summary>
        bool m_bChecksChanged;
        StoplistSearchInterpretActivity m_phaseActivity;
        /// <summary>
        /// Russian-culture date format information.
        /// </summary>
        DateTimeFormatInfo m_fmtInfo = new CultureInfo("ru-RU").DateTimeFormat;
        /// <summary>
        /// Reset to an empty set at the start of SaveResults and PurgeResults, then read by Save to
        /// add one history object per client ID.
        /// </summary>
        private HashSet<decimal> processedClientIDs; // Идентификаторы клиентов, для которых изменилась сквозная история стоп-листов
        IMessageBoxService messageBox;
        /// <summary>
        /// Holds the collection most recently built by the ClientList getter. It is replaced, with
        /// a fresh CollectionChanged subscription, on every read.
        /// </summary>
        ClientInStopListCollection m_ClientList;
        ClientInStopListViewModel m_SelectedClientViewModel;
        StopListMatchViewModel m_SelectedStoplistMatch;
        /// <summary>
        /// Matches shown for the selected client. RefreshStoplistEntries replaces it or updates its
        /// items whenever StoplistMatches is read.
        /// </summary>
        StopListMatchCollection m_StoplistMatches;
        /// <summary>
        /// Cache for the StopLists combobox source. ApplyWorkingModeCommandExecute sets it to null
        /// so the next read rebuilds it for the new mode.
        /// </summary>
        public RCollectionView m_StopLists;
        object m_SelectedStopListItem;
        bool m_bWorkingModeEnabled;
        /// <summary>
        /// Built lazily on first read of WorkingModesList and kept for the life of the view model.
        /// </summary>
        List<InterpretViewWorkingMode> m_WorkingModesList;
        InterpretViewWorkingMode m_SelectedWorkingModeItem;
        bool m_bFilterApplied;
        bool m_bSaveInProgress;
        /// <summary>
        /// Total number of progress steps for one save. _shiftProgress divides by it to get a
        /// percentage.
        /// </summary>
        decimal m_nNumberOfStopListMatchesToSave;
        decimal m_nCurrentProgress;
        ICommand m_applyFilterCommand;
        ICommand applyWorkingModeCommand;
        /// <summary>
        /// Runs Save away from the caller's thread. OnCanOkCommand and OnCanCloseCommand check
        /// IsBusy so that a second save cannot start and the window cannot close while one is
        /// running.
        /// </summary>
        BackgroundWorker m_backgroundWorker = new BackgroundWorker();

        // Старые стоп-листы
        bool m_bChecksOldStoplistsChanged;
        /// <summary>
        /// Recomputed by UpdateFlags from getOldStoplistMatchesToSaveCount. It lets the Save button
        /// be enabled even when ShowUnchangedResults is true.
        /// </summary>
        bool m_bNeedToSaveOldStoplists;
        StopListMatchCollection m_OldStopListMatches;
        bool m_bOldStoplistsFilterApplied;
        ClientInStopListCollection m_OldStoplistClientList;
        ClientInStopListViewModel m_SelectedOldStoplistClientViewModel;
        IStoplistEntry m_ChoosedNewStoplistEntry;
        public RCollectionView m_OldEntriesStopLists;
        object m_SelectedOldStopListItem;
        decimal m_nSelectedStoplistEntryID;
        /// <summary>
        /// Entries the user chose for old matches, keyed "StoplistID^MemberID^MemberStatus^Mask" as
        /// the match had them before re-mapping. The number of entries adds to the pending-save
        /// count.
        /// </summary>
        Dictionary<string, IStoplistEntry> m_OldStoplistClientNewEntries = new Dictionary<string, IStoplistEntry>();
        /// <summary>
        /// Edited match view models under the same keys as m_OldStoplistClientNewEntries.
        /// getOldStopListMatchesByClient substitutes them for the freshly built rows, and
        /// SaveOldStoplistClients saves them.
        /// </summary>
        Dictionary<string, StopListMatchViewModel> m_OldStoplistClientRedefinedMatches = new Dictionary<string, StopListMatchViewModel>();
        public ITypicalOperation m_ChooseStoplistEntryTypicalOperation;
        /// <summary>
        /// A single list instance reused for every typical-operation run. Its property getter
        /// clears it first.
        /// </summary>
        RNamedNullableValueListBase m_ChooseStoplistEntryTypicalOperationParameterList = new RNamedNullableValueList();
        StopListMatchViewModel m_SelectedOldStoplistMatch;
        ICommand m_ChooseNewStoplistEntryCommand;
        ICommand m_ClearNewStoplistEntryCommand;
        ICommand m_applyOldStoplistsFilterCommand;
        #endregion



        /// <summary>
        /// Reads the phase activity's settings, builds the parameter lists for both reports, fills
        /// them and chooses the initial working mode. Any exception in this body is caught, stored
        /// as the only error in ScriptState and ends the activity.
        /// </summary>
        public StoplistSearchInterpretViewModel(IActivity activity)
            : base(activity)
        {
            try
            {
                // The two lists receive the same parameters, in the same order, so both reports
                // are filtered the same way.
                List<INamedValue> mainParameters = new List<INamedValue>();
                List<INamedValue> oldStoplistsParameters = new List<INamedValue>();

                // The cast requires the activity to be a StoplistSearchInterpretActivity. Any
                // other type throws here and is handled by the catch below.
                m_phaseActivity = (StoplistSearchInterpretActivity)base.Activity;

                ProtocolService = ServiceLocator.Instance.Resolve<IProtocol>();

                ClientType = m_phaseActivity.ClientType;
                PhaseStopListId = m_phaseActivity.StopListId;

                m_report = CydaLixReport.GetReport("tblStoplistSearchResults");

                m_reportResultset = new CYDALIXCollection(m_report.SqlExpression);

                m_reportOldStoplists = CydaLixReport.GetReport("tblOldStoplistSearchResults");
                m_reportOldStoplistsResultset = new CYDALIXCollection(m_reportOldStoplists.SqlExpression);


                // The client is defined in one of two ways. In operational-document mode the
                // operation ID goes to the reports and the client comes from the single document.
                // In phase-parameter mode the client ID itself goes to the reports.
                if (m_phaseActivity.ClientDefinitionMode == ClientDefinitionModes.ClientIdOperationalDocument)
                {
                    //Если этап запущен с указанием операции - проверяем, что в ней только один документ
                    mainParameters.Add(new NamedValue(ScriptState.OPID, "Операция"));
                    oldStoplistsParameters.Add(new NamedValue(ScriptState.OPID, "Операция"));

                    // Two or more documents, or none, raise an error, because only one primary
                    // object can be taken as the phase client.
                    if (ScriptState.OperationDocuments.Count == 1)
                    {
                        decimal clientID = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                        decimal clientType = (decimal)ScriptState.OperationDocuments[0].PrimaryObjectTypeID;

                        // The document's primary object type must equal the phase ClientType. For
                        // example, a natural-client phase opened on a document for another client
                        // type stops here.
                        if ((decimal)ClientType != clientType)
                        {
                            throw new RGeneralException("Тип клиента, указанный в операционном документе и параметр ТипКлиента не совпадают ");
                        }

                        PhaseClientId = clientID;

                    }
                    else
                    {
                        throw new RGeneralException("В операции должен присутствовать один операционный документ");
                    }
                } // if (m_phaseActivity.ClientDefinitionMode ==...
                else if (m_phaseActivity.ClientDefinitionMode == ClientDefinitionModes.ClientInPhaseParameter)
                {
                    // In this mode a missing ClientId stops the phase, because PhaseClientId and
                    // the report filter both need it.
                    if (!m_phaseActivity.ClientId.HasValue)
                    {
                        throw new RGeneralException("Параметр этапа ИдКлиента не задан");
                    }

                    PhaseClientId = (decimal)m_phaseActivity.ClientId;
                    mainParameters.Add(new NamedValue(m_phaseActivity.ClientId, "ИдКлиента"));
                    oldStoplistsParameters.Add(new NamedValue(m_phaseActivity.ClientId, "ИдКлиента"));
                }


                // A null or zero StopListId adds no stop-list filter, so results for all stop
                // lists are loaded. A value such as 12 limits both reports to stop list 12.
                if (PhaseStopListId.GetValueOrDefault() != 0)
                {
                    mainParameters.Add(new NamedValue(PhaseStopListId.Value, "ИДСтопЛиста"));
                    oldStoplistsParameters.Add(new NamedValue(PhaseStopListId.Value, "ИДСтопЛиста"));
                }

                // The client type parameter is added in every mode. It also drives the
                // legal-versus-natural grouping in ClientList.
                mainParameters.Add(new NamedValue((decimal)ClientType, "ИдТипаКлиента"));
                oldStoplistsParameters.Add(new NamedValue((decimal)ClientType, "ИдТипаКлиента"));


                // Parameters must be attached before Fill, since Fill runs the report SQL with the
                // values present at that moment.
                m_reportResultset.AddParamValues(mainParameters);
                m_reportOldStoplistsResultset.AddParamValues(oldStoplistsParameters);
                m_reportResultset.Fill();
                m_reportOldStoplistsResultset.Fill();

                // A read-only phase switches the base view model to view mode, and OnCanOkCommand
                // then sees IsCanEditObject.
                if (m_phaseActivity.ReadOnly)
                    EditMode = ViewModelEditMode.View;

                // With no mode fixed by the phase, the user may switch modes and starts on
                // previously found clients. Otherwise the combobox is locked to the phase's mode.
                // SingleOrDefault yields null for an ID not in WorkingModesList.
                if (m_phaseActivity.WorkingMode == WorkingModes.Undefined)
                {
                    WorkingModeEnabled = true;

                    // --- Устанавливаем режим просмотра по умолчанию
                    SelectedWorkingModeItem = WorkingModesList
                        .Where(m => m.WorkingModeID == (int)WorkingModes.PostponedClients)
                        .SingleOrDefault();
                }
                else
                {
                    WorkingModeEnabled = false;

                    SelectedWorkingModeItem = WorkingModesList
                        .Where(m => m.WorkingModeID == (int)m_phaseActivity.WorkingMode)
                        .SingleOrDefault();
                }

                // Called after SelectedWorkingModeItem because its setter fills WorkingMode, on
                // which UpdateFlags branches.
                UpdateFlags();

                // In the exclusions mode new matches start checked. Otherwise the phase decides
                // whether matches start as approved.
                if (m_phaseActivity.WorkingMode == WorkingModes.ShowActualized)
                {
                    StoplistMatchParametersCache.DefaultMatchCheckState = true;
                }
                else
                {
                    StoplistMatchParametersCache.DefaultMatchCheckState = m_phaseActivity.PresetMatchesAsApproved;
                }

                // The handlers are wired once here. OnOkCommand starts the worker only when it is
                // not busy.
                m_backgroundWorker.DoWork += backgroundWorker_DoWork;
                m_backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
                m_backgroundWorker.ProgressChanged += backgroundWorker_ProgressChanged;
                m_backgroundWorker.WorkerSupportsCancellation = false;
                m_backgroundWorker.WorkerReportsProgress = true;

                StoplistMatchParametersCache.Init();
            }
            catch (Exception ex)
            {
                // Clearing first leaves the setup exception as the only error reported for the
                // terminated activity.
                ScriptState.ErrorCollection.Clear();
                ScriptState.ErrorCollection.Add(ex);
                base.Activity.Terminate();
            }
        }

        #region Private Properties
        IProtocol ProtocolService { get; set; }
        /// <summary>
        /// The message box service is resolved on first use and kept.
        /// </summary>
        IMessageBoxService MessageBox
        {
            get
            {
                if (messageBox == null)
                {
                    messageBox = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                }
                return messageBox;
            }
        }
        #endregion


        #region Public Properties
        public bool ShowPositiveResults { get; set; }

        public bool ShowUnchangedResults { get; set; }

        public string ResultMessage { get; set; }

        public WorkingModes WorkingMode { get; set; }

        /// <summary>
        /// Remarks are editable only while results of the last search are shown. Every other mode
        /// marks them read-only.
        /// </summary>
        public bool IsRemarkReadOnly
        {
            get
            {
                return (SelectedWorkingModeItem.WorkingModeID != (int)WorkingModes.ShowUnActualized);
            }
        }

        private RObjectStandardTypes ClientType { get; set; }

        /// <summary>
        /// The working-mode ID doubles as a match status. A row is kept only when its MatchStatus
        /// text parses to the selected mode's ID. When the stop-list filter is on, its StopListID
        /// must also equal the selected stop list. A non-numeric MatchStatus makes decimal.Parse
        /// throw when the sequence is enumerated.
        /// </summary>
        private IEnumerable<CYDALIXDataRowWrapper> MatchesList
        {
            get
            {
                IEnumerable<CYDALIXDataRowWrapper> result;
                result = m_reportResultset.AsEnumerable();

                if (SelectedWorkingModeItem != null)
                {
                    result = result
                        .Where(r =>
                            decimal.Parse(r["MatchStatus"].ToString()) ==
                            (decimal)SelectedWorkingModeItem.WorkingModeID);
                }

                // The stop-list filter applies only while the "Apply" flag is set and an item is
                // selected. Unchecking the flag shows all stop lists of the current mode again.
                if (FilterApplied && SelectedStopListItem != null)
                {
                    result = result
                        .Where(r => decimal.Parse(r["StopListID"].ToString()) ==
                                ((StoplistViewModel)SelectedStopListItem).StoplistID);
                }
                return result;
            }
        }

        private decimal? PhaseStopListId { get; set; }
        private decimal? PhaseClientId { get; set; }
        #endregion


        #region New Stoplists

        /// <summary>
        /// Данные, фильтрованные по стоп-листам
        /// </summary>
        public ClientInStopListCollection ClientList
        {
            get
            {
                IEnumerable<ClientInStopListViewModel> datasource;

                // Rows are ordered by client name and grouped by member ID, so clients appear in
                // name order, each built from its first row. A client is checked if any of its
                // rows has a RowChecked value above zero. For example, rows with 0, 1 and 0 give a
                // checked client, and rows with only 0 give an unchecked one.
                if (ClientType != RObjectStandardTypes.NaturalClient)
                {
                    // Юридические лица группировка по ИД клиента
                    datasource = MatchesList
                        .OrderBy(rqResult => rqResult.Row["ClientName"])
                        .GroupBy(rqResult => rqResult.Row["MemberID"])
                        .Select(result => new JurClientInStopListViewModel(ScriptState, result.FirstOrDefault().Row, result.Max(dr => decimal.Parse(dr.Row["RowChecked"].ToString())) == 0 ? false : true));
                }
                else
                {
                    // Физические лица группировка по ИД клиента
                    datasource = MatchesList
                        .OrderBy(rqResult => rqResult.Row["ClientName"])
                        .GroupBy(rqResult => rqResult.Row["MemberID"])
                        .Select(result => new FisClientInStopListViewModel(ScriptState, result.FirstOrDefault().Row, result.Max(dr => decimal.Parse(dr.Row["RowChecked"].ToString())) == 0 ? false : true));
                }

                // The LINQ query is deferred, so bad row data such as an unparsable RowChecked
                // surfaces in ToList. It is logged and rethrown as a general error.
                try
                {
                    m_ClientList = new ClientInStopListCollection(datasource.ToList<ClientInStopListViewModel>());
                    m_ClientList.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(clientList_CollectionChanged);
                }
                catch (Exception ex)
                {
                    ProtocolService.PutMessage(RProtocolMessageTypes.Error, "Ошибка интерпретации результатов поиска, некорректные данные в базе");
                    ProtocolService.PutExceptionMessage(ex);
                    throw new RGeneralException("Ошибка интерпретации результатов поиска, некорректные данные в базе, подробности в протоколе", ex);
                }

                return m_ClientList;
            }
        }

        /// <summary>
        /// Клиент, в котором наступил matching со стоп-листами
        /// </summary>
        public ClientInStopListViewModel SelectedClientViewModel
        {
            get { return m_SelectedClientViewModel; }
            // Changing the client drops the selected match, and StoplistMatches is raised so the
            // view reloads that client's matches.
            set
            {
                m_SelectedClientViewModel = value;
                SelectedStoplistMatch = null;

                RaisePropertyChanged(() => SelectedClientViewModel);
                RaisePropertyChanged(() => StoplistMatches);
            }
        }

        /// <summary>
        /// Обнаруженный matching со стоп-листом
        /// </summary>
        public StopListMatchViewModel SelectedStoplistMatch
        {
            get { return m_SelectedStoplistMatch; }
            set
            {
                m_SelectedStoplistMatch = value;
                RaisePropertyChanged(() => SelectedStoplistMatch);
            }
        }

        /// <summary>
        /// Флаги совпадания клиентов со стоп-листами
        /// </summary>
        public StopListMatchCollection StoplistMatches
        {
            // Every read refreshes m_StoplistMatches, so the match grid reflects the current
            // filter and the selected client at the moment it is bound or raised.
            get
            {
                RefreshStoplistEntries();
                return m_StoplistMatches;
            }
        }

        /// <summary>
        /// Все стоп-листы
        /// </summary>
        public RCollectionView StopLists
        {
            // Built from the rows of the current working mode on first read.
            // ApplyWorkingModeCommandExecute clears the cache to rebuild it.
            get
            {
                if (m_StopLists == null)
                {
                    m_StopLists = StopListsQuery(MatchesList);
                }

                return m_StopLists;
            }
        }

        /// <summary>
        /// выбранный стоп-лист из комбобокса
        /// </summary>
        public object SelectedStopListItem
        {
            get { return m_SelectedStopListItem; }
            set { m_SelectedStopListItem = value; }
        }

        public bool WorkingModeEnabled
        {
            get { return m_bWorkingModeEnabled; }
            set { m_bWorkingModeEnabled = value; }
        }

        /// <summary>
        /// Список режимов работы колбокса
        /// </summary>
        public List<InterpretViewWorkingMode> WorkingModesList
        {
            // Items are added in this order: previously found clients, last search results,
            // excluded matches. The combobox shows them in that order.
            get
            {
                if (m_WorkingModesList == null)
                {
                    var modeNotActualized = new InterpretViewWorkingMode()
                    {
                        WorkingModeName = "ранее найденных клиентов",
                        WorkingModeID = (int)WorkingModes.PostponedClients
                    };

                    var searchResults = new InterpretViewWorkingMode()
                    {
                        WorkingModeName = "результаты последнего поиска",
                        WorkingModeID = (int)WorkingModes.ShowUnActualized
                    };

                    var exclusions = new InterpretViewWorkingMode()
                    {
                        WorkingModeName = "список исключенных совпадений",
                        WorkingModeID = (int)WorkingModes.ShowActualized
                    };

                    m_WorkingModesList = new List<InterpretViewWorkingMode>();
                    m_WorkingModesList.Add(modeNotActualized);
                    m_WorkingModesList.Add(searchResults);
                    m_WorkingModesList.Add(exclusions);                    
                }
                return m_WorkingModesList;
            }
        }

        /// <summary>
        /// Выбранный режим работы Combobox
        /// </summary>
        public InterpretViewWorkingMode SelectedWorkingModeItem
        {
            get { return m_SelectedWorkingModeItem; }
            // The selected item's ID is cast to WorkingModes, keeping WorkingMode in step with the
            // combobox. IsRemarkReadOnly is raised because it depends on the mode.
            set
            {
                m_SelectedWorkingModeItem = value;
                WorkingMode = (WorkingModes)((InterpretViewWorkingMode)SelectedWorkingModeItem).WorkingModeID;

                RaisePropertyChanged(() => IsRemarkReadOnly);
            }
        }

        /// <summary>
        /// Кнопка "Применить"
        /// </summary>
        public bool FilterApplied
        {
            get { return m_bFilterApplied; }
            // Toggling the filter re-raises ClientList and StoplistMatches so both grids re-query
            // MatchesList with or without the stop-list condition.
            set
            {
                m_bFilterApplied = value;
                RaisePropertyChanged(() => FilterApplied);

                RaisePropertyChanged(() => ClientList);
                RaisePropertyChanged(() => StoplistMatches);
            }
        }

        /// <summary>
        /// Признак выполнения сохранения
        /// </summary>
        public bool SaveInProgress
        {
            get { return m_bSaveInProgress; }
            set
            {
                m_bSaveInProgress = value;
                RaisePropertyChanged(() => SaveInProgress);
            }
        }

        public decimal NumberOfStopListMatchesToSave
        {
            get { return m_nNumberOfStopListMatchesToSave; }
            set
            {
                m_nNumberOfStopListMatchesToSave = value;
                RaisePropertyChanged(() => NumberOfStopListMatchesToSave);
            }
        }

        public decimal CurrentProgress
        {
            get { return m_nCurrentProgress; }
            set
            {
                m_nCurrentProgress = value;
                RaisePropertyChanged(() => CurrentProgress);
            }
        }

        /// <summary>
        /// The purge button is offered only for the last-search mode.
        /// </summary>
        public bool IsPurgeButtonVisible
        {
            get
            {
                return WorkingMode == WorkingModes.ShowUnActualized;
            }
        }

        #endregion

        #region Commands

        public ICommand ApplyFilterCommand
        {
            get
            {
                if (m_applyFilterCommand == null)
                    m_applyFilterCommand = new RDelegateCommand(new Action(ApplyFilterCommandExecute), new Func<bool>(ApplyFilterCommandCanExecute));
                return m_applyFilterCommand;
            }
        }

        public ICommand ApplyWorkingModeCommand
        {
            get
            {
                if (applyWorkingModeCommand == null)
                    applyWorkingModeCommand = new RDelegateCommand(new Action(ApplyWorkingModeCommandExecute), new Func<bool>(ApplyWorkingModeCommandCanExecute));
                return applyWorkingModeCommand;
            }
        }

        /// <summary>
        /// Re-raises the grids so their getters re-run MatchesList with the current stop-list
        /// selection.
        /// </summary>
        void ApplyFilterCommandExecute()
        {
            RaisePropertyChanged(() => ClientList);
            RaisePropertyChanged(() => StoplistMatches);
        }

        /// <summary>
        /// The "Apply" command stays disabled until the filter flag is turned on.
        /// </summary>
        bool ApplyFilterCommandCanExecute()
        {
            return FilterApplied;
        }

        /// <summary>
        /// A new mode needs a new stop-list list and clears the filter, which refreshes the client
        /// list through the FilterApplied setter. UpdateFlags then recomputes the result flags for
        /// the new mode.
        /// </summary>
        void ApplyWorkingModeCommandExecute()
        {
            m_StopLists = null;
            FilterApplied = false;
            RaisePropertyChanged(() => StopLists);
            UpdateFlags();
        }

        bool ApplyWorkingModeCommandCanExecute()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Attached to both the current and the old match collections. The first new item is taken
        /// as the changed match, and its check and remark are stored in the cache under stoplist,
        /// member, subject number and bit mask.
        /// </summary>
        void stopListEntries_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            StopListMatchViewModel match = (StopListMatchViewModel)e.NewItems[0];

            // Сохраняем состояния отметки/примечания в кэше
            StoplistMatchParametersCache.setMatchCheck(match.StoplistID, match.MemberID, match.StoplistSubjectNumber, match.Mask.BitMask,
                match.Checked);
            StoplistMatchParametersCache.setMatchRemark(match.StoplistID, match.MemberID, match.StoplistSubjectNumber, match.Mask.BitMask,
                match.Remark);

            // Флаги новоых исключений
            UpdateFlags();
        }

        /// <summary>
        /// Обработка события изменения значения чекбокса в клиенте.
        /// В этом случае все найденные записи для клиента меняют свое состояние своего чекбокса
        /// на состояние чекбокса клиента.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void clientList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // After the first client check change, later reads of StoplistMatches copy the
            // client's check onto its matches rather than reloading them.
            m_bChecksChanged = true;
            RaisePropertyChanged(() => StoplistMatches);
        }

        /// <summary>
        /// One StoplistViewModel per distinct StopListID in the given rows, matched by ID against
        /// the stop-list collection. An ID with no match there passes null to the view model.
        /// </summary>
        RCollectionView StopListsQuery(IEnumerable<CYDALIXDataRowWrapper> dataset)
        {
            IEnumerable<StoplistViewModel> stoplists =
                dataset.GroupBy(rqResult => rqResult.Row["StopListID"])
                .Select(result =>
                        new StoplistViewModel(RStoplistCollection.StoplistCollection.Where(stoplist =>
                                                ((IBDObjectReference)stoplist).ID ==
                                                decimal.Parse(result.FirstOrDefault().Row["StopListID"].ToString())
                            ).FirstOrDefault()
                        )

                        );

            return new RCollectionView(stoplists.ToList<StoplistViewModel>());
        }

        /// <summary>
        /// With a null clientID the condition compares MemberID with itself, so every row is kept.
        /// This is how the save code gets all matches at once. Results are ordered by stop list and
        /// then by name, and materialised into a list so later edits stick to the same instances.
        /// </summary>
        private IEnumerable<StopListMatchViewModel> getStopListMatchesByClient(decimal? clientID, IEnumerable<CYDALIXDataRowWrapper> rowDataset)
        {
            IEnumerable<StopListMatchViewModel> matches = rowDataset
                                .OrderBy(rqResult => rqResult.Row["StopListID"])
                                .ThenBy(rqResult => rqResult.Row["TerroristName"])
                                .Where(rqResult => decimal.Parse(rqResult.Row["MemberID"].ToString()) == (clientID == null ? decimal.Parse(rqResult.Row["MemberID"].ToString()) : clientID.Value))
                                .Select(rqResult => new StopListMatchViewModel(rqResult.Row));

            return matches.ToList<StopListMatchViewModel>();
        }


        private IEnumerable<StopListMatchViewModel> getCurrentStopListMatchesByClient(decimal? clientID)
        {
            return getStopListMatchesByClient(clientID, MatchesList);
        }

        /// <summary>
        /// Builds the old matches from rows, then swaps in the user-edited instance wherever one is
        /// stored under the same key. Edits made through re-mapping thus survive a rebuild.
        /// </summary>
        private IEnumerable<StopListMatchViewModel> getOldStopListMatchesByClient(decimal? clientID)
        {
            IEnumerable<StopListMatchViewModel> matchesFromDB = getStopListMatchesByClient(clientID, OldStoplistsMatchesList);

            IList<StopListMatchViewModel> matches = new List<StopListMatchViewModel>();
            string matchRedefKey;

            // В случае если для одного стоплиста по идинтификаторам:
            // клиента, типа клиента, стоплиста, маски записи
            // Записи, которые присуствуют в m_OldStoplistClientRedefinedMatches заменяем на такие, которые выбрал интерпретатор
            foreach (var match in matchesFromDB)
            {
                // The key uses the row's original values. _chooseStoplistEntryHandler stores its
                // key before changing StoplistID, so for example a match of stop list 3, member
                // 1001 and status 2 is found under a key starting "3^1001^2^" even after being
                // moved to another stop list.
                matchRedefKey = string.Format("{0}^{1}^{2}^{3}", match.StoplistID.ToString(), match.MemberID.ToString(), ((decimal)match.MemberStatus).ToString(), match.Mask.ToString());
                if (m_OldStoplistClientRedefinedMatches.ContainsKey(matchRedefKey))
                {
                    matches.Add(m_OldStoplistClientRedefinedMatches[matchRedefKey]);
                }
                else
                {
                    matches.Add(match);
                }
            }

            return matches.AsEnumerable();
        }

        protected override void OnValidate(object param)
        {
            base.OnValidate(param);
            StopListResultsSaveModes saveMode = (param == null ? StopListResultsSaveModes.Save : (StopListResultsSaveModes)param);
        }

        protected override void OnCloseCommand()
        {
            // При закрытии нужно очистить ошибки, чтобы не было мигания значка ошибки
            if (ShowUnchangedResults) ErrorCollection.Clear();
            base.OnCloseCommand();
        }

        /// <summary>
        /// A null parameter means an ordinary save. The confirmation text depends on the mode and
        /// warns when unmapped old matches are about to be deleted.
        /// </summary>
        protected override void OnOkCommand(object param)
        {
            StopListResultsSaveModes saveMode = (param == null ? StopListResultsSaveModes.Save : (StopListResultsSaveModes)param);

            string message = "";
            switch (saveMode)
            {
                case StopListResultsSaveModes.Save:
                    // Unchecked old matches are deleted by SaveOldStoplistClients, hence the
                    // stronger warning when there are any.
                    if (getOldStoplistMatchesToSaveCount() > 0)
                    {
                        message = "Несопоставленные записи, оставшиеся от старого стоп-листа, будут удалены! Сохранить?";
                    }
                    else
                    {
                        message = "Сохранить?";
                    }
                    break;
                case StopListResultsSaveModes.SavePurge:
                    message = "Очистить результаты поиска?";
                    break;
                default:
                    break;
            }

            MessageBoxServiceResult dr = ShowMessageWindow(message, "Подтверждение операции", MessageBoxServiceButton.OKCancel, MessageBoxServiceImage.Question);

            // The mode is boxed into the worker argument and unboxed in backgroundWorker_DoWork.
            // Cancel, or a running save, starts nothing.
            if (dr == MessageBoxServiceResult.OK && !m_backgroundWorker.IsBusy)
                m_backgroundWorker.RunWorkerAsync(saveMode);
        }

        /// <summary>
        /// Save is enabled when the last search changed something or old matches await saving.
        /// Purge is enabled when the client list is not empty. Both also need an idle worker and
        /// edit rights.
        /// </summary>
        protected override bool OnCanOkCommand(object param)
        {
            StopListResultsSaveModes saveMode = (param == null ? StopListResultsSaveModes.Save : (StopListResultsSaveModes)param);

            bool isSaveOrPurgeEnabled;

            if (saveMode == StopListResultsSaveModes.Save)
            {
                // Кнопка доступна, если есть данные для проверки, производим сохранения
                isSaveOrPurgeEnabled = ShowUnchangedResults ? false : true;
                isSaveOrPurgeEnabled = isSaveOrPurgeEnabled || m_bNeedToSaveOldStoplists;
            }
            else
            {
                // Кнопка доступна, если есть данные, которые можно удалить
                isSaveOrPurgeEnabled = ClientList.Count > 0 ? true : false;
            }

            // Reading ClientList here rebuilds the client collection each time the command state
            // is queried.
            return base.OnCanOkCommand(param) && !m_backgroundWorker.IsBusy && isSaveOrPurgeEnabled && IsCanEditObject;
        }

        /// <summary>
        /// Closing is blocked while a save or purge is running.
        /// </summary>
        protected override bool OnCanCloseCommand()
        {
            return base.OnCanCloseCommand() && !m_backgroundWorker.IsBusy;
        }

        /// <summary>
        /// Runs on the worker thread. It takes a save provider, starts a transaction, runs the save
        /// or purge, adds a history object for each processed client and commits. Any failure rolls
        /// back and reports the errors.
        /// </summary>
        private void Save(StopListResultsSaveModes mode)
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // The lock on the provider keeps other code that locks the same provider instance
                // out while this transaction is open.
                lock (provider)
                {
                    try
                    {

                        provider.BeginTransaction(this.ScriptState);

                        if (mode == StopListResultsSaveModes.Save)
                        {
                            SaveResults(provider);
                        }
                        else
                        {
                            PurgeResults();
                        }

                        // processedClientIDs was reset by SaveResults or PurgeResults above.
                        // PurgeResults leaves it empty, so a purge writes no history objects.
                        foreach (decimal clientID in processedClientIDs)
                        {
                            RClientStoplistHistoryInfo clientSqHistory = new RClientStoplistHistoryInfo(clientID, ClientType);
                            provider.HistoryObjects.Add(clientSqHistory);
                        }

                        provider.Commit();
                        ShowMessageWindow("Сохранение завершено успешно", "Сообщение", MessageBoxServiceButton.OK, MessageBoxServiceImage.Warning);

                        // Runs the base OK handling only after a successful commit. On failure the
                        // screen stays open with the errors.
                        base.OnOkCommand();

                    }
                    catch (Exception ex)
                    {
                        // Rolls back only if the transaction is still active, for example when
                        // BeginTransaction itself failed and no transaction exists.
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }

                        // A general exception carries its own error collection, which is copied.
                        // Any other exception is recorded as itself.
                        if (ex is RGeneralException)
                        {
                            ScriptState.ErrorCollection.AddRange(((RGeneralException)ex).ErrorCollection);
                            ShowErrors(((RGeneralException)ex).ErrorCollection);
                        }
                        else
                        {
                            ScriptState.ErrorCollection.Add(ex);
                            ShowErrors(ex);
                        }

                        IsLongAction = false;
                    }
                }
            }
        }

        /// <summary>
        /// Advances the step counter and reports it as a percentage of
        /// m_nNumberOfStopListMatchesToSave. For example, with 8 steps the third call reports 300 /
        /// 8 = 37.5, cast to 37.
        /// </summary>
        private decimal _shiftProgress(decimal saveProgress)
        {
            saveProgress++;
            m_backgroundWorker.ReportProgress((int)((saveProgress * 100) / m_nNumberOfStopListMatchesToSave));
            CurrentProgress = saveProgress;

            return saveProgress;
        }

        /// <summary>
        /// Deletes search results through StoplistSearchResultsCleaner, scoped by the phase client
        /// and stop list when they are set and by the status that matches the current mode. It does
        /// not use the save provider passed to Save.
        /// </summary>
        void PurgeResults()
        {
            processedClientIDs = new HashSet<decimal>();

            IsLongAction = true;
            StoplistSearchResultsCleaner resultsCleaner = new StoplistSearchResultsCleaner();

            if (PhaseClientId != null)
            {
                resultsCleaner.MemberID = PhaseClientId;
            }

            if (PhaseStopListId.GetValueOrDefault() != 0)
            {
                resultsCleaner.StoplistID = PhaseStopListId;
            }

            // Last-search mode clears unapproved matches and exclusions mode clears approved ones.
            // Every other mode, including previously found clients, clears excluded matches.
            if (WorkingMode == WorkingModes.ShowUnActualized)
            {
                resultsCleaner.MatchStatus = StoplistMatchStatus.UnApproved;
            }
            else if (WorkingMode == WorkingModes.ShowActualized)
            {
                resultsCleaner.MatchStatus = StoplistMatchStatus.Approved;
            }
            else
            {
                resultsCleaner.MatchStatus = StoplistMatchStatus.Excluded;
            }

            resultsCleaner.MemberTypeID = (decimal)ClientType;
            resultsCleaner.Execute();
            IsLongAction = false;
        }

        /// <summary>
        /// Saves current matches according to the working mode, counting progress steps, and ends
        /// with SaveOldStoplistClients. Each branch first sets the total step count so that
        /// _shiftProgress can compute percentages.
        /// </summary>
        void SaveResults(IRSaveProvider provider)
        {
            processedClientIDs = new HashSet<decimal>();
            SaveInProgress = true;

            decimal saveProgress = 0;
            IEnumerable<StopListMatchViewModel> matchesModifiable = getCurrentStopListMatchesByClient(null);

            // Last-search mode: the step total covers every current match plus every pending
            // old-stop-list change.
            if (WorkingMode == WorkingModes.ShowUnActualized)
            {
                // --- Если неактуализированный режим работы, удаляем события с незначимыми масками
                m_nNumberOfStopListMatchesToSave = matchesModifiable.Count() + getOldStoplistMatchesToSaveCount();

                // When the last search found no changes, only the old-stop-list part below is
                // saved.
                if (!ShowUnchangedResults)
                {
                    // Unchecked matches that share stop list, member and mask form a group. Only
                    // groups with two or more members are handled in the loop below.
                    var overlappingMatchesGroups =
                        matchesModifiable
                        .Where(slm => !slm.Checked)
                        .GroupBy(slm => new { slm.StoplistID, slm.MemberID, slm.Mask })
                        .Where(group => group.Count() > 1)
                        ;

                    IList<StopListMatchViewModel> matchesToRetain = new List<StopListMatchViewModel>();

                    foreach (var matchesGroup in overlappingMatchesGroups)
                    {
                        // Оставляем одну запись
                        StopListMatchViewModel matchToRetain = matchesGroup.FirstOrDefault();
                        // The first match of each such group is deleted and recorded, so the loop
                        // that follows skips it.
                        matchToRetain.Delete(provider);
                        matchesToRetain.Add(matchToRetain);

                        // Обновляем прогрессор
                        saveProgress = _shiftProgress(saveProgress);
                    }

                    IsLongAction = true;
                    // Every other current match, checked or not, is saved here, and its client is
                    // recorded for history.
                    foreach (var match in matchesModifiable.Except(matchesToRetain))
                    {
                        // Удаление существующего факта работы с клиентом (помечанием как постоянно рассматриваемый)
                        if (match.MatchStatus == StoplistMatchStatus.UnApproved)
                        {
                            // For an unapproved match, approved records are removed twice: once
                            // for its subject number and once for subject number 0. Only then is
                            // the match saved.
                            StoplistMatchDeleter deleter = new StoplistMatchDeleter();
                            deleter.StoplistID = match.StoplistID;
                            deleter.StoplistSubjectNumber = match.StoplistSubjectNumber;
                            deleter.MemberID = match.MemberID;
                            deleter.MemberTypeID = (decimal)match.MemberStatus;
                            deleter.MatchStatus = StoplistMatchStatus.Approved;
                            deleter.Mask = match.Mask.BitMask;
                            deleter.Execute(provider);

                            // Последовательно выполняем два вызова FM_DeleteStopListMatch
                            deleter.StoplistID = match.StoplistID;
                            deleter.StoplistSubjectNumber = 0;
                            deleter.MemberID = match.MemberID;
                            deleter.MemberTypeID = (decimal)match.MemberStatus;
                            deleter.MatchStatus = StoplistMatchStatus.Approved;
                            deleter.Mask = match.Mask.BitMask;
                            deleter.Execute(provider);
                        }

                        // The match's current check state and remark are written through the
                        // shared provider, so they commit or roll back with the rest.
                        match.Save(false, provider);
                        processedClientIDs.Add(match.MemberID);

                        // Обновляем прогрессор
                        saveProgress = _shiftProgress(saveProgress);
                    }

                    //проверяем, если ли сквозные, но теперь недействующие исключения 
                    NegativeStoplistMacthActualizer actualizer = new NegativeStoplistMacthActualizer();
                    // After saving, the actualizer runs for this operation, client type, client
                    // and stop list. It handles exclusions that no longer apply.
                    actualizer.OperationID = (decimal)ScriptState.OperationID;
                    actualizer.MemberTypeID = (decimal)ClientType;
                    actualizer.MemberID = PhaseClientId;
                    actualizer.StoplistID = PhaseStopListId;
                    actualizer.Execute(provider);


                    IsLongAction = false;
                }

                // Старые стоп-листы
                SaveOldStoplistClients(saveProgress, provider);
            }
            else
            {
                // --- Если актуализированный/все события, удаляем события с наименьшей маской и обновляем коэффициенты
                // --- Производим сварку стоплистов. Пересобираем коэффициент - свариваем все события по паре "клиент-стоплист"  
                // --- и записи, которые имеют статус "актуализировано/неактуализировано"
                IEnumerable<StopListMatchViewModel> matches = matchesModifiable.Where(slm => !slm.Checked);
                // Other modes work only on unchecked matches. The step total is one per unchecked
                // match plus the pending old changes.
                m_nNumberOfStopListMatchesToSave = matches.Count() + getOldStoplistMatchesToSaveCount();

                var matchGroups =
                    matches.GroupBy(slm => new { slm.StoplistID, slm.MemberID, slm.Mask });

                IList<StopListMatchViewModel> matchesToRetain = new List<StopListMatchViewModel>();

                // The first match of each stop list, member and mask group is retained. For
                // example, unchecked matches A, B and C of stop list 7, member 42 and one mask
                // keep A and delete B and C.
                foreach (var matchGroup in matchGroups)
                {
                    // Оставляем одну запись
                    StopListMatchViewModel matchToRetain = matchGroup.FirstOrDefault();
                    matchesToRetain.Add(matchToRetain);
                }

                // Except compares the view model instances, so exactly the non-first members of
                // each group are deleted.
                IEnumerable<StopListMatchViewModel> matchesToDelete = matches.Except(matchesToRetain);

                foreach (StopListMatchViewModel match in matchesToDelete)
                {
                    match.Delete(provider);
                    processedClientIDs.Add(match.MemberID);

                    // Обновляем прогрессор
                    saveProgress = _shiftProgress(saveProgress);

                }

                // Each retained match is either deleted or saved with its coefficient cleared, and
                // counts one progress step either way.
                foreach (StopListMatchViewModel match in matchesToRetain)
                {
                    // A retained match with excluded status is deleted.
                    if (match.MatchStatus == StoplistMatchStatus.Excluded)
                    {
                        match.Delete(provider);
                        processedClientIDs.Add(match.MemberID);
                    }
                    else
                    {
                        // Если есть запись с такими же ИД стоплиста, клиента, маской, но со статусом 0
                        // выделенную запись удаляем
                        // Пока запись не сохраняем, так как остальные записи в гриде сохраняются последними
                        // с состоянием отметки false
                        // Для этого, а также для интерпретации списка исключений достаточно удалить запись.
                        bool recordAlreadyExists = matchesModifiable.Except(matches)
                            .Any(s => (s.StoplistID == match.StoplistID) && (s.MemberID == match.MemberID) && (s.MemberStatus == match.MemberStatus)
                                && (s.Mask == match.Mask) && (s.MatchStatus == match.MatchStatus));

                        // If a checked match with the same stop list, member, member status, mask
                        // and status exists, the unchecked duplicate is deleted instead of saved.
                        if (recordAlreadyExists == true)
                        {
                            match.Delete(provider);
                        }
                        else
                        {
                            // The coefficient is cleared before saving.
                            match.Coefficient = null;
                            processedClientIDs.Add(match.MemberID);
                            match.Save(false, provider);
                        }
                    }

                    // Обновляем прогрессор
                    saveProgress = _shiftProgress(saveProgress);
                }

                // Старые стоп-листы
                SaveOldStoplistClients(saveProgress, provider);


            }

        }

        /// <summary>
        /// Sets the result flags and message for the last-search mode from a fresh count of new
        /// results. Other modes always show results. The pending old-stop-list flag is recomputed
        /// in every mode.
        /// </summary>
        private void UpdateFlags()
        {
            if (WorkingMode == WorkingModes.ShowUnActualized)
            {
                // This query's Result counts changes found by the last search. Zero means nothing
                // changed.
                StoplistSearchResultsGetter newResults = new StoplistSearchResultsGetter();
                newResults.Execute();

                ShowPositiveResults = ClientList.Count > 0;
                // ShowUnchangedResults both disables the Save button and clears errors on close.
                ShowUnchangedResults = newResults.Result == 0;
                // A value of "1" in this operation parameter selects the message variants about
                // automatically actualized matches.
                IBankOperationParameter p = ScriptState.BankOperation.Parameters.Find("AutoCommittedMatchesFound");


                if (!ShowPositiveResults)
                {
                    if ((p != null) && (p.Value == "1"))
                    {
                        ResultMessage = "Изменения обнаружены и, согласно маске, они были актуализированы. Помимо этого требуется сохранение информации об отсутствии проверяемых клиентов по маскам без автоактуализации";
                    }
                    else
                    {
                        ResultMessage = "Проверяемые клиенты в стоп-листе(ах) не обнаружены, информация об этом требует сохранения";
                    }
                }

                // When both conditions hold, this message replaces the one set above.
                if (ShowUnchangedResults)
                {
                    if ((p != null) && (p.Value == "1"))
                    {
                        ResultMessage = "Изменения обнаружены и, согласно маске, они были автоактуализированы";
                    }
                    else
                    {
                        ResultMessage = "Изменений во вхождениях клиентов в стоп-листы нет";
                    }
                }
            }
            else
            {
                ShowPositiveResults = true;
                ShowUnchangedResults = false;
            }

            // Re-mapping, clearing and mode changes all call UpdateFlags, which keeps the Save
            // button in step with pending old-stop-list work.
            m_bNeedToSaveOldStoplists = (getOldStoplistMatchesToSaveCount() > 0);
        }

        /// <summary>
        /// Either rebuilds the matches of the selected client from the filtered rows, or, after a
        /// client check change, pushes the client's check onto every loaded match. With no client
        /// selected it yields an empty collection.
        /// </summary>
        private void RefreshStoplistEntries()
        {
            if (SelectedClientViewModel != null)
            {
                ClientInStopListViewModel clientInStoplist = SelectedClientViewModel;

                // This branch iterates the existing collection, so it relies on a previous rebuild
                // having filled m_StoplistMatches.
                if (m_bChecksChanged)
                {
                    foreach (StopListMatchViewModel slm in m_StoplistMatches)
                    {
                        slm.Checked = clientInStoplist.Checked;
                    }
                }
                else
                {
                    // A rebuild failure is logged and shown, and the grid falls back to an empty
                    // collection rather than keeping the previous client's matches.
                    try
                    {
                        IEnumerable<StopListMatchViewModel> matches = getCurrentStopListMatchesByClient(clientInStoplist.MemberID);
                        m_StoplistMatches = new StopListMatchCollection(matches.ToList<StopListMatchViewModel>());
                        m_StoplistMatches.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(stopListEntries_CollectionChanged);

                    }
                    catch (Exception ex)
                    {
                        ProtocolService.PutExceptionMessage(ex);
                        ShowMessageWindow(string.Format("{0} \n {1}", ex.Message, "Подробности в протоколе"), "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                        m_StoplistMatches = new StopListMatchCollection(new List<StopListMatchViewModel>());
                    }
                }
            }
            else
            {
                m_StoplistMatches = new StopListMatchCollection(new List<StopListMatchViewModel>());
            }

        }
        #region BackgroundWorker

        /// <summary>
        /// BackgroundWorker raises this on the thread that started the work when that thread has a
        /// synchronization context. Here CurrentProgress receives the percentage, while
        /// _shiftProgress stores the raw step count.
        /// </summary>
        void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            CurrentProgress = e.ProgressPercentage;
        }

        /// <summary>
        /// Clears the busy indicator after both success and failure, since Save catches its own
        /// exceptions.
        /// </summary>
        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SaveInProgress = false;
        }

        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The argument is the save mode boxed by OnOkCommand.
            StopListResultsSaveModes saveMode = (StopListResultsSaveModes)e.Argument;
            Save(saveMode);
        }
        #endregion


        #region Old Stoplists
        /// <summary>
        /// Флаги совпадения клиентов со стоп-листами для старых стоплистов
        /// </summary>
        public StopListMatchCollection OldStoplistMatches
        {
            // Like StoplistMatches, each read refreshes the old-stop-list matches for the selected
            // old client.
            get
            {
                RefreshOldStoplistEntries();
                return m_OldStopListMatches;
            }
        }

        /// <summary>
        /// Кнопка "Применить" для фильтрации старых стоплистов
        /// </summary>
        public bool OldStoplistsFilterApplied
        {
            get { return m_bOldStoplistsFilterApplied; }
            // Toggling re-raises the old client list so that its getter re-applies the stop-list
            // condition.
            set
            {
                m_bOldStoplistsFilterApplied = value;
                RaisePropertyChanged(() => OldStoplistsFilterApplied);

                RaisePropertyChanged(() => OldStoplistClientList);
                RaisePropertyChanged(() => OldStoplistsMatchesList);
            }
        }

        private IEnumerable<CYDALIXDataRowWrapper> OldStoplistsMatchesList
        {
            get
            {
                IEnumerable<CYDALIXDataRowWrapper> result;
                result = m_reportOldStoplistsResultset.AsEnumerable();

                // This reads the old-list filter, OldStoplistsFilterApplied and
                // SelectedOldStopListItem.
                if (OldStoplistsFilterApplied && SelectedOldStopListItem != null)
                {
                    result = result
                        .Where(r => decimal.Parse(r["StopListID"].ToString()) ==
                                ((StoplistViewModel)SelectedOldStopListItem).StoplistID);
                }
                return result;
            }
        }

        /// <summary>
        /// Данные старых стоп-листов, фильтрованные по стоп-листам
        /// </summary>
        public ClientInStopListCollection OldStoplistClientList
        {
            // Same grouping as ClientList, over old-stop-list rows. The resulting client is
            // checked when any of its rows has a positive RowChecked value.
            get
            {
                IEnumerable<ClientInStopListViewModel> datasource;

                if (ClientType != RObjectStandardTypes.NaturalClient)
                {
                    // Юридические лица группировка по ИД клиента
                    datasource = OldStoplistsMatchesList
                        .OrderBy(rqResult => rqResult.Row["ClientName"])
                        .GroupBy(rqResult => rqResult.Row["MemberID"])
                        .Select(result => new JurClientInStopListViewModel(ScriptState, result.FirstOrDefault().Row, result.Max(dr => decimal.Parse(dr.Row["RowChecked"].ToString())) == 0 ? false : true));
                }
                else
                {
                    // Физические лица группировка по ИД клиента
                    datasource = OldStoplistsMatchesList
                        .OrderBy(rqResult => rqResult.Row["ClientName"])
                        .GroupBy(rqResult => rqResult.Row["MemberID"])
                        .Select(result => new FisClientInStopListViewModel(ScriptState, result.FirstOrDefault().Row, result.Max(dr => decimal.Parse(dr.Row["RowChecked"].ToString())) == 0 ? false : true));
                }

                try
                {
                    m_OldStoplistClientList = new ClientInStopListCollection(datasource.ToList<ClientInStopListViewModel>());
                    m_OldStoplistClientList.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(oldStoplistClientList_CollectionChanged);
                }
                catch (Exception ex)
                {
                    ProtocolService.PutMessage(RProtocolMessageTypes.Error, "Ошибка интерпретации результатов поиска, некорректные данные в базе");
                    ProtocolService.PutExceptionMessage(ex);
                    throw new RGeneralException("Ошибка интерпретации результатов поиска, некорректные данные в базе, подробности в протоколе", ex);
                }

                return m_OldStoplistClientList;
            }
        }

        /// <summary>
        /// Клиент из старого стоп-листа, в котором наступил matching со стоп-листами
        /// </summary>
        public ClientInStopListViewModel SelectedOldStoplistClientViewModel
        {
            get { return m_SelectedOldStoplistClientViewModel; }
            // Selecting an old client re-raises OldStoplistMatches, which loads that client's old
            // matches with any re-mapped instances swapped in.
            set
            {
                m_SelectedOldStoplistClientViewModel = value;

                RaisePropertyChanged(() => SelectedOldStoplistClientViewModel);
                RaisePropertyChanged(() => OldStoplistMatches);
            }
        }

        /// <summary>
        /// Новая выбранная запись
        /// </summary>
        public IStoplistEntry ChoosedNewStoplistEntry
        {
            get { return m_ChoosedNewStoplistEntry; }
            // All derived display properties are raised together, so the detail panel updates from
            // one assignment.
            set
            {
                m_ChoosedNewStoplistEntry = value;

                RaisePropertyChanged(() => ChoosedNewStoplistEntry);
                RaisePropertyChanged(() => ChoosedNewStoplistEntryCitizenship);
                RaisePropertyChanged(() => ChoosedNewStoplistEntryDescription);
                RaisePropertyChanged(() => ChoosedNewStoplistEntryINN);
                RaisePropertyChanged(() => ChoosedNewStoplistEntryName);
                RaisePropertyChanged(() => ChoosedNewStoplistEntryNationality);
                RaisePropertyChanged(() => ChoosedNewStoplistEntryType);
                RaisePropertyChanged(() => ChoosedNewStoplistEntryIsTerrorist);
            }
        }

        /// <summary>
        /// Имя выбранной записи
        /// </summary>
        public string ChoosedNewStoplistEntryName
        {
            // Each Choosed... property returns an empty value, null or false when no entry has
            // been chosen.
            get
            {
                if (ChoosedNewStoplistEntry != null)
                {
                    return ChoosedNewStoplistEntry.Names.MainName.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Тип выбранной записи
        /// </summary>
        public StoplistSubjectType? ChoosedNewStoplistEntryType
        {
            get
            {
                if (ChoosedNewStoplistEntry != null)
                {
                    return ChoosedNewStoplistEntry.MemberType;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Описание выбранной записи
        /// </summary>
        public string ChoosedNewStoplistEntryDescription
        {
            get
            {
                if (ChoosedNewStoplistEntry != null)
                {
                    return ChoosedNewStoplistEntry.Description;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// ИНН выбранной записи
        /// </summary>
        public string ChoosedNewStoplistEntryINN
        {
            get
            {
                if (ChoosedNewStoplistEntry != null)
                {
                    return ChoosedNewStoplistEntry.INN;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string ChoosedNewStoplistEntryCitizenship
        {
            get
            {
                if (ChoosedNewStoplistEntry != null)
                {
                    return ChoosedNewStoplistEntry.Citizenship;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string ChoosedNewStoplistEntryNationality
        {
            get
            {
                if (ChoosedNewStoplistEntry != null)
                {
                    return ChoosedNewStoplistEntry.Nationality;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public bool ChoosedNewStoplistEntryIsTerrorist
        {
            get
            {
                if (ChoosedNewStoplistEntry != null)
                {
                    return ChoosedNewStoplistEntry.IsTerror;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Все стоп-листы
        /// </summary>
        public RCollectionView OldEntriesStopLists
        {
            // Built from the old-stop-list rows on first read and kept afterwards.
            get
            {
                if (m_OldEntriesStopLists == null)
                {
                    m_OldEntriesStopLists = StopListsQuery(OldStoplistsMatchesList);
                }

                return m_OldEntriesStopLists;
            }
        }

        /// <summary>
        /// выбранный старый стоп-лист из комбобокса
        /// </summary>
        public object SelectedOldStopListItem
        {
            get { return m_SelectedOldStopListItem; }
            set { m_SelectedOldStopListItem = value; }
        }

        /// <summary>
        /// Типовая операция для поиска записей
        /// </summary>
        public ITypicalOperation ChooseStoplistEntryTypicalOperation
        {
            // The typical operation is fetched once from the business object factory. If the
            // object is not an ITypicalOperation, the result is null and RunOperation does
            // nothing.
            get
            {
                if (m_ChooseStoplistEntryTypicalOperation == null)
                {
                    m_ChooseStoplistEntryTypicalOperation =
                        RBusinessObjectFactory.Current.GetObject(1409m, typeof(ITypicalOperation)) as ITypicalOperation;
                }

                return m_ChooseStoplistEntryTypicalOperation;
            }
        }

        /// <summary>
        /// Список параметров, передаваемый в типовую операцию для поиска записей
        /// </summary>
        public RNamedNullableValueListBase ChooseStoplistEntryTypicalOperationParameterList
        {
            // Each read clears the shared list, so a run never inherits parameters added by an
            // earlier run.
            get
            {
                m_ChooseStoplistEntryTypicalOperationParameterList.Clear();
                return m_ChooseStoplistEntryTypicalOperationParameterList;
            }
        }

        /// <summary>
        /// Выбранный matching из старого стоп-листа
        /// </summary>
        public StopListMatchViewModel SelectedOldStoplistMatch
        {
            get { return m_SelectedOldStoplistMatch; }
            // Selecting an old match shows the entry already chosen for it, looked up by its
            // current values. Selecting nothing clears the chosen entry.
            set
            {
                m_SelectedOldStoplistMatch = value;
                // Устанавливаем значение ChoosedNewStoplistEntry
                if (value != null)
                {
                    // This key uses the match's current values. After a re-mapping that changed
                    // StoplistID it no longer equals the stored key, so the lookup finds nothing.
                    string matchDefKey = string.Format("{0}^{1}^{2}^{3}", SelectedOldStoplistMatch.StoplistID.ToString(), SelectedOldStoplistMatch.MemberID.ToString(), ((decimal)SelectedOldStoplistMatch.MemberStatus).ToString(), SelectedOldStoplistMatch.Mask.ToString());
                    if (m_OldStoplistClientNewEntries.ContainsKey(matchDefKey))
                    {
                        ChoosedNewStoplistEntry = m_OldStoplistClientNewEntries[matchDefKey];
                    }
                    else
                    {
                        ChoosedNewStoplistEntry = null;
                    }
                }
                else
                {
                    ChoosedNewStoplistEntry = null;
                }

                RaisePropertyChanged(() => SelectedOldStoplistMatch);
            }
        }

        public ICommand ChooseNewStoplistEntryCommand
        {
            get
            {
                if (m_ChooseNewStoplistEntryCommand == null)
                    m_ChooseNewStoplistEntryCommand = new RDelegateCommand(new Action(ChooseNewStoplistEntryCommandExecute), new Func<bool>(ChooseNewStoplistEntryCommandCanExecute));

                return m_ChooseNewStoplistEntryCommand;
            }
        }

        public ICommand ClearNewStoplistEntryCommand
        {
            get
            {
                if (m_ClearNewStoplistEntryCommand == null)
                    m_ClearNewStoplistEntryCommand = new RDelegateCommand(new Action(ClearNewStoplistEntryCommandExecute), new Func<bool>(ClearNewStoplistEntryCommandCanExecute));

                return m_ClearNewStoplistEntryCommand;
            }
        }

        public ICommand ApplyOldStoplistsFilterCommand
        {
            get
            {
                if (m_applyOldStoplistsFilterCommand == null)
                    m_applyOldStoplistsFilterCommand = new RDelegateCommand(new Action(ApplyOldStoplistsFilterCommandExecute), new Func<bool>(ApplyOldStoplistsFilterCommandCanExecute));

                return m_applyOldStoplistsFilterCommand;
            }
        }

        /// <summary>
        /// Opens the entry-search operation. The result arrives in ChooseStoplistEntryHandler when
        /// the operation terminates.
        /// </summary>
        void ChooseNewStoplistEntryCommandExecute()
        {
            RunOperation(ChooseStoplistEntryTypicalOperation, ChooseStoplistEntryTypicalOperationParameterList, ChooseStoplistEntryHandler);
        }

        /// <summary>
        /// Choosing needs a selected old match to attach the entry to.
        /// </summary>
        bool ChooseNewStoplistEntryCommandCanExecute()
        {
            return SelectedOldStoplistMatch == null ? false : true;
        }

        void ClearNewStoplistEntryCommandExecute()
        {
            // Removes the chosen entry under the match's current key, then removes every
            // redefinition that points at this instance. Keys built from pre-re-mapping values are
            // found only by that value search.
            string matchDefKey = string.Format("{0}^{1}^{2}^{3}", SelectedOldStoplistMatch.StoplistID.ToString(), SelectedOldStoplistMatch.MemberID.ToString(), ((decimal)SelectedOldStoplistMatch.MemberStatus).ToString(), SelectedOldStoplistMatch.Mask.ToString());
            m_OldStoplistClientNewEntries.Remove(matchDefKey);
            foreach (string key in m_OldStoplistClientRedefinedMatches.Where(kv => kv.Value == SelectedOldStoplistMatch).Select(kv => kv.Key).ToList())
            {
                m_OldStoplistClientNewEntries.Remove(key);
                m_OldStoplistClientRedefinedMatches.Remove(key);
            }
            ChoosedNewStoplistEntry = null;
            // Subject number -1 marks the match as not mapped. The redefinition entry is removed,
            // so the match is not saved as mapped.
            SelectedOldStoplistMatch.StoplistSubjectNumber = -1;
            SelectedOldStoplistMatch.StoplistSubjectName = string.Empty;

            UpdateFlags();
        }

        /// <summary>
        /// Clearing is offered only when an entry is shown.
        /// </summary>
        bool ClearNewStoplistEntryCommandCanExecute()
        {
            return ChoosedNewStoplistEntry == null ? false : true;
        }

        /// <summary>
        /// Only the client list is re-raised. The old match grid refreshes when a client is
        /// selected.
        /// </summary>
        void ApplyOldStoplistsFilterCommandExecute()
        {
            RaisePropertyChanged(() => OldStoplistClientList);
        }

        bool ApplyOldStoplistsFilterCommandCanExecute()
        {
            return OldStoplistsFilterApplied;
        }

        /// <summary>
        /// Mirrors RefreshStoplistEntries for old stop lists, using getOldStopListMatchesByClient
        /// so that re-mapped instances replace their rows.
        /// </summary>
        private void RefreshOldStoplistEntries()
        {
            if (SelectedOldStoplistClientViewModel != null)
            {
                ClientInStopListViewModel clientInStoplist = SelectedOldStoplistClientViewModel;

                if (m_bChecksOldStoplistsChanged)
                {
                    foreach (StopListMatchViewModel slm in m_OldStopListMatches)
                    {
                        slm.Checked = clientInStoplist.Checked;
                    }
                }
                else
                {
                    try
                    {
                        IEnumerable<StopListMatchViewModel> matches = getOldStopListMatchesByClient(clientInStoplist.MemberID);
                        m_OldStopListMatches = new StopListMatchCollection(matches.ToList<StopListMatchViewModel>());
                        m_OldStopListMatches.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(stopListEntries_CollectionChanged);

                    }
                    catch (Exception ex)
                    {
                        ProtocolService.PutExceptionMessage(ex);
                        ShowMessageWindow(string.Format("{0} \n {1}", ex.Message, "Подробности в протоколе"), "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                        m_OldStopListMatches = new StopListMatchCollection(new List<StopListMatchViewModel>());
                    }
                }
            }
            else
            {
                m_OldStopListMatches = new StopListMatchCollection(new List<StopListMatchViewModel>());
            }
        }

        /// <summary>
        /// Обработка события изменения значения чекбокса в клиенте.
        /// В этом случае все найденные записи для клиента меняют свое состояние своего чекбокса
        /// на состояние чекбокса клиента.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void oldStoplistClientList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // From now on, reads of OldStoplistMatches copy the client's check onto its loaded old
            // matches.
            m_bChecksOldStoplistsChanged = true;
            RaisePropertyChanged(() => OldStoplistMatches);
        }

        /// <summary>
        /// Запуск типовой операции для поиска клиентов
        /// </summary>
        /// <param name="typicalOperation">типовая операция для поиска клиентов</param>
        /// <param name="operationParameters">параметры, передаваемые в типовую операцию для поиска клиентов</param>
        /// <param name="handler">Обработчик завершения типовой операции, выполняется в результате события Terminated</param>
        private void RunOperation(ITypicalOperation typicalOperation, RNamedNullableValueListBase operationParameters, Action<IActivity> handler)
        {
            // Adds SelectObject=true to the parameters, starts the operation through a resolved
            // engine activity and attaches the handler to its Terminated event. A null operation
            // starts nothing.
            if (typicalOperation != null)
            {
                RNamedNullableValueListBase parameters;

                if (operationParameters != null)
                {
                    parameters = operationParameters;
                }
                else
                {
                    parameters = new RNamedNullableValueList();
                }

                RNamedNullableValue param = new RNamedNullableValue("SelectObject",
                                                                    new BoolWrapper(true));
                parameters.Add(param);

                IOperationEngineActivity activity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                activity.Terminated += handler.Invoke;
                activity.Start(typicalOperation, parameters);
            }
        }

        private void OperationFinishedHandler(IActivity sender)
        {
            sender.Terminated -= OperationFinishedHandler;

            IBankOperationResult result = (IBankOperationResult)sender.Result.ResultObject;

            // A null result means nothing was selected and is stored as 0.
            // ChooseStoplistEntryHandler treats 0 as no choice.
            if (result.Value == null)
            {
                m_nSelectedStoplistEntryID = 0;
                return;
            }

            m_nSelectedStoplistEntryID = Convert.ToDecimal(result.Value);
        }

        /// <summary>
        /// Обработчик типовой операции для поиска стоплистов
        /// </summary>
        /// <param name="sender">Типовая операция поиска стоплистов</param>
        private void ChooseStoplistEntryHandler(IActivity sender)
        {
            // The selected entry ID is passed through m_nSelectedStoplistEntryID, which
            // OperationFinishedHandler sets first.
            OperationFinishedHandler(sender);
            if (m_nSelectedStoplistEntryID != 0)
            {
                _chooseStoplistEntryHandler(m_nSelectedStoplistEntryID);
            }
        }

        /// <summary>
        /// Loads the chosen entry and decides whether it may replace the selected old match's
        /// mapping. On acceptance it rewrites the match and records it in both dictionaries.
        /// </summary>
        private void _chooseStoplistEntryHandler(decimal nStoplistEntryID)
        {
            MessageBoxServiceResult result = MessageBoxServiceResult.No;

            {
                // There are three cases. Another stop list already used by this client's old
                // matches is refused with a warning. Another stop list otherwise asks the user.
                // The same stop list is accepted at once.
                IStoplistEntry sle = RBusinessObjectFactory.Current.GetObject<IStoplistEntry>(nStoplistEntryID);

                // Если стоплист записи не совпадает со стоплистом исходного matching'а
                if (sle.Stoplist.ID != SelectedOldStoplistMatch.StoplistID &&
                        OldStoplistMatches.Where(slmVM => slmVM.StoplistID == sle.Stoplist.ID).Count() > 0)
                {
                    ShowMessageWindow("Сопоставьте выбранную запись с субъектом из того же стоп-листа", "Внимание!", MessageBoxServiceButton.OK, MessageBoxServiceImage.Warning);
                }
                else if (sle.Stoplist.ID != SelectedOldStoplistMatch.StoplistID)
                {
                    result = ShowMessageWindow("Заменить стоп-лист старой связи на стоп-лист выбранного субъекта? В противном случае сопоставление не будет произведено", "Внимание!", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                }
                else
                {
                    result = MessageBoxServiceResult.Yes;
                }

                if (result == MessageBoxServiceResult.Yes)
                {
                    ChoosedNewStoplistEntry = sle;
                    // The key is built before StoplistID is overwritten below, so it equals the
                    // key getOldStopListMatchesByClient computes from the database row.
                    string matchDefKey = string.Format("{0}^{1}^{2}^{3}", SelectedOldStoplistMatch.StoplistID.ToString(), SelectedOldStoplistMatch.MemberID.ToString(), ((decimal)SelectedOldStoplistMatch.MemberStatus).ToString(), SelectedOldStoplistMatch.Mask.ToString());

                    // The match now carries the new entry's ID, stop list, subject number and main
                    // name, which SaveOldStoplistClients will save.
                    SelectedOldStoplistMatch.StoplistEntryID = sle.ID;
                    SelectedOldStoplistMatch.StoplistID = sle.Stoplist.ID;
                    SelectedOldStoplistMatch.StoplistSubjectNumber = sle.Number;
                    SelectedOldStoplistMatch.StoplistSubjectName = sle.Names.MainName.Name;

                    // A later choice for the same match overwrites the earlier one in both
                    // dictionaries, so there is at most one pending mapping per key.
                    m_OldStoplistClientNewEntries[matchDefKey] = sle;
                    // Запись в кэш задействованных matchies
                    if (m_OldStoplistClientRedefinedMatches.ContainsKey(matchDefKey))
                    {
                        m_OldStoplistClientRedefinedMatches[matchDefKey] = SelectedOldStoplistMatch;
                    }
                    else
                    {
                        m_OldStoplistClientRedefinedMatches.Add(matchDefKey, SelectedOldStoplistMatch);
                    }

                    // Recomputes m_bNeedToSaveOldStoplists, since the number of chosen entries has
                    // changed.
                    UpdateFlags();
                }
            }
        }


        private void RefreshOldStoplistClientMatches(ClientInStopListViewModel clietnInStoplistVM)
        {
        }

        /// <summary>
        /// Runs at the end of SaveResults and continues its progress count. It deletes every
        /// unchecked old match, then for each re-mapped match deletes approved records with subject
        /// number 0 for its stop list and member before saving it.
        /// </summary>
        private void SaveOldStoplistClients(decimal nCurrentProgress, IRSaveProvider provider)
        {
            // Удаление выбранных отображений
            IEnumerable<StopListMatchViewModel> oldMatchesModifiable = getOldStopListMatchesByClient(null);
            // The matches come through getOldStopListMatchesByClient, so re-mapped instances, with
            // their new stop list, are the ones checked here.
            IEnumerable<StopListMatchViewModel> oldMatchesToDelete = oldMatchesModifiable.Where(slm => !slm.Checked);

            foreach (StopListMatchViewModel match in oldMatchesToDelete)
            {
                match.Delete(provider);
                // Обновляем прогрессор
                nCurrentProgress = _shiftProgress(nCurrentProgress);
            }

            // Обновление матчей, где наступает сопоставление
            StoplistMatchDeleter deleter;
            StopListMatchViewModel oldMatch;
            foreach (var matchRedefinition in m_OldStoplistClientRedefinedMatches)
            {
                oldMatch = matchRedefinition.Value;

                deleter = new StoplistMatchDeleter();
                deleter.StoplistID = oldMatch.StoplistID;
                deleter.StoplistSubjectNumber = 0;
                // The member type here is the phase ClientType, not the match's own MemberStatus.
                deleter.MemberTypeID = (decimal)ClientType;
                deleter.MemberID = oldMatch.MemberID;
                deleter.MatchStatus = StoplistMatchStatus.Approved;
                deleter.Execute(provider);

                oldMatch.Save(false, provider);
                // Обновляем прогрессор
                nCurrentProgress = _shiftProgress(nCurrentProgress);
            }
        }

        /// <summary>
        /// Counts unchecked old matches plus chosen new entries. For example, 2 unchecked matches
        /// and 1 re-mapped match give 3, which feeds the confirmation text, the progress total and
        /// m_bNeedToSaveOldStoplists.
        /// </summary>
        private decimal getOldStoplistMatchesToSaveCount()
        {
            return getOldStopListMatchesByClient(null).Where(slm => !slm.Checked).Count() + m_OldStoplistClientNewEntries.Count();
        }
        #endregion
    }
}
