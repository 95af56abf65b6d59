/*
 * Drives a settlement screen where the user picks a work mode, which reloads a filtered list of
 * agents, then may open one agent's settlement positions filtered to the states that fit that
 * mode, and launches bank operations on all listed agents or on one position. Every launch goes
 * through StartOperation, which asks for confirmation, creates the bank operation and runs the
 * prepare service for each target inside one save-provider transaction, commits, and only then
 * executes the operation. Activities started this way are tracked, and when one ends the open list
 * (positions or agents) is reloaded. Command availability is recomputed from SelectedWorkMode, the
 * agent list, the selected agent and the selected position, so their setters raise change notices
 * for the dependent Can properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;

using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Interfaces;
using QUARATOR.ViewModel.Core;

using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankTopology.Service;
using QUARATOR.Business.ProviderServices;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Agree.LegalAgree;

using QUARATOR.Core;
using QUARATOR.Business.Money;
using QUARATOR.View.Core;
using QUARATOR.Unity.Core;

using QUARATOR.Activity.Core;
using QUARATOR.Script.Core;
using QUARATOR.Business.RightsAndRoles;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Holds the state of two panels: the agent list, driven by the filter fields on Agents, and
    /// the positions of SelectedAgent, shown while IsOpenAgentSettlement is true. Agent-level batch
    /// commands are disabled while the positions panel is open.
    /// </summary>
    internal class MigomSettlementViewModel : RBaseEditablePhaseViewModel
    {
        #region WorkModeType enum

        /// <summary>
        /// The values double as the RObject IDs in WorkModeCollection and are cast back with
        /// (WorkModeType)SelectedWorkMode.ID. The Can methods compare the raw IDs 1 to 4 against
        /// these values. Modes 5 to 10 are never offered for selection and are only passed straight
        /// to StartOperation.
        /// </summary>
        public enum WorkModeType
        {
            MakeSettlement = 1,
            Export = 2,
            DeleteSettlement = 3,
            MarkReadyToSettlement = 4,
            StopAgentSettlement = 5,
            ShowPaymentsInSettlement = 6,
            UnionSettlement = 7,
            SplitSettlement = 8,
            RemakeSettlementByDate = 9,
            PrintBankOrder = 10
        }

        #endregion WorkModeType enum

        #region Ctor

        /// <summary>
        /// The owning activity must be a MigomSettlementActivity, or this cast throws.
        /// </summary>
        public MigomSettlementViewModel(IActivity activity)
            : base(activity)
        {
            exportFHTPList = ((QUARATOR.Payment.DALDAVEL.Applications.Activities.MigomSettlementActivity)Activity).ExportFHTPList.Value;

            // A null list becomes the empty string, so ReloadAgents and ReloadAgentSettlements
            // always assign a non-null value.
            if (exportFHTPList == null)
            {
                exportFHTPList = string.Empty;
            }

            // The tracker calls OnTerminatedActivity when a tracked activity ends. It is disposed
            // in OnClose.
            statredActivites = new RStartedActivites(OnTerminatedActivity);
        }

        #endregion Ctor

        #region Members

        #region WorkModeCollection

        private ObservableCollection<RObject> workModeCollection = null;

        /// <summary>
        /// Built once on first read and offers only the IDs 1, 2, 4 and 3, in that order.
        /// decimal.One is simply ID 1, matching the plain integers used for the other items.
        /// </summary>
        public ObservableCollection<RObject> WorkModeCollection
        {
            get
            {
                if (workModeCollection == null)
                {
                    workModeCollection = new ObservableCollection<RObject>();

                    workModeCollection.Add(new RObject(decimal.One, "Расчет участников"));
                    workModeCollection.Add(new RObject(2, "Выгрузка расчитанных проводок"));
                    workModeCollection.Add(new RObject(4, "Принудительное назначение на расчеты"));
                    workModeCollection.Add(new RObject(3, "Аннулирование расчета"));
                }

                return workModeCollection;
            }
        }

        #endregion WorkModeCollection

        #region WorkMode

        private RObject selectedWorkMode;

        public RObject SelectedWorkMode
        {
            get { return selectedWorkMode; }
            // A mode change calls ReloadAgents(true), which resets every agent filter field to its
            // default before reloading. The AgentsView notice is raised after the reload because
            // the view exists only once Agents has been created. The position-level Can properties
            // are refreshed as well, because they also test the mode ID.
            set
            {
                selectedWorkMode = value;

                ReloadAgents(true);

                RaisePropertyChanged(() => AgentsView);

                RaisePropertyChanged(() => CanMakeAgentSettlement);
                RaisePropertyChanged(() => CanMakeAgentExport);
                RaisePropertyChanged(() => CanPrintAgentBankOrder);

                RaisePropertyChanged(() => CanMakeSinglePositionSettlement);
                RaisePropertyChanged(() => CanMakeSinglePositionExport);
                RaisePropertyChanged(() => CanSetPositionReadyToSettlementState);
                RaisePropertyChanged(() => CanDeletePositionSettlement);
            }
        }

        #endregion WorkMode

        private RObject agentSettlementModeIsEmpty;

        /// <summary>
        /// A shared placeholder item with ID 2. It is placed first in
        /// AgentSettlementModeCollection, so the selector can show an empty choice.
        /// </summary>
        public RObject AgentSettlementModeIsEmpty
        {
            get
            {
                if (agentSettlementModeIsEmpty == null)
                {
                    agentSettlementModeIsEmpty = new RObject(2, "<Нет>");
                }

                return agentSettlementModeIsEmpty;
            }
        }

        #region AgentSettlementModeCollection

        private ObservableCollection<RObject> agentSettlementModeCollection = null;

        /// <summary>
        /// Order matters here: ReloadAgents(true) picks index 1 as the default mode, which is the
        /// item with ID 0, not the placeholder at index 0.
        /// </summary>
        public ObservableCollection<RObject> AgentSettlementModeCollection
        {
            get
            {
                if (agentSettlementModeCollection == null)
                {
                    agentSettlementModeCollection = new ObservableCollection<RObject>();

                    agentSettlementModeCollection.Add(AgentSettlementModeIsEmpty);
                    agentSettlementModeCollection.Add(new RObject(0, "Обычные расчеты"));
                    agentSettlementModeCollection.Add(new RObject(1, "Расчеты приостановлены"));
                }

                return agentSettlementModeCollection;
            }
        }

        #endregion AgentSettlementModeCollection

        #region AgentsView

        private RListCollectionView agentsView;

        /// <summary>
        /// Returns null until ReloadAgents first creates Agents. The view is created once over that
        /// instance and stays valid, because ReloadAgents refills the same collection instead of
        /// replacing it.
        /// </summary>
        public RListCollectionView AgentsView
        {
            get
            {
                if (agentsView == null && Agents != null)
                {
                    agentsView = new RListCollectionView(Agents);
                }

                return agentsView;
            }
        }

        #endregion AgentsView

        #region Agents

        private AgentSettlementInfoCollection agents = null;

        public AgentSettlementInfoCollection Agents
        {
            get
            {
                return agents;
            }
        }

        #endregion Agents

        #region SelectedAgent

        private AgentSettlementInfo selectedAgent = null;

        public AgentSettlementInfo SelectedAgent
        {
            get
            { 
                return selectedAgent; 
            }
            // Selecting an agent only refreshes the agent-level Can properties. Its positions are
            // loaded by ShowAgentSettlement, not here.
            set
            {
                selectedAgent = value;

                RaisePropertyChanged(() => CanMakeAgentSettlement);
                RaisePropertyChanged(() => CanMakeAgentExport);
                RaisePropertyChanged(() => CanPrintAgentBankOrder);
            }
        }

        #endregion SelectedAgent

        #region SelectedAgents

        private AgentSettlementInfoCollection selectedAgents = null;

        /// <summary>
        /// Filled by AgentSelectionChanged from the view's multi-selection. It is read by
        /// StopAgentSettlement, ActivateAgentSettlement, the prepare loop for those modes, and the
        /// two delete-agent methods.
        /// </summary>
        public AgentSettlementInfoCollection SelectedAgents
        {
            get
            {
                if (selectedAgents == null)
                {
                    selectedAgents = new AgentSettlementInfoCollection();
                }

                return selectedAgents;
            }
        }

        #endregion SelectedAgents

        #region IsOpenAgentSettlement

        private bool isOpenAgentSettlement;

        /// <summary>
        /// Besides the panel's visibility, this flag gates the agent-level commands, the
        /// AvailableSettlementStates setter, the FinishSettlementDate reload and the branch taken
        /// in OnTerminatedActivity.
        /// </summary>
        public bool IsOpenAgentSettlement
        {
            get
            {
                return isOpenAgentSettlement;
            }
            set
            {
                isOpenAgentSettlement = value;

                RaisePropertyChanged(() => IsOpenAgentSettlement);
                RaisePropertyChanged(() => IsNotOpenAgentSettlement);
            }
        }
        #endregion IsOpenAgentSettlement

        #region IsNotOpenAgentSettlement

        /// <summary>
        /// The inverse of IsOpenAgentSettlement. It writes the same backing field, so both notices
        /// are raised from either setter.
        /// </summary>
        public bool IsNotOpenAgentSettlement
        {
            get
            {
                return !IsOpenAgentSettlement;
            }
            set
            {
                isOpenAgentSettlement = !value;

                RaisePropertyChanged(() => IsOpenAgentSettlement);
                RaisePropertyChanged(() => IsNotOpenAgentSettlement);
            }
        }

        #endregion IsNotOpenAgentSettlement

        #region AgentSettlements

        private RSettlementPositionCollection agentSettlements;

        /// <summary>
        /// Created with four null arguments. Agree, States, ReadingMode and the export list are
        /// assigned in ReloadAgentSettlements before every Load. FinishSettlementDate also reads
        /// and writes DateTo here, so touching that property creates the collection.
        /// </summary>
        public RSettlementPositionCollection AgentSettlements
        {
            get
            {
                if (agentSettlements == null)
                {
                    agentSettlements = new RSettlementPositionCollection(null, null, null, null);
                }

                return agentSettlements;
            }
        }

        #endregion AgentSettlements

        #region SelectedSettlement

        private RSettlementPosition selectedSettlement;

        public RSettlementPosition SelectedSettlement
        {
            get { return selectedSettlement; }
            // All seven position-level Can properties depend on the selected position's state or
            // identity, so each selection change raises them all.
            set
            {
                selectedSettlement = value;

                RaisePropertyChanged(() => CanMakeSinglePositionSettlement);
                RaisePropertyChanged(() => CanMakeSinglePositionExport);
                RaisePropertyChanged(() => CanSetPositionReadyToSettlementState);
                RaisePropertyChanged(() => CanDeletePositionSettlement);
                RaisePropertyChanged(() => CanUnionUpPositionSettlement);
                RaisePropertyChanged(() => CanUnionDownPositionSettlement);
                RaisePropertyChanged(() => CanSplitPositionSettlement);
            }
        }

        #endregion SelectedSettlement

        #region AgentSettlementsView

        private RCollectionView agentSettlementsView;

        /// <summary>
        /// Wraps the same AgentSettlements instance for its whole life. ReloadAgentSettlements
        /// reloads that instance in place, so the view stays bound.
        /// </summary>
        public RCollectionView AgentSettlementsView
        {
            get
            {
                if (agentSettlementsView == null)
                {
                    agentSettlementsView = new RCollectionView(AgentSettlements);
                }

                return agentSettlementsView;
            }
        }

        #endregion AgentSettlementsView

        #region SettlementStates

        private IStateCollection settlementStates;

        public IStateCollection SettlementStates
        {
            get
            {
                if (settlementStates == null)
                {
                    // The states come from the type declaration fetched by this number and are
                    // read once. ReloadAvailableSettlementStates filters them by
                    // ApplicationStateID.
                    IType instance = QUARATOR.TypeManager.RTypePull.GetTypeDeclaration(638);

                    settlementStates = instance.ApplicationStates;
                }

                return settlementStates;
            }
        }

        #endregion SettlementStates

        #region AvailableSettlementStates

        /// <summary>
        /// Two stores for the same states: the collection is assigned to AgentSettlements.States as
        /// the load filter, and the array is what the view binds to.
        /// </summary>
        private IStateCollection availableSettlementStates;
        private Array _availableSettlementStates;

        public Array AvailableSettlementStates
        {
            get
            {
                // Never returns null: before any states are chosen it returns an empty IState
                // array.
                if (_availableSettlementStates == null)
                {
                    _availableSettlementStates = Array.CreateInstance(typeof(IState), 0);
                }

                return _availableSettlementStates;
            }
            // When the view writes a narrower state selection, the filter collection is rebuilt
            // and the positions are reloaded, but only while the positions panel is open. A value
            // written while the panel is closed is overwritten by ReloadAvailableSettlementStates
            // the next time the panel opens.
            set
            {
                _availableSettlementStates = value;

                if (_availableSettlementStates != null && IsOpenAgentSettlement)
                {
                    availableSettlementStates.Clear();

                    foreach (IState entry in _availableSettlementStates)
                    {
                        availableSettlementStates.Add(entry);
                    }

                    ReloadAgentSettlements();
                }

                RaisePropertyChanged(() => AvailableSettlementStates);


            }
        }

        #endregion AvailableSettlementStates

        #region ServicingCurrency

        private RCurrencyCollection servicingCurrency;

        public RCurrencyCollection ServicingCurrency
        {
            get
            {
                if (servicingCurrency == null)
                {
                    // Works on a copy of the servicing currencies with RCurrency.Empty inserted at
                    // index 0 as a blank choice. ReloadAgents(true) resets
                    // Agents.SettlementCurrency to that same empty value.
                    servicingCurrency = new RCurrencyCollection(RCurrencyCollection.CurrencyServicingCollection);
                    servicingCurrency.Insert(0, RCurrency.Empty);
                }

                return servicingCurrency;
            }
        }

        #endregion ServicingCurrency

        #region SettlementRules

        private RBusinessEventCollection settlementRules;

        public RBusinessEventCollection SettlementRules
        {
            get
            {
                if (settlementRules == null)
                {
                    // Built once from the entry with ID 1 of the FinancialPS standard collection.
                    settlementRules = new RBusinessEventCollection(RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.FinancialPS).FindByID(1));
                }

                return settlementRules;
            }
        }

        #endregion SettlementRules

        #region SelectedSettlementRules

        private ObservableCollection<RBusinessEvent> selectedSettlementRules;

        /// <summary>
        /// Holds the rules the user ticks in the filter. They reach Agents.SettlementRules only
        /// through AcceptAgentsFilter, so closing the filter without accepting leaves the loaded
        /// agents unchanged.
        /// </summary>
        public ObservableCollection<RBusinessEvent> SelectedSettlementRules
        {
            get
            {
                if (selectedSettlementRules == null)
                {
                    selectedSettlementRules = new ObservableCollection<RBusinessEvent>();
                }

                return selectedSettlementRules;
            }
        }

        #endregion SelectedSettlementRules

        #region MessageboxService

        /// <summary>
        /// Resolved in OnInitialize and used by StartOperation for the confirmation prompt.
        /// </summary>
        private IMessageBoxService messageboxService;

        #endregion MessageboxService

        #region SettlementBanks

        private RDepartmentCollection settlementBanks;

        public RDepartmentCollection SettlementBanks
        {
            get
            {
                if (settlementBanks == null)
                {                    
                    RDepartmentCollection collection = RDepartmentCollection.DepartmentsCollection;
                    // Keeps only departments whose status is Branch or Bank. RDepartment.Empty is
                    // inserted at index 0 and is the value ReloadAgents(true) restores.
                    IEnumerable<IDepartment> findResult = collection.Where(entry => entry.Status == RDepartmentStatus.Branch || entry.Status == RDepartmentStatus.Bank);
                    settlementBanks = new RDepartmentCollection(findResult);
                    settlementBanks.Insert(0, RDepartment.Empty);
                }

                return settlementBanks;
            }
        }

        #endregion SettlementBanks

        #region ExportFHTPList

        /// <summary>
        /// Never null after the constructor. It is passed to Agents on every reload, but to
        /// AgentSettlements only when the positions are read for export.
        /// </summary>
        private string exportFHTPList;
       
        #endregion ExportFHTPList

        #region MakeAgentSettlementCommand

        /// <summary>
        /// Batch settlement needs mode 1, at least one listed agent and the positions panel closed.
        /// </summary>
        public bool CanMakeAgentSettlement
        {
            get
            {
                return CanMakeSettlement() && !IsOpenAgentSettlement;
            }
        }

        #endregion MakeAgentSettlementCommand

        #region MakeAgentExportCommand

        public bool CanMakeAgentExport
        {
            get
            {
                return CanMakeExport() && !IsOpenAgentSettlement;
            }
        }

        #endregion MakeAgentExportCommand

        #region MakeSinglePositionSettlementCommand

        /// <summary>
        /// This and the following Can properties wrap private checks so that the selection setters
        /// can raise change notices for them by name.
        /// </summary>
        public bool CanMakeSinglePositionSettlement
        {
            get
            {
                return CanMakeSingleSettlement();
            }
        }

        #endregion MakeSinglePositionSettlementCommand

        #region SetPositionReadyToSettlementStateCommand

        public bool CanSetPositionReadyToSettlementState
        {
            get
            {
                return CanSetReadyToSettlementState();
            }
        }

        #endregion SetPositionReadyToSettlementStateCommand

        #region MakeSinglePositionExportCommand

        public bool CanMakeSinglePositionExport
        {
            get
            {
                return CanMakeSingleExport();
            }
        }

        #endregion MakeSinglePositionExportCommand

        #region DeletePositionSettlementCommand

        public bool CanDeletePositionSettlement
        {
            get
            {
                return CanDeleteSettlement();
            }
        }

        #endregion DeletePositionSettlementCommand

        #region UnionUpPositionSettlementCommand

        public bool CanUnionUpPositionSettlement
        {
            get
            {
                return CanUnionWithUpPositionSettlemen();
            }
        }

        #endregion UnionUpPositionSettlementCommand

        #region UnionDownPositionSettlementCommand

        public bool CanUnionDownPositionSettlement
        {
            get
            {
                return CanUnionWithDownPositionSettlemen();
            }
        }

        #endregion UnionDownPositionSettlementCommand

        #region SplitPositionSettlementCommand

        public bool CanSplitPositionSettlement
        {
            get
            {
                return CanSplitSettlement();
            }
        }

        #endregion SplitPositionSettlementCommand
        
        #region RemakeSingleSettlementByDateCommand

        /// <summary>
        /// ReloadAgentSettlements raises this after each load, because the result depends on the
        /// states of the loaded positions.
        /// </summary>
        public bool CanRemakeSingleSettlementByDate
        {
            get
            {
                return CanRemakeSettlementByDate(true);
            }
        }

        #endregion RemakeSingleSettlementByDateCommand

        #region BanksList

        private RBankCollection banks;

        public RBankCollection Banks
        {
            get
            {
                if (banks == null)
                {
                    // Loaded once through the agents-banks adapter, with RBank.Empty at index 0.
                    // ReloadAgents(true) resets Agents.AgentBank to that empty value.
                    banks = new RBankCollection();

                    banks.Load(new RAgentsBanksServiceAdapter());
                    banks.Insert(0, RBank.Empty);
                }

                return banks;
            }
        }

        #endregion BanksList

        #region IsOpenSetDateSettlementFilter

        private bool isOpenSetDateSettlementFilter = false;

        public bool IsOpenSetDateSettlementFilter
        {
            get
            {
                return isOpenSetDateSettlementFilter;
            }
            set
            {
                isOpenSetDateSettlementFilter = value;

                RaisePropertyChanged(() => IsOpenSetDateSettlementFilter);
            }
        }

        #endregion IsOpenSetDateSettlementFilter

        #region FinishSettlementDate

        /// <summary>
        /// Has no field of its own: it reads and writes AgentSettlements.DateTo. Setting it reloads
        /// the positions when the panel is open. It also becomes SettlementDateTo for a single
        /// MarkReadyToSettlement operation in StartOperation.
        /// </summary>
        public DateTime? FinishSettlementDate
        {
            get
            {
                return AgentSettlements.DateTo;
            }
            set
            {
                AgentSettlements.DateTo = value;

                RaisePropertyChanged(() => FinishSettlementDate);

                if (IsOpenAgentSettlement)
                {
                    ReloadAgentSettlements();
                }
            }
        }
        #endregion FinishSettlementDate

        #region IsOpenAgentsFilter

        private bool isOpenAgentsFilter = false;

        public bool IsOpenAgentsFilter
        {
            get { return isOpenAgentsFilter; }
            // This setter raises no notice. ShowAgentsFilter and CloseAgentsFilter write the field
            // directly and raise the notice themselves.
            set
            {
                isOpenAgentsFilter = value;
            }
        }

        #endregion IsOpenAgentsFilter

        #region agentsList        

        private RPointOfServiceCollection agentsList;

        public RPointOfServiceCollection AgentsList
        {
            get
            {
                // Loaded once on first read, with every kind of agent included.
                if (agentsList == null)
                {
                    agentsList = RPointOfServiceCollection.GetProviderAgentsCollectionBySystemName
                        ("PayServer", KindOfLoadAgentType.All);                     
                }

                return agentsList;
            }
        }

        #endregion AgentsList

        #region SettlementDateFrom

        private DateTime? settlementDateFrom;

        public DateTime? SettlementDateFrom
        {
            get
            {
                return settlementDateFrom;
            }
            // Also raises HasSettlementDate, which decides whether the batch make commands go
            // through remake-by-date.
            set
            {
                settlementDateFrom = value;

                RaisePropertyChanged(() => SettlementDateFrom);
                RaisePropertyChanged(() => HasSettlementDate);
            }
        }

        #endregion SettlementDateFrom

        #region SettlementDateTo

        private DateTime? settlementDateTo;

        public DateTime? SettlementDateTo
        {
            get
            {
                return settlementDateTo;
            }
            set
            {
                settlementDateTo = value;

                RaisePropertyChanged(() => SettlementDateTo);
                RaisePropertyChanged(() => HasSettlementDate);
            }
        }

        #endregion SettlementDateTo

        #region HasSettlementDate

        /// <summary>
        /// True if either bound is set. For example, From set and To null still gives true, and the
        /// batch make commands then run the remake-by-date operation.
        /// </summary>
        public bool HasSettlementDate
        {
            get
            {
                return SettlementDateFrom.HasValue || SettlementDateTo.HasValue;
            }
        }

        #endregion HasSettlementDate

        #region statredActivites

        /// <summary>
        /// Holds the activities that StartOperation starts for most modes, so that their
        /// termination triggers a reload.
        /// </summary>
        private RStartedActivites statredActivites;

        #endregion

        #region PrintBankOrderCommand

        public bool CanPrintAgentBankOrder
        {
            get
            {
                // Bank-order printing is batch-level, so it also requires the positions panel to
                // be closed.
                return CanPrintBankOrder() && !IsOpenAgentSettlement;
            }
        }
        #endregion PrintBankOrderCommand

        #endregion Members

        #region Services

        /// <summary>
        /// Runs once when the screen initialises. The message box service must resolve before
        /// StartOperation can ask for confirmation.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            try
            {
                messageboxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
            }
            catch (ResolutionFailedException ex)
            {
                // Records error U0001 with the requested type name, then terminates the activity.
                ScriptState.AddError("U0001", ex.RequestedTypeName);
                Activity.Terminate();
            }

            // Runs the ready-to-settlement service for the operational date ODDT in its own
            // transaction each time the screen initialises.
            RMakeJ21ReadyToSettlementByTymeService serviceAdapter = new RMakeJ21ReadyToSettlementByTymeService(ScriptState.ODDT);

            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    saveProvider.BeginTransaction(ScriptState);
                    serviceAdapter.Execute(saveProvider);
                    saveProvider.Commit();
                }
                catch (RGeneralException ex)
                {
                    // A failed run is rolled back and its errors are shown. The screen itself
                    // stays open.
                    saveProvider.Rollback();
                    REnvironment.Current.ValidateResultForm.ShowErrors((IErrorCollection)ex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    saveProvider.Rollback();
                    // Exceptions other than RGeneralException are wrapped in one, so the same
                    // error form can display them.
                    REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
                }
            }
        }

        #endregion Services

        #region Methods

        /// <summary>
        /// Called with true on a mode change, which resets the filter, and with false on filter
        /// accept, manual reload or the end of an activity, which keeps the filter. With no mode
        /// selected, only the two notices are raised.
        /// </summary>
        private void ReloadAgents(bool clearFilter)
        {         
            // Agents is created once and reused, which keeps AgentsView bound to it.
            if (agents == null)
            {
                agents = new AgentSettlementInfoCollection();
            }



            if (SelectedWorkMode != null)
            {                
                if (clearFilter)
                {
                    // clear Agents
                    Agents.Agents.Clear();

                    // These are the defaults: not excluding the selected agents, empty currency,
                    // operational date, the ID 0 settlement mode, no rules, and empty settlement
                    // bank and agent bank.
                    Agents.ExceptSelectedAgentsFlag = false;
                    Agents.SettlementCurrency = RCurrency.Empty;
                    Agents.SettlementDate = ScriptState.ODDT;
                    // This also moves the positions' DateTo to the operational date, and reloads
                    // the positions if the panel is open.
                    FinishSettlementDate = Agents.SettlementDate;
                    Agents.AgentSettlementMode = AgentSettlementModeCollection[1];

                    // clear SelectedSettlementRules
                    Agents.SettlementRules.Clear();
                    // Both rule lists are cleared, so the filter dialog and the loaded filter
                    // agree.
                    SelectedSettlementRules.Clear();

                    Agents.SettlementBank = RDepartment.Empty;
                    Agents.AgentBank = RBank.Empty;
                }

                // set ExportFHTPList
                Agents.ExportFHTPList = exportFHTPList;

                // The previous entries are dropped before Load runs with the new WorkMode.
                Agents.Clear();
                Agents.WorkMode = SelectedWorkMode.ID;
                Agents.Load();
            }

            RaisePropertyChanged("CanMakeAgentSettlement");
            RaisePropertyChanged("CanMakeAgentExport");
        }

        /// <summary>
        /// Without a selected agent, nothing is loaded and the collection keeps what it held.
        /// SelectedWorkMode must be set, because its ID is cast below.
        /// </summary>
        private void ReloadAgentSettlements()
        {
            if (agentSettlements == null)
            {
                agentSettlements = new RSettlementPositionCollection(null, null, null, null);
            }

            if (selectedAgent != null)
            {
                // The agreement is built from the selected agent's AgreeID.
                agentSettlements.Agree = new RLegalAgree(selectedAgent.AgreeID, 109);
                // Only positions in the states chosen for the current mode are loaded.
                agentSettlements.States = availableSettlementStates;

                WorkModeType mode = (WorkModeType)SelectedWorkMode.ID;

                // For example, mode 2 (Export) gives ForExport, and every other mode, such as 1 or
                // 3, gives Normal.
                agentSettlements.ReadingMode = (mode == WorkModeType.Export) ? RSettlementPositionCollection.ReadingModeType.ForExport : RSettlementPositionCollection.ReadingModeType.Normal;

                // The export list is applied only to export reads. Normal reads get an empty
                // string, so a list from an earlier export read does not carry over.
                agentSettlements.ExportFHTPList = (agentSettlements.ReadingMode == RSettlementPositionCollection.ReadingModeType.ForExport) ? exportFHTPList : string.Empty;

                agentSettlements.Load();

                RaisePropertyChanged("CanRemakeSingleSettlementByDate");
            }
        }

        /// <summary>
        /// Requires SelectedWorkMode to be set. Each mode maps to state IDs: MakeSettlement to 1,
        /// MarkReadyToSettlement to 0, Export to 2, DeleteSettlement to 2 or 3. These four modes
        /// are exactly the ones WorkModeCollection offers.
        /// </summary>
        private void ReloadAvailableSettlementStates()
        {
            if (availableSettlementStates == null)
            {
                availableSettlementStates = new QUARATOR.TypeManager.RStateCollection();
            }

            WorkModeType mode = (WorkModeType)SelectedWorkMode.ID;

            List<IState> allStates = null;

            if (mode == WorkModeType.MakeSettlement)
            {
                IEnumerable<IState> findResult = SettlementStates.Where(entry => entry.ApplicationStateID == 1);
                allStates = new List<IState>(findResult);
            }
            else if (mode == WorkModeType.MarkReadyToSettlement)
            {
                IEnumerable<IState> findResult = SettlementStates.Where(entry => entry.ApplicationStateID == 0);
                allStates = new List<IState>(findResult);
            }
            else if (mode == WorkModeType.Export)
            {
                IEnumerable<IState> findResult = SettlementStates.Where(entry => entry.ApplicationStateID == 2);
                allStates = new List<IState>(findResult);
            }
            else if (mode == WorkModeType.DeleteSettlement)
            {
                // Deletion accepts two states. For example, positions in states 1, 2 and 3 would
                // leave only those in 2 and 3 in the list.
                IEnumerable<IState> findResult = SettlementStates.Where(entry => entry.ApplicationStateID == 2 || entry.ApplicationStateID == 3);
                allStates = new List<IState>(findResult);
            }

            if (allStates != null)
            {
                // The matching states are copied into a typed IState array, which is the form the
                // bound property exposes.
                Array itemsArray = Array.CreateInstance(typeof(IState), allStates.Count);
                ((System.Collections.ICollection)allStates).CopyTo(itemsArray, 0);
                _availableSettlementStates = itemsArray;

                // The filter collection is rebuilt to match the array, so the load filter and the
                // view show the same states.
                availableSettlementStates.Clear();

                foreach (IState entry in _availableSettlementStates)
                {
                    availableSettlementStates.Add(entry);
                }

                RaisePropertyChanged(() => AvailableSettlementStates);
            }
            else
            {
                // A mode without a branch gets an empty array and raises no notice.
                _availableSettlementStates = Array.CreateInstance(typeof(IState), 0);
            }
        }

        /// <summary>
        /// The flag is set first, so the agent-level commands are disabled. The states for the mode
        /// are then computed before the load that uses them as a filter.
        /// </summary>
        private void ShowAgentSettlement()
        {
            IsOpenAgentSettlement = true;

            ReloadAvailableSettlementStates();

            ReloadAgentSettlements();

            RaisePropertyChanged(() => SelectedAgent);
            RaisePropertyChanged(() => CanMakeAgentSettlement);
            RaisePropertyChanged(() => CanMakeAgentExport);
            RaisePropertyChanged(() => CanPrintAgentBankOrder);
        }

        private bool CanShowAgentSettlement()
        {
            return (SelectedAgent != null);
        }

        /// <summary>
        /// Closing leaves the loaded positions in place. The next open reloads them with fresh
        /// states.
        /// </summary>
        private void CloseAgentSettlement()
        {
            IsOpenAgentSettlement = false;

            RaisePropertyChanged(() => CanMakeAgentSettlement);
            RaisePropertyChanged(() => CanMakeAgentExport);
            RaisePropertyChanged(() => CanPrintAgentBankOrder);
        }

        private bool CanCloseAgentSettlement()
        {
            return true;
        }

        /// <summary>
        /// Agents is raised as well, so the filter dialog rereads the current filter values held on
        /// it.
        /// </summary>
        private void ShowAgentsFilter()
        {
            isOpenAgentsFilter = true;

            RaisePropertyChanged(() => IsOpenAgentsFilter);
            RaisePropertyChanged(() => Agents);
        }

        private bool CanShowAgentsFilter()
        {
            // The filter edits the fields of Agents, which exist only after a mode has been
            // chosen.
            if(SelectedWorkMode != null)
            {
                return true;
            }

            return false;
        }

        private void CloseAgentsFilter()
        {
            isOpenAgentsFilter = false;

            RaisePropertyChanged(() => IsOpenAgentsFilter);
        }

        private bool CanCloseAgentsFilter()
        {
            return true;
        }

        /// <summary>
        /// Copies the chosen rules into Agents, reloads the agents with the filter kept, and then
        /// pushes the filter's settlement date into FinishSettlementDate, so the positions use the
        /// same upper date.
        /// </summary>
        private void AcceptAgentsFilter()
        {
            isOpenAgentsFilter = false;

            RaisePropertyChanged(() => IsOpenAgentsFilter);

            Agents.SettlementRules.Clear();

            foreach (RBusinessEvent entry in SelectedSettlementRules)
            {
                Agents.SettlementRules.Add(entry);
            }

            ReloadAgents(false);

            FinishSettlementDate = Agents.SettlementDate;
        }

        private bool CanAcceptAgentsFilter()
        {
            return true;
        }

        /// <summary>
        /// Reloads with the current filter values, without resetting them.
        /// </summary>
        private void ReloadAgentsFilter()
        {
            ReloadAgents(false);
        }

        private bool CanReloadAgentsFilter()
        {
            return true;
        }

        /// <summary>
        /// For example, a batch run with SettlementDateFrom set starts the remake-by-date operation
        /// and names MakeAndExport as its daughter. A single-position run, or a batch with no
        /// dates, starts MakeAndExport directly under the current mode.
        /// </summary>
        private void MakeSettlementAndExport(bool isSingleSettlement)
        {
            if (HasSettlementDate && !isSingleSettlement)
            {
                StartOperation(false, TypicalOperationSystemName.MigomSettlementRemakeSettlementByDate, WorkModeType.RemakeSettlementByDate, TypicalOperationSystemName.MigomSettlementMakeAndExportSettlement);
            }
            else
            {
                StartOperation(isSingleSettlement, TypicalOperationSystemName.MigomSettlementMakeAndExportSettlement, (WorkModeType)SelectedWorkMode.ID);
            }
        }

        /// <summary>
        /// Same routing as MakeSettlementAndExport, but the daughter operation is MakeSettlement.
        /// </summary>
        private void MakeSettlement(bool isSingleSettlement)
        {
            if (HasSettlementDate && !isSingleSettlement)
            {
                StartOperation(false, TypicalOperationSystemName.MigomSettlementRemakeSettlementByDate, WorkModeType.RemakeSettlementByDate, TypicalOperationSystemName.MigomSettlementMakeSettlement);
            }
            else
            {
                StartOperation(isSingleSettlement, TypicalOperationSystemName.MigomSettlementMakeSettlement, (WorkModeType)SelectedWorkMode.ID);
            }
        }

        /// <summary>
        /// Export never goes through remake-by-date, whatever dates are set.
        /// </summary>
        private void MakeExport(bool isSingleSettlement)
        {
            StartOperation(isSingleSettlement, TypicalOperationSystemName.MigomSettlementExport, (WorkModeType)SelectedWorkMode.ID);
        }

        /// <summary>
        /// Always acts on the selected position. In StartOperation, this mode also passes
        /// FinishSettlementDate as the upper date.
        /// </summary>
        private void SetReadyToSettlementState()
        {
            StartOperation(true, TypicalOperationSystemName.MigomSettlementMarkReadyToSettlement, (WorkModeType)SelectedWorkMode.ID);
        }

        private void DeleteSettlement()
        {
            StartOperation(true, TypicalOperationSystemName.MigomSettlementDelete, (WorkModeType)SelectedWorkMode.ID);
        }

        /// <summary>
        /// Agent modes are switched only when StartOperation returns true, that is, when the user
        /// confirmed and the data was committed. ActivateAgentSettlement uses the same mode value:
        /// only the operation name differs.
        /// </summary>
        private void StopAgentSettlement()
        {
            if (StartOperation(true, TypicalOperationSystemName.MigomSettlementStopAgentSettlement, WorkModeType.StopAgentSettlement))
            {
                foreach (AgentSettlementInfo entry in SelectedAgents)
                {
                    entry.SettlementMode = AgentSettlementInfo.AgentSettlementModeType.Stopped;
                }
            }
        }

        private void ActivateAgentSettlement()
        {
            if (StartOperation(true, TypicalOperationSystemName.MigomSettlementActivateAgentSettlement, WorkModeType.StopAgentSettlement))
            {
                foreach (AgentSettlementInfo entry in SelectedAgents)
                {
                    entry.SettlementMode = AgentSettlementInfo.AgentSettlementModeType.Normal;
                }
            }
        }

        /// <summary>
        /// This mode skips confirmation, and its activity is not tracked.
        /// </summary>
        private void ShowPaymentsInSettlement()
        {
            StartOperation(true, TypicalOperationSystemName.MigomSettlementShowPaymentsInSettlement, WorkModeType.ShowPaymentsInSettlement);
        }

        /// <summary>
        /// Both union directions use the UnionSettlement mode. Only the operation name tells them
        /// apart.
        /// </summary>
        private void UnionWithUpPositionSettlement()
        {
            StartOperation(true, TypicalOperationSystemName.MigomSettlementUnionSettlementSettlement, WorkModeType.UnionSettlement);
        }

        private void UnionWithDownPositionSettlement()
        {
            StartOperation(true, TypicalOperationSystemName.MigomSettlementUnionWithDownPositionSettlemen, WorkModeType.UnionSettlement);
        }

        private void SplitPositionSettlement()
        {
            StartOperation(true, TypicalOperationSystemName.MigomSettlementSplitPositionSettlement, WorkModeType.SplitSettlement);
        }

        private void RemakeSettlementByDate(bool isSingleSettlementOperation)
        {
            StartOperation(isSingleSettlementOperation, TypicalOperationSystemName.MigomSettlementRemakeSettlementByDate, WorkModeType.RemakeSettlementByDate);
        }

        /// <summary>
        /// Runs as a batch over every listed agent, and its activity is not tracked.
        /// </summary>
        private void PrintBankOrder()
        {
            StartOperation(false, TypicalOperationSystemName.MigomSettlementBankOrder, WorkModeType.PrintBankOrder);
        }

        /// <summary>
        /// Compares raw IDs: 1 is MakeSettlement. An empty agent list disables the command.
        /// </summary>
        private bool CanMakeSettlement()
        {
            return SelectedWorkMode != null && Agents != null && SelectedWorkMode.ID == 1 && Agents.Count > 0;
        }

        private bool CanMakeExport()
        {
            return SelectedWorkMode != null && Agents != null && SelectedWorkMode.ID == 2 && Agents.Count > 0;
        }

        /// <summary>
        /// Enabled in modes 2 (Export) and 3 (DeleteSettlement), and only when at least one agent
        /// is listed.
        /// </summary>
        private bool CanPrintBankOrder()
        {
            if (SelectedWorkMode != null && Agents != null)
            {
                if (SelectedWorkMode.ID == 2 || SelectedWorkMode.ID == 3)
                {
                    return Agents.Count > 0;
                }
            }

            return false;
        }

        /// <summary>
        /// Each single-position check pairs a mode ID with the state ID the position must have:
        /// mode 1 with state 1, mode 2 with state 2, mode 4 with state 0.
        /// </summary>
        private bool CanMakeSingleSettlement()
        {
            return SelectedWorkMode != null && SelectedSettlement != null && SelectedWorkMode.ID == 1 && SelectedSettlement.State.ApplicationStateID == 1;
        }

        private bool CanMakeSingleExport()
        {
            return SelectedWorkMode != null && SelectedSettlement != null && SelectedWorkMode.ID == 2 && SelectedSettlement.State.ApplicationStateID == 2;
        }

        private bool CanSetReadyToSettlementState()
        {
            return SelectedWorkMode != null && SelectedSettlement != null && SelectedWorkMode.ID == 4 && SelectedSettlement.State.ApplicationStateID == 0;
        }

        private bool CanDeleteSettlement()
        {
            // Deletion needs mode 3, a position in state 2 or 3, and a position type with ID 0.
            return SelectedWorkMode != null && SelectedSettlement != null && SelectedWorkMode.ID == 3 && (SelectedSettlement.State.ApplicationStateID == 2 || SelectedSettlement.State.ApplicationStateID == 3) && SelectedSettlement.SettlementPositionType.ID == 0;
        }

        /// <summary>
        /// The prepare service is built from SelectedAgent, so this check also guards that it is
        /// non-null.
        /// </summary>
        private bool CanStopAgentSettlement()
        {
            return SelectedAgent != null && SelectedAgent.SettlementMode == AgentSettlementInfo.AgentSettlementModeType.Normal;
        }

        private bool CanActivateAgentSettlement()
        {
            return SelectedAgent != null && SelectedAgent.SettlementMode == AgentSettlementInfo.AgentSettlementModeType.Stopped;
        }

        private bool CanShowPaymentsInSettlement()
        {
            return SelectedSettlement != null;
        }

        /// <summary>
        /// True if another position in state 1 has the same or an earlier MinDateOfPayment. For
        /// example, with state-1 positions dated the 1st, 3rd and 5th and the 3rd selected, the 1st
        /// qualifies. If the 1st is selected, nothing qualifies.
        /// </summary>
        private bool CanUnionWithUpPositionSettlemen()
        {
            bool result = false;

            if (SelectedSettlement != null && SelectedSettlement.State.ApplicationStateID == 1)
            {
                IEnumerable<RSettlementPosition> findResult = AgentSettlements.Where(delegate(RSettlementPosition entry)
                {
                    if (entry.State.ApplicationStateID == 1 && entry.MinDateOfPayment <= SelectedSettlement.MinDateOfPayment)
                    {
                        // The selected position itself is excluded by ID. Another position with an
                        // equal date qualifies in both directions.
                        return entry.ID != SelectedSettlement.ID;
                    }
                    return false;
                });

                if (findResult.Count() > 0)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// The mirror of the upward check: it looks for another state-1 position with the same or a
        /// later MinDateOfPayment.
        /// </summary>
        private bool CanUnionWithDownPositionSettlemen()
        {
            bool result = false;

            if (SelectedSettlement != null && SelectedSettlement.State.ApplicationStateID == 1)
            {
                IEnumerable<RSettlementPosition> findResult = AgentSettlements.Where(delegate(RSettlementPosition entry)
                {
                    if (entry.State.ApplicationStateID == 1 && entry.MinDateOfPayment >= SelectedSettlement.MinDateOfPayment)
                    {
                        return entry.ID != SelectedSettlement.ID;
                    }
                    return false;
                });

                if (findResult.Count() > 0)
                {
                    result = true;
                }
            }

            return result;
        }

        private bool CanSplitSettlement()
        {
            return SelectedSettlement != null && SelectedSettlement.State.ApplicationStateID == 1;
        }

        /// <summary>
        /// Only the single-position case can be true. It holds as soon as any loaded position is in
        /// state 1, and the scan stops at the first one found.
        /// </summary>
        private bool CanRemakeSettlementByDate(bool isSingleSettlementOperation)
        {
            bool result = false;

            if (isSingleSettlementOperation)
            {
                for (int i = 0; i < AgentSettlements.Count; i++)
                {
                    if (AgentSettlements[i].State.ApplicationStateID == 1)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The selection is copied first, so the agents removed are fixed before Agents starts to
        /// change.
        /// </summary>
        private void DeleteSelectedAgents()
        {
            AgentSettlementInfoCollection deleteAgent = new AgentSettlementInfoCollection();

            foreach (AgentSettlementInfo entry in SelectedAgents)
            {
                deleteAgent.Add(entry);
            }

            foreach (AgentSettlementInfo entry in deleteAgent)
            {
                Agents.Remove(entry);
            }
        }

        /// <summary>
        /// Agents to remove are collected first, rather than removed inside the loop over Agents,
        /// which would change the collection being enumerated.
        /// </summary>
        private void DeleteOthersSelectedAgents()
        {
            AgentSettlementInfoCollection deleteAgent = new AgentSettlementInfoCollection();

            foreach (AgentSettlementInfo entryInAgent in Agents)
            {               
                if (SelectedAgents.IndexOf(entryInAgent) == -1)
                {
                    deleteAgent.Add(entryInAgent);
                }
            }

            foreach (AgentSettlementInfo entry in deleteAgent)
            {
                Agents.Remove(entry);
            }
        }

        private bool CanDeleteSelectedAgents()
        {
            return SelectedAgents.Count > 0;
        }

        private bool CanDeleteOthersSelectedAgents()
        {
            // For example, with 5 agents listed and 2 selected this is true. With all 5 selected
            // there is nothing else to remove.
            return SelectedAgents.Count > 0 && Agents.Count > SelectedAgents.Count;
        }

        private void ShowSetDateSettlementFilter()
        {
            IsOpenSetDateSettlementFilter = true;
        }

        private void CloseSetDateSettlementFilter()
        {
            IsOpenSetDateSettlementFilter = false;
        }

        /// <summary>
        /// Disposing the tracker stops further reload callbacks after the screen closes.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();

            if (statredActivites != null)
            {
                statredActivites.Dispose();
            }
        }

        #endregion Methods

        #region Events

        #region OnTerminatedActivity

        /// <summary>
        /// Reloads whichever panel is showing, so the results of a finished operation appear.
        /// </summary>
        private void OnTerminatedActivity(IActivity activity)
        {
            if (IsOpenAgentSettlement)
            {
                ReloadAgentSettlements();
            }
            else
            {
                ReloadAgents(false);
            }
        }

        #endregion OnTerminatedActivity

        #region AgentSelectionChanged

        /// <summary>
        /// The view passes its selected items as a list, and anything else is ignored. Each item is
        /// cast to AgentSettlementInfo, so an item of another type throws.
        /// </summary>
        private void AgentSelectionChanged(object obj)
        {
            System.Collections.IList list = obj as System.Collections.IList;

            if (list != null)
            {
                SelectedAgents.Clear();

                foreach (object entry in list)
                {
                    SelectedAgents.Add((AgentSettlementInfo)entry);
                }
            }
        }
        #endregion AgentSelectionChanged

        #endregion Events

        #region StartOperation

        /// <summary>
        /// The overload without a daughter passes Empty, so no daughter operation is attached.
        /// </summary>
        private bool StartOperation(bool isSingleSettlementOperation, TypicalOperationSystemName operationName, WorkModeType mode)
        {
            return StartOperation(isSingleSettlementOperation, operationName, mode, TypicalOperationSystemName.Empty);
        }

        /// <summary>
        /// Runs one bank operation end to end: asks the user to confirm (except for
        /// ShowPaymentsInSettlement), then in one transaction creates the bank operation and runs
        /// the prepare service for the agents or the position, commits, and only after commit
        /// executes the bank operation. Returns true when the user confirmed and the transaction
        /// was committed, so callers that act on the result (StopAgentSettlement,
        /// ActivateAgentSettlement) update agent modes only after a successful save.
        /// </summary>
        private bool StartOperation(bool isSingleSettlementOperation, TypicalOperationSystemName operationName, WorkModeType mode, TypicalOperationSystemName daughterOperationName)
        {
            bool result = false;

            ITypicalOperation operation = null;

            try
            {
                // The operation is looked up before the prompt so its name can be shown. If the
                // lookup fails, the error is shown, result stays false and nothing is created.
                operation = RTypicalOperation.GetOperation(operationName);


                if (mode != WorkModeType.ShowPaymentsInSettlement)
                {
                    // Any answer other than Yes leaves result false, and the transaction below is
                    // skipped.
                    result = messageboxService.Show(string.Format("Запустить операцию '{0}'?", operation.Name), "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Warning) == MessageBoxServiceResult.Yes;
                }
                else
                {
                    result = true;
                }
            }
            catch (RGeneralException ex)
            {
                REnvironment.Current.ValidateResultForm.ShowErrors((IErrorCollection)ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
            }

            if (result)
            {
                RAgentSettlementPrepareService serviceAdapter = null;
                // Tells a failure before the commit, which returns false, from one after it, which
                // returns true.
                bool committed = false;

                using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        saveProvider.BeginTransaction(ScriptState);

                        RNamedNullableValueListBase createPayableAndExportDocumentPaymentOrderPO = null;
                        // Only this mode passes parameters to the new operation: a single named
                        // value of zero. All other modes pass null.
                        if (mode == WorkModeType.ShowPaymentsInSettlement)
                        {
                            createPayableAndExportDocumentPaymentOrderPO = new RNamedNullableValueList();
                            RNamedNullableValue nvpair = new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(decimal.Zero));
                            createPayableAndExportDocumentPaymentOrderPO.Add(nvpair);
                        }

                        // Created inside the transaction from the script state's user,
                        // workstation, department and operational date, so a later failure rolls
                        // it back too.
                        IBankOperation bankOperation = OperationEngineHelper.CreateBankOperation(
                            saveProvider,
                            operation,
                            null,
                            null,
                            createPayableAndExportDocumentPaymentOrderPO,
                            ScriptState.User,
                            ScriptState.Workstation,
                            ScriptState.Department,
                            ScriptState.ODDT);

                        if (mode == WorkModeType.StopAgentSettlement)
                        {
                            // One service instance is reused, and its Agent is swapped for each
                            // selected agent before every Execute. The constructor reads
                            // SelectedAgent, which the Stop and Activate checks ensure is set.
                            serviceAdapter = new RAgentSettlementPrepareService(bankOperation.ID, decimal.Zero, mode, new RPointOfService(SelectedAgent.ID));

                            foreach (AgentSettlementInfo entry in SelectedAgents)
                            {
                                serviceAdapter.Agent = new RPointOfService(entry.ID);
                                serviceAdapter.Execute(saveProvider);
                            }
                        }
                        else
                        {
                            if (isSingleSettlementOperation)
                            {
                                // Single operations act on SelectedSettlement alone.
                                serviceAdapter = new RAgentSettlementPrepareService(bankOperation.ID, decimal.Zero, mode, SelectedSettlement);

                                if (mode == WorkModeType.MarkReadyToSettlement)
                                {
                                    serviceAdapter.SettlementDateTo = FinishSettlementDate;
                                }

                                serviceAdapter.Execute(saveProvider);
                            }
                            else
                            {
                                // Batch operations run once for every agent in Agents, not just
                                // the selected ones. Trimming the list with the delete-agent
                                // commands therefore narrows the batch.
                                serviceAdapter = new RAgentSettlementPrepareService(bankOperation.ID, decimal.Zero, mode);

                                // A daughter operation and the date range are attached only when
                                // remake-by-date is reached from a make command with dates set.
                                // RemakeSettlementByDateCommand passes Empty, so neither is set.
                                if (mode == WorkModeType.RemakeSettlementByDate && daughterOperationName != TypicalOperationSystemName.Empty)
                                {
                                    serviceAdapter.DaughterTypicalOperation = RTypicalOperation.GetOperation(daughterOperationName);
                                    serviceAdapter.SettlementDateFrom = SettlementDateFrom;
                                    serviceAdapter.SettlementDateTo = SettlementDateTo;
                                }

                                foreach (AgentSettlementInfo entry in Agents)
                                {
                                    serviceAdapter.AgentSettlement = entry;
                                    serviceAdapter.Execute(saveProvider);
                                }
                            }
                        }

                        // Any exception before this point rolls back everything, including the
                        // created bank operation.
                        saveProvider.Commit();
                        committed = true;

                        // Runs only after the commit. If it fails, the saved data stays and result
                        // remains true.
                        IActivity activity = OperationEngineHelper.ExecuteBankOperation(bankOperation);

                        // Only tracked activities trigger OnTerminatedActivity. Stop or activate,
                        // show payments and bank-order printing are left untracked.
                        if (mode != WorkModeType.StopAgentSettlement
                            && mode != WorkModeType.ShowPaymentsInSettlement
                            && mode != WorkModeType.PrintBankOrder)
                        {
                            statredActivites.Add(activity);
                        }
                    }
                    catch (RGeneralException ex)
                    {
                        // For example, a failure inside Execute returns false, while a failure in
                        // ExecuteBankOperation after the commit returns true.
                        result = committed;

                        // The transaction is still active only if the failure happened before the
                        // commit.
                        if (saveProvider.IsTransactionActive)
                        {
                            saveProvider.Rollback();
                        }

                        REnvironment.Current.ValidateResultForm.ShowErrors((IErrorCollection)ex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        result = committed;

                        if (saveProvider.IsTransactionActive)
                        {
                            saveProvider.Rollback();
                        }

                        REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
                    }
                }
            }

            return result;
        }
        #endregion StartOperation

        #region Commands

        /// <summary>
        /// Every getter returns a new command that pairs an action with its check. The check runs
        /// each time the view asks whether the command can execute.
        /// </summary>
        public ICommand ShowAgentSettlementCommand
        {
            get
            {
                return new RDelegateCommand(() => ShowAgentSettlement(), () => CanShowAgentSettlement());
            }
        }

        public ICommand CloseAgentSettlementCommand
        {
            get
            {
                return new RDelegateCommand(() => CloseAgentSettlement(), () => CanCloseAgentSettlement());
            }
        }

        public ICommand OpenAgentsFilterCommand
        {
            get
            {
                return new RDelegateCommand(() => ShowAgentsFilter(), () => CanShowAgentsFilter());
            }
        }

        public ICommand CloseAgentsFilterCommand
        {
            get
            {
                return new RDelegateCommand(() => CloseAgentsFilter(), () => CanCloseAgentsFilter());
            }
        }

        public ICommand AcceptAgentsFilterCommand
        {
            get
            {
                return new RDelegateCommand(() => AcceptAgentsFilter(), () => CanAcceptAgentsFilter());
            }
        }

        public ICommand ReloadAgentsFilterCommand
        {
            get
            {
                return new RDelegateCommand(() => ReloadAgentsFilter(), () => CanReloadAgentsFilter());
            }
        }

        public ICommand MakeSettlementAndExportCommand
        {
            get
            {
                // Make-and-export shares the availability check of MakeSettlement, which requires
                // mode 1.
                return new RDelegateCommand(() => MakeSettlementAndExport(false), () => CanMakeSettlement());
            }
        }

        public ICommand MakeSettlementCommand
        {
            get
            {
                return new RDelegateCommand(() => MakeSettlement(false), () => CanMakeSettlement());
            }
        }

        public ICommand MakeExportCommand
        {
            get
            {
                return new RDelegateCommand(() => MakeExport(false), () => CanMakeExport());
            }
        }

        public ICommand StopAgentSettlementCommand
        {
            get
            {
                return new RDelegateCommand(() => StopAgentSettlement(), () => CanStopAgentSettlement());
            }
        }

        public ICommand ActivateAgentSettlementCommand
        {
            get
            {
                return new RDelegateCommand(() => ActivateAgentSettlement(), () => CanActivateAgentSettlement());
            }
        }

        public ICommand MakeSingleSettlementAndExportCommand
        {
            get
            {
                // The single-position forms pass true, so they act on SelectedSettlement and never
                // go through remake-by-date.
                return new RDelegateCommand(() => MakeSettlementAndExport(true), () => CanMakeSingleSettlement());
            }
        }

        public ICommand MakeSingleSettlementCommand
        {
            get
            {
                return new RDelegateCommand(() => MakeSettlement(true), () => CanMakeSingleSettlement());
            }
        }

        public ICommand MakeSingleExportCommand
        {
            get
            {
                return new RDelegateCommand(() => MakeExport(true), () => CanMakeSingleExport());
            }
        }

        public ICommand SetReadyToSettlementStateCommand
        {
            get
            {
                return new RDelegateCommand(() => SetReadyToSettlementState(), () => CanSetReadyToSettlementState());
            }
        }

        public ICommand DeleteSettlementCommand
        {
            get
            {
                return new RDelegateCommand(() => DeleteSettlement(), () => CanDeleteSettlement());
            }
        }

        public ICommand ShowPaymentsInSettlementCommand
        {
            get
            {
                return new RDelegateCommand(() => ShowPaymentsInSettlement(), () => CanShowPaymentsInSettlement());
            }
        }

        public ICommand UnionUppPositionSettlementCommand
        {
            get
            {
                return new RDelegateCommand(() => UnionWithUpPositionSettlement(), () => CanUnionWithUpPositionSettlemen());
            }
        }

        public ICommand UnionDownPositionSettlementCommand
        {
            get
            {
                return new RDelegateCommand(() => UnionWithDownPositionSettlement(), () => CanUnionWithDownPositionSettlemen());
            }
        }

        public ICommand SplitPositionSettlementCommand
        {
            get
            {
                return new RDelegateCommand(() => SplitPositionSettlement(), () => CanSplitSettlement());
            }
        }

        public ICommand ReloadAgentSettlementCommand
        {
            get
            {
                // Has no availability check. Without a selected agent, the reload does nothing.
                return new RDelegateCommand(() => ReloadAgentSettlements());
            }
        }

        public ICommand RemakeSingleSettlementByDateCommand
        {
            get
            {
                return new RDelegateCommand(() => RemakeSettlementByDate(true), () => CanRemakeSettlementByDate(true));
            }
        }

        public ICommand AgentSelectedChangedCommand
        {
            get
            {
                // Receives the view's current selection list as its parameter.
                return new RDelegateCommand((object p) => AgentSelectionChanged(p));
            }
        }

        public ICommand DeleteSelectedAgentsCommand
        {
            get
            {
                return new RDelegateCommand(() => DeleteSelectedAgents(), () => CanDeleteSelectedAgents());
            }
        }

        public ICommand DeleteOthersSelectedAgentsCommand
        {
            get
            {
                return new RDelegateCommand(() => DeleteOthersSelectedAgents(), () => CanDeleteOthersSelectedAgents());
            }
        }

        public ICommand RemakeSettlementByDateCommand
        {
            get
            {
                // Has no availability check. It runs the batch remake without a daughter operation
                // or a date range.
                return new RDelegateCommand(() => RemakeSettlementByDate(false));
            }
        }

        public ICommand OpenSetDateSettlementCommand
        {
            get
            {
                // The date filter can be opened only when batch settlement is possible, meaning
                // mode 1 with listed agents.
                return new RDelegateCommand(() => ShowSetDateSettlementFilter(), () => CanMakeSettlement());
            }
        }

        public ICommand CloseSetDateSettlementCommand
        {
            get
            {
                return new RDelegateCommand(() => CloseSetDateSettlementFilter());
            }
        }

        public ICommand PrintBankOrderCommand
        {
            get
            {
                // Checks CanPrintBankOrder directly, so unlike CanPrintAgentBankOrder it does not
                // depend on the positions panel being closed.
                return new RDelegateCommand(() => PrintBankOrder(), () => CanPrintBankOrder());
            }
        }

        #endregion Commands
    }
}
