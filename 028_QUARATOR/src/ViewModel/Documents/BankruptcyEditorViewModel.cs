/*
 * Edits a bankruptcy case record: it wraps an RBankruptcyCase, exposes its limit, court decision,
 * bankrupt and manager for binding, and saves or deletes it when OK is confirmed. The constructor
 * builds the case and, in Create mode, turns it into a new record; OnInitialize then caches the
 * natural-client type and the two typical operations whose rights enable the select-bankrupt and
 * add-manager commands. Those commands start a service bank operation and record which one was
 * started. OnChildModalActivityTerminate uses that record to put the returned natural person into
 * either the bankrupt or the manager slot. Changing the limit amount or the over-limit flag reruns
 * a check that needs one of the two, and the stop-list report is loaded on first access only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Input;

using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ReportGeneration;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Client;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Money;
using QUARATOR.Business.Document;
using QUARATOR.BusinessFactory;

namespace QUARATOR.ViewModel.Documents
{
    /// <summary>
    /// Editable phase view model over one bankruptcy case; the mode passed to the constructor
    /// decides whether OK saves, deletes or does nothing.
    /// </summary>
    public class BankruptcyEditorViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// The case being edited; the constructor sets it and later code reads it without null
        /// checks.
        /// </summary>
        private RBankruptcyCase m_BankruptcyCase;
       

        private IType m_DebtorType;
        private decimal? m_PresetDebtorTypeID;

        /// <summary>
        /// Natural-client metadata type cached in OnInitialize and used as the default debtor type.
        /// </summary>
        private IType m_NaturalClientType;


        #region конструкторы
        public BankruptcyEditorViewModel(IActivity activity, decimal bankruptcyCaseID, ViewModelEditMode editMode)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
            // The case is always built from the given ID, even in Create mode, so an existing ID
            // combined with Create starts from that case before it is reset below.
            RBankruptcyCase bankruptcyCase = new RBankruptcyCase(bankruptcyCaseID);
            BankruptcyCase = bankruptcyCase;
            EditMode = editMode;
            if (bankruptcyCaseID > 0 && editMode == ViewModelEditMode.Create)
            {
                EditMode = ViewModelEditMode.Create;
            }
            if (EditMode == ViewModelEditMode.Create)
            {
                // Create mode marks the case New and sets its ID to 0, and takes the publish date
                // from ScriptState.ODDT, whatever ID was passed in.
                BankruptcyCase.New = true;
                BankruptcyCase.ID = 0;
                BankruptcyCase.PublishDate = ScriptState.ODDT;
                // Only the first restriction of the bankruptcy category is taken; if there is
                // none, TypicalRestriction keeps the value it had after construction.
                IEnumerable<ITypicalRestriction> restrictions = Restrictions;
                if (restrictions != null)
                {
                    foreach (ITypicalRestriction restriction in restrictions)
                    {
                        BankruptcyCase.TypicalRestriction = restriction;
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// Fills the cached type, limit and operation fields before base.OnInitialize runs.
        /// </summary>
        protected override void OnInitialize()
        {
            //Тип должника по умолчанию - физическое лицо
            m_NaturalClientType = REnvironment.Current.SystemPreferences.
            MetadataManager.GetBusinessMetadataType(RObjectStandardTypes.NaturalClient);
            //задаем Тип дебитора
            DebtorType = m_NaturalClientType;

            // A new case starts with limit 0, so the setter's CheckBankruptcy finds an amount and
            // adds no missing-limit error.
            if (EditMode == ViewModelEditMode.Create)
                DebitTransactionLimitAmount = 0;

            // The operation and its HasRight are read once here; a later change of rights has no
            // effect until the view model is built again.
            m_SelectNaturalOperation = REnvironment.Current.SystemPreferences.
                TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.BankruptTable);
            // A missing operation counts as no right, so the select-bankrupt command stays
            // disabled.
            m_bSelectNaturalOperationHasRight = (m_SelectNaturalOperation != null) ? m_SelectNaturalOperation.HasRight : false;

            m_CreateNaturalOperation = REnvironment.Current.SystemPreferences.
                TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.NaturalClientCard);
            m_bCreateNaturalOperationHasRight = (m_CreateNaturalOperation != null) ? m_CreateNaturalOperation.HasRight : false;

            base.OnInitialize();
        }
        #endregion конструкторы       

        #region общие свойства
        public RBankruptcyCase BankruptcyCase
        {
            get { return m_BankruptcyCase; }
            private set
            {
                m_BankruptcyCase = value;
            }
        }
        public bool AddressIsEnabled
        {
            get { return false; }
            set { }
        }

        public IEnumerable<ITypicalRestriction> Restrictions
        {
            get
            {//Совокупность исключительно безакцептных ограничений (только тех что предназначены для обработки деб. инкассо)
                // Filters the system restriction collection to entries whose LimitCategory is the
                // bankruptcy-case category; the query is rebuilt on each read.
                return REnvironment.Current.SystemPreferences.TypicalRestrictionCollection.Where(restriction => (restriction.LimitCategory == TypicalRestricitonCategory.TypicalRestrictionForBankruptcyCase));
            }

        }
        public ICurrencyCollection Currencies
        {
            get { return REnvironment.Current.SystemPreferences.CurrencyServicingCollection; }
        }

        public bool CanEditCollectProperties
        {
            get
            {
                return true;
            }
        }

        public bool CanEditMainProperties
        {
            get
            {
                return true;
            }
        }
        #endregion общие свойства

        #region стоп-лист
        public bool HasStopListRecord
        {
            // Reading this triggers the one-time stop-list load; it is false when the load failed
            // or returned no rows.
            get { return BankruptcyCaseStopListView != null && BankruptcyCaseStopListView.SqlCollection != null && BankruptcyCaseStopListView.SqlCollection.Count > 0; }
        }

        /// <summary>
        /// Cached stop-list report; stays null after a failed load.
        /// </summary>
        private RReportContext bankruptcyCaseStopListView;
        /// <summary>
        /// Set after the first load attempt, so a failed load is not repeated.
        /// </summary>
        private bool tryGetBankruptcyCaseStopListView;

        public RReportContext BankruptcyCaseStopListView
        {
            get
            {
                if (bankruptcyCaseStopListView == null && !tryGetBankruptcyCaseStopListView)
                {
                    bankruptcyCaseStopListView = new RReportContext();
                    // The case ID is passed to the report as a DOID parameter; a new case in
                    // Create mode has ID 0, giving "DOID=0".
                    bankruptcyCaseStopListView.ParametersString = "DOID=" + Convert.ToInt64(BankruptcyCase.ID);
                    bankruptcyCaseStopListView.ReportName = "BankruptcyStopListRecortShortView";
                    bankruptcyCaseStopListView.ScriptState = ScriptState;

                    try
                    {
                        // Any exception from filling the report is swallowed and the cache is
                        // dropped, so the getter returns null and HasStopListRecord reads false.
                        bankruptcyCaseStopListView.FillCollection();
                    }
                    catch
                    {
                        bankruptcyCaseStopListView = null;
                    }

                    // The flag is set before the notification below; when bindings re-read
                    // HasStopListRecord, this getter then returns the cache instead of loading
                    // again.
                    tryGetBankruptcyCaseStopListView = true;

                    RaisePropertyChanged(() => HasStopListRecord);
                }
                return bankruptcyCaseStopListView;
            }
        }

        #endregion стоп-лист

        #region команды
        /// <summary>
        /// Delete mode removes the case and other modes except None save it; the base save always
        /// runs afterwards.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            if (EditMode != ViewModelEditMode.None)
            {
                if (EditMode == ViewModelEditMode.Delete)
                {
                    BankruptcyCase.Delete(provider);
                }
                else
                {
                    BankruptcyCase.Save(provider);             
                }
            }
            base.VirtOnSave(provider, okCommandParam);
        }

        /// <summary>
        /// On close, warnings only are cleared silently; if there is at least one error, the whole
        /// list is replaced by a single USER_CANCEL entry.
        /// </summary>
        protected override void OnCloseCommand()
        {
            if (ScriptState != null && ScriptState.ErrorCollection.Count > 0)
            {
                if (ScriptState.ErrorCollection.ContainsOnlyWarnings)
                {
                    ScriptState.ErrorCollection.Clear();
                }
                else
                {
                    ScriptState.ErrorCollection.Clear();
                    ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
                }
            }
            base.OnCloseCommand();
        }

        /// <summary>
        /// In Delete mode OK is enabled with no pending changes; other modes also need
        /// BankruptcyCase.NeedToSave.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand() && (EditMode == ViewModelEditMode.Delete || BankruptcyCase.NeedToSave);
        }

        #endregion команды
        #region манипуляции

        /// <summary>
        /// Тип должника
        /// </summary>
        public IType DebtorType
        {
            get { return m_DebtorType; }
            set
            {
                m_DebtorType = value;
            }
        }

        /// <summary>
        /// Writing the flag reruns CheckBankruptcy, so switching it on removes the missing-limit
        /// error even when the amount is null.
        /// </summary>
        public bool AuthorizationForDebitTransactionsOverLimit
        {
            get
            {
                return BankruptcyCase.AuthorizationForDebitTransactionsOverLimit;
            }

            set
            {
                BankruptcyCase.AuthorizationForDebitTransactionsOverLimit = value;
                RaisePropertyChanged(() => AuthorizationForDebitTransactionsOverLimit);
                CheckBankruptcy();
                return;
            }
        }

        /// <summary>
        /// Converts between the case's decimal? amount and double? for binding, with null kept as
        /// null in both directions.
        /// </summary>
        public double? DebitTransactionLimitAmount
        {
            get
            {
                if (BankruptcyCase.DebitTransactionLimitAmount.Amount == null)
                    return null;
                return (double)BankruptcyCase.DebitTransactionLimitAmount.Amount;
            }
            set
            {
                // A double that is NaN, infinite or outside the decimal range makes the decimal
                // cast throw OverflowException.
                BankruptcyCase.DebitTransactionLimitAmount.Amount = value != null ? (decimal?)value : null;
                RaisePropertyChanged(() => DebitTransactionLimitAmount);
                CheckBankruptcy();
            }
        }
        #endregion манипуляции

        #region решение суда

        /// <summary>
        /// A case without a decision type shows the ID 0 entry of DecisionTypes; otherwise the
        /// stored item is returned only if it is an RStandardCollectionItem.
        /// </summary>
        public RStandardCollectionItem SelectedDecisionType
        {
            get
            {
                RStandardCollectionItem item = null;
                if (BankruptcyCase.DecisionType == null)
                {
                    item = DecisionTypes.FindByID(0);
                }
                else
                {
                    item = BankruptcyCase.DecisionType as RStandardCollectionItem;
                }
                return item;
            }
            set
            {
                // Null or ID 0 clears the decision; any other choice is resolved by ID in
                // UserDecisionTypes, so the stored object comes from that collection and not from
                // the bound list.
                if (value != null && value.ID != 0)
                {
                    BankruptcyCase.DecisionType = UserDecisionTypes.FindByID(value.ID) as IUserCollectionItem;
                }
                else
                {
                    BankruptcyCase.DecisionType = null;
                }

                RaisePropertyChanged(() => SelectedDecisionType);
            }
        }

        private RStandardCollection m_DecisionTypes;
        /// <summary>
        /// List built once and cached: the decision-type user collection fetched with the extra
        /// "&lt;Не задан&gt;" argument, copied in ascending ID order.
        /// </summary>
        public RStandardCollection DecisionTypes
        {
            get
            {
                if (m_DecisionTypes == null)
                {
                    RStandardCollection collection = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.BankruptcyDecisionTypes, true, "<Не задан>") as RStandardCollection;
                    m_DecisionTypes = new RStandardCollection(
                        collection.OrderBy(p => p.ID));
                }
                return m_DecisionTypes;
            }
        }

        private IUserCollection m_UserDecisionTypes;
        /// <summary>
        /// The same user collection fetched without the extra arguments, cached on first use and
        /// used only for lookups by ID.
        /// </summary>
        private IUserCollection UserDecisionTypes
        {
            get
            {
                if (m_UserDecisionTypes == null)
                {
                    m_UserDecisionTypes = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.BankruptcyDecisionTypes);
                }
                return m_UserDecisionTypes;
            }
        }

        /// <summary>
        /// ClearErrors runs first, so this check rebuilds the error state from scratch: for
        /// example, a null amount with the flag false yields one error on
        /// DebitTransactionLimitAmount, and a later amount of 500 clears it.
        /// </summary>
        private void CheckBankruptcy()
        {
            ClearErrors();
            if (DebitTransactionLimitAmount == null && AuthorizationForDebitTransactionsOverLimit == false)
                AddError("DebitTransactionLimitAmount", "Не задана сумма ограничения");
        }
        #endregion

        #region Команды

        /// <summary>
        /// Only commands already created are refreshed; the clear-manager command is not refreshed
        /// here.
        /// </summary>
        protected override void ValidateCommands()
        {
            base.ValidateCommands();
            if (m_SelectBankruptCommand != null)
            {
                m_SelectBankruptCommand.RaiseCanExecuteChanged();
            }
            if (m_CreateBankruptManagerCommand != null)
            {
                m_CreateBankruptManagerCommand.RaiseCanExecuteChanged();
            }
        }

        #region SelectBankruptCommand
        private RDelegateCommand m_SelectBankruptCommand = null;
        /// <summary>
        /// Команда на выбор банкрота
        /// </summary>
        public ICommand SelectBankruptCommand
        {
            get
            {
                if (m_SelectBankruptCommand == null)
                {
                    // The command is created on first read, so the ValidateCommands refresh has no
                    // effect until a binding has asked for it.
                    m_SelectBankruptCommand = new RDelegateCommand(ExecuteSelectBankruptcyCommand, CanExecuteSelectBankruptcyCommand);
                }
                return m_SelectBankruptCommand;
            }
        }

        //проверка на возможность выбора банкрота (из типовой операции)
        private bool CanExecuteSelectBankruptcyCommand()
        {

            // CanEditMainProperties always returns true, so in practice this comes down to whether
            // the cached operation exists and the user has its right.
            bool canExecute = false;

            //предварительно проверяем наличие необходимого рутинного права
            canExecute = (m_SelectNaturalOperation != null && m_bSelectNaturalOperationHasRight);
            // проверяем возможность редактирования свойств документа
            if (CanEditMainProperties)
                return canExecute;
            return false;
        }
        //исполнение добавленя банкрота (запуск сервисной типовой операции)
        private void ExecuteSelectBankruptcyCommand()
        {

            // The can-execute check is repeated in case the command is invoked directly.
            if (CanExecuteSelectBankruptcyCommand())
            {
                RNamedNullableValueList serviceInputParams = new RNamedNullableValueList();
                // The kind of service is recorded before the operation starts, because
                // OnChildModalActivityTerminate relies on it to decide where the returned ID goes.
                m_LastServiceStarted = ServiceOperationStarted.SelectBankruptcy;
                // The service operation receives the single parameter autosearch=N.
                serviceInputParams.Add("autosearch", "N");
                // The started operation is kept so the child-activity handler knows a result is
                // expected.
                m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_SelectNaturalOperation.ID, serviceInputParams);

            }
        }

        #endregion SelectBankruptCommand

        #region CreateBankruptManagerCommand

        private RDelegateCommand m_CreateBankruptManagerCommand = null;
        /// <summary>
        /// Команда на добавление клиента
        /// </summary>
        public ICommand CreateBankruptManagerCommand
        {
            get
            {
                if (m_CreateBankruptManagerCommand == null)
                {
                    m_CreateBankruptManagerCommand = new RDelegateCommand(ExecuteCreateBankruptManagerCommand, CanExecuteCreateBankruptManagerCommand);
                }
                return m_CreateBankruptManagerCommand;
            }
        }

        #region ClearBankruptManagerCommand
        private RDelegateCommand m_ClearBankruptManagerCommand = null;
        /// <summary>
        /// Команда удаления ссылки на клиента
        /// </summary>
        public ICommand ClearBankruptManagerCommand
        {
            get
            {
                if (m_ClearBankruptManagerCommand == null)
                {
                    m_ClearBankruptManagerCommand = new RDelegateCommand(ExecuteClearBankruptManagerCommand, CanExecuteClearBankruptManagerCommand);
                }
                return m_ClearBankruptManagerCommand;
            }
        }
        #endregion ClearBankruptManagerCommand

        //проверка на возможность добавления управляющего
        private bool CanExecuteCreateBankruptManagerCommand()
        {
            // Depends only on the operation and the right cached in OnInitialize, not on the
            // manager already on the case.
            return (m_CreateNaturalOperation != null && m_bCreateNaturalOperationHasRight);
        }
        //исполнение добавления управляющего (запуск сервисной типовой операции)
        private void ExecuteCreateBankruptManagerCommand()
        {
            if (CanExecuteCreateBankruptManagerCommand())
            {
                RNamedNullableValueList serviceInputParams = new RNamedNullableValueList();
                // Marks the pending service as the manager selection; no input parameters are
                // passed.
                m_LastServiceStarted = ServiceOperationStarted.SelectBankruptcyManager;
                m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_CreateNaturalOperation.ID, serviceInputParams);
            }
        }

        private void ExecuteClearBankruptManagerCommand()
        {
            if (CanExecuteClearBankruptManagerCommand())
            {
                // Clearing only drops the reference on the case; the change reaches storage when
                // the case is saved.
                BankruptcyCase.BankruptcyCaseManager = null;
            }
        }

        private bool CanExecuteClearBankruptManagerCommand()
        {
            // Enabled only while a manager is set; nothing shown here refreshes this command's
            // state after the manager changes.
            return BankruptcyCase.BankruptcyCaseManager != null;
        }
        #endregion CreateBankruptManagerCommand

        #region переменные
        /// <summary>
        /// Pending service operation; cleared when the child activity finishes.
        /// </summary>
        IBankOperation m_LastBankOperation = null;
        private ITypicalOperation m_SelectNaturalOperation = null;
        private bool m_bSelectNaturalOperationHasRight = false;
        private ITypicalOperation m_CreateNaturalOperation = null;
        private bool m_bCreateNaturalOperationHasRight = false;

        /// <summary>
        /// Defaults to SelectBankruptcy and is overwritten by each Execute method before its
        /// service starts.
        /// </summary>
        private ServiceOperationStarted m_LastServiceStarted = ServiceOperationStarted.SelectBankruptcy;

        private enum ServiceOperationStarted
        {
            SelectBankruptcy,
            SelectBankruptcyManager
        }
        #endregion переменные  

        /// <summary>
        /// Обработка завершения работы сервисной типовой операции
        /// </summary>
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            try
            {
                // Taking and clearing the pending operation in one atomic step means each started
                // service is handled once; a child activity finishing with nothing pending changes
                // nothing.
                IBankOperation bankOperation = Interlocked.Exchange(ref m_LastBankOperation, null);
                if (bankOperation != null)
                {
                    IActivityResult result = activity.Result;
                    // Only an OK status with a bank-operation result whose value is not null
                    // changes the case; cancelled or empty results leave it as it was.
                    if (result.Status == ActivityResultStatus.OK)
                    {
                        decimal bankruptcyID;
                        INatural natural = null;
                        object objData;
                        IBankOperationResult bankOperationResult = result.ResultObject as IBankOperationResult;
                        if (bankOperationResult != null)
                        {
                            objData = bankOperationResult.Value;
                            if (objData != null)
                            {
                                switch(m_LastServiceStarted)
                                {
                                    case ServiceOperationStarted.SelectBankruptcy:
                                        // The result value is treated as the natural person's ID
                                        // and converted with Convert.ToDecimal, which throws if
                                        // the value cannot be converted; the catch below then
                                        // shows the error.
                                        bankruptcyID = Convert.ToDecimal(objData);
                                        // The bankrupt is loaded with ObjectUsingMode.View, while
                                        // the manager below is fetched with the default mode.
                                        natural = RBusinessObjectFactory.Current.GetObject<INatural>(bankruptcyID, ObjectUsingMode.View);
                                        BankruptcyCase.Bankruptcy = natural;
                                        break;
                                    case ServiceOperationStarted.SelectBankruptcyManager:
                                        bankruptcyID = Convert.ToDecimal(objData);
                                        // The same ID conversion, but the loaded person becomes
                                        // the case manager.
                                        natural = RBusinessObjectFactory.Current.GetObject<INatural>(bankruptcyID);
                                        BankruptcyCase.BankruptcyCaseManager = natural;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors from loading the person are shown to the user rather than thrown, and the
                // base handler below still runs in every case.
                ShowErrors(exception);
            }
            base.OnChildModalActivityTerminate(activity);
        }
        #endregion Команды

    }
}
