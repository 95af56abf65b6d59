/*
 * Runs a screen for entering a group of communal payments inside one bank operation. It loads a
 * menu tree of payment recipients, and the cashier picks a recipient to set the payment kind. Each
 * payment is created or edited in a child activity, and the screen lists the operation's saved
 * payments with their total. One shared payer (Client plus identity document) is offered as a
 * preset to each child and can be written into all saved payments in a single transaction.
 * Creating a payment first saves a new financial document; if the child then ends without Ok, that
 * document is deleted. OK checks every payment, may ask for a token through a second child
 * activity, then completes all payment documents in one transaction before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows;

using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Client;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Business.Tariff;

using QUARATOR.Collection;
using System.Collections.ObjectModel;

using QUARATOR.ProviderService.DALDAVEL.Activities;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;

using QUARATOR.Controls.ViewModel;
using QUARATOR.Controls.ViewModel.Core;
using QUARATOR.ViewModel.Core;

using QUARATOR.BankOperation;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Activity.Core;

using QUARATOR.BusinessFactory;
using QUARATOR.Interface;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
    public class GroupCommunalPaymentViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Parameter name saved on the bank operation with value "1" by SetPartialRollbackFlag.
        /// This is written in the same transaction that completes the payment documents.
        /// </summary>
        public const String PARTIAL_ROLLBACK_FLAG = "PartialRollbackFlag";

        // IDATV Идентификатор дерева меню с получателями коммунальных платежей 
        decimal? treeID;
        // Используется ли сканер штрих кодов
        bool userBarCodeScaner;
        // Плательщик
        RHistoricalClient client;
        // Идентифицирующий документ
        RHistoricalClientIdentDoc selectedClientIdentDoc;
        // Текущий финансовый документ 
        ROperationDocument currentOperationDocument;

        // Подтверждать ли сохранение шаблона/списка автоплатежа
        bool confirmSaveTemplate;

        // Использование жетона
        bool? useToken = null;
        /// <summary>
        /// Created on first use by the SetTokenActivity property. Set back to null when that child
        /// terminates, so each OK press starts a new token activity.
        /// </summary>
        SetTokenActivity setTokenActivity;

        // Запретить редактировать клиента
        bool fixClient = false; 

        // Панель выбора клиента
        QUARATOR.Business.TypeManager.ITypicalOperation clientOperationSelector;
        // Выбранный клиент
        RClient selectedClient;
        // Параметры поиска клиента
        RNamedNullableValueListBase clientOperationSelectorParameters;
        
        // Клиент изменен
        bool clientIsChanged;

        // В оформленных платежах есть платежи по клиентам
        bool hasClientIsPayments;
        // В оформленных платежах есть платежи без клиентов
        bool hasNoClientIsPayments;
        
        /// <summary>
        /// Bound list position. SetClientForPayments resets it to 0 after it reloads the payments.
        /// </summary>
        int selectedIndex = 0;

        // Режим ручной корректировки ФИО и документа (без поиска в БД)
        bool manualEditMode;

        /// <summary>
        /// Reads the activity's parameters: scanner flag, menu id, optional fixed client and
        /// template-confirmation flag. Any RGeneralException raised here is shown, copied into
        /// ScriptState.ErrorCollection and ends the activity, so the screen never opens with a
        /// missing or unknown menu.
        /// </summary>
        public GroupCommunalPaymentViewModel(IActivity activity)
            : base(activity)
        {
            try
            {
                GroupCommunalPaymentActivity groupCommunalPaymentScript = base.Activity as GroupCommunalPaymentActivity;
                // A parameter with no value is treated as false, both here and for
                // ConfirmSaveTemplate below.
                userBarCodeScaner = groupCommunalPaymentScript.UserBarCodeScaner.Value.HasValue ? groupCommunalPaymentScript.UserBarCodeScaner.Value.Value : false;
                treeID = groupCommunalPaymentScript.MenuID.Value;
                if (treeID == null)
                {
                    throw new RGeneralException("Не задан параметр 'ИдентификаторМеню'");
                }
                else
                {
                    #region Чтение меню получателей коммунальных платежей
                    try
                    {
                        // The first access to CommunalPaymentRecipientTree builds the tree from
                        // treeID, and Load reads it. A not-found error is turned into an
                        // RGeneralException carrying the id, so the outer catch reports it and
                        // terminates.
                        CommunalPaymentRecipientTree.Menu.Load();
                    }
                    catch (RDBNotFoundException)
                    {
                        throw new RGeneralException("Не найдено меню получателей платежей по указанному идентификатору=" + treeID.Value.ToString());
                    }
                    #endregion
                }

                // When a client id is passed in, that client is loaded as the payer and FixClient
                // is set so the view can lock payer editing.
                if (groupCommunalPaymentScript.ClientID.Value.HasValue)
                {
                    Client = RHistoricalClient.GetHistoricalClient((decimal)groupCommunalPaymentScript.ClientID.Value);
                    FixClient = true;
                }

                // Kept for the life of the screen and passed to every child payment activity
                // through PresetConfirmSaveTemplate.
                confirmSaveTemplate = groupCommunalPaymentScript.ConfirmSaveTemplate.Value.HasValue ? groupCommunalPaymentScript.ConfirmSaveTemplate.Value.Value : false;
            }
            catch (RGeneralException ex)
            {
                // The errors are shown to the user and also stored in ScriptState, so whatever
                // started this activity can read why it ended.
                ShowErrors(ex.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                Activity.Terminate();
            }
        }

        #region Получатели платежа
        // Вид платежа с таблицами параметров договора
        RKindOfLegalPayment objKindOfPayment;
        /// <summary>
        /// Параметры договора по платежу
        /// </summary>
        public QUARATOR.Business.Payment.RKindOfLegalPayment KindOfPayment
        {
            get
            {
                return objKindOfPayment;
            }
            // Assigned only by the SelectedCommunalPaymentRecipient setter. It becomes null when
            // no recipient is selected, no matching menu entry exists, or loading the contract
            // data fails.
            private set
            {
                objKindOfPayment = value;
                RaisePropertyChanged(() => this.KindOfPayment);
                if (objKindOfPayment != null)
                {
                    var legalAgree = objKindOfPayment.Owner;
                }
            }
        }

        // Объект дерева назначений платежей
        RActionedKindOfPaymentMenu objCommunalPaymentRecipientTree;
        /// <summary>
        /// Объект дерева назначений платежей
        /// </summary>
        public RActionedKindOfPaymentMenu CommunalPaymentRecipientTree
        {
            get
            {
                if (objCommunalPaymentRecipientTree == null)
                {
                    // Built once, on first read, from treeID with the other two arguments as
                    // given. The constructor rejects a null treeID before reaching this getter, so
                    // the cast has a value on that path.
                    objCommunalPaymentRecipientTree = new RActionedKindOfPaymentMenu((decimal)treeID, 216, false);
                }

                return objCommunalPaymentRecipientTree;
            }
            private set
            {
                objCommunalPaymentRecipientTree = value;
                RaisePropertyChanged(() => this.CommunalPaymentRecipientTree);
            }
        }

        // Меню дерева назначений платежей
        RTypicalMenuItems objCommunalPaymentRecipientMenu;
        /// <summary>
        /// Меню дерева назначений платежей
        /// </summary>
        public RTypicalMenuItems CommunalPaymentRecipientMenu
        {
            get
            {
                // The menu items are cached on the first read at which both the tree and its menu
                // exist. Until then the getter returns null and tries again on the next read.
                if (objCommunalPaymentRecipientMenu == null)
                {
                    if (CommunalPaymentRecipientTree != null && CommunalPaymentRecipientTree.Menu != null)
                    {
                        objCommunalPaymentRecipientMenu = CommunalPaymentRecipientTree.Menu.Items;
                    }
                }
                return objCommunalPaymentRecipientMenu;
            }
        }

        // Выбранный получатель платежа
        RTypicalMenuItem objSelectedCommunalPaymentRecipient;

        /// <summary>
        /// Выбранный получатель платежа
        /// </summary>
        public RTypicalMenuItem SelectedCommunalPaymentRecipient
        {
            get
            {
                return objSelectedCommunalPaymentRecipient;
            }
            // Scans the tree's KindOfPaymentMenuItems for the first entry whose MenuItem.ID equals
            // the selected item's ID, then loads that entry's legal payment kind. For example, if
            // two entries share ID 5, selecting item 5 takes the first and stops. A not-found load
            // shows a message and leaves the kind null.
            set
            {
                RKindOfLegalPayment kindOfPayment = null;

                objSelectedCommunalPaymentRecipient = value;
                RaisePropertyChanged(() => this.SelectedCommunalPaymentRecipient);
                if (objSelectedCommunalPaymentRecipient != null)
                {
                    foreach (RKindOfPaymentMenuItem kindOfPaymentMenu in CommunalPaymentRecipientTree.KindOfPaymentMenuItems)
                    {
                        if (kindOfPaymentMenu.MenuItem.ID == objSelectedCommunalPaymentRecipient.ID)
                        {
                            try
                            {
                                kindOfPayment = kindOfPaymentMenu.KindOfLegalPayment;
                                kindOfPayment.Load();
                                break;
                            }
                            catch (RDBNotFoundException ex)
                            {
                                kindOfPayment = null;
                                ShowMessageWindow(ex, "Ошибка чтения параметров договора получателя платежа");
                                break;
                            }
                        }
                    }
                }
                // Always assigned, so KindOfPayment raises its change notification even when the
                // result is null.
                KindOfPayment = kindOfPayment;
            }
        }
        #endregion

        #region Список созданных платежей
        // Коллекция платежей
        RRetailCommunalPaymentCollection objPayments = null;
        /// <summary>
        /// Коллекция платежей
        /// </summary>
        public RRetailCommunalPaymentCollection Payments
        {
            get
            {
                // Loaded on demand for the bank operation held in ScriptState. Other methods set
                // objPayments to null and raise Payments to force a reload. They do this after a
                // child activity ends, after a delete and after a payer update.
                if (objPayments == null)
                {
                    objPayments = new RRetailCommunalPaymentCollection();
                    objPayments.Adapter = new Business.Payment.Service.RReadRetailCommunalPaymentCollectionByOperationService(ScriptState.BankOperation);
                    objPayments.Load();

                    // Clears the cached total so that Total is summed again over the freshly
                    // loaded list.
                    objTotal = null;
                    RaisePropertyChanged(() => this.Total);

                    // A payment counts as having a payer when ClientSourceDoc.Client.NAMF is
                    // non-empty. The inner this.Payments returns the list already stored in
                    // objPayments, so the getter does not recurse. Both flags feed CanSetClient
                    // and SetClientForPayments.
                    HasClientIsPayments = (this.Payments.Where(p => !string.IsNullOrEmpty(p.ClientSourceDoc.Client.NAMF)).FirstOrDefault() != null);
                    HasNoClientIsPayments = (this.Payments.Where(p => string.IsNullOrEmpty(p.ClientSourceDoc.Client.NAMF)).FirstOrDefault() != null);
                    RaisePropertyChanged(() => this.CanSetClient);
                }
                return objPayments;
            }
        }

        // Выбранный платеж
        RRetailCommunalPayment objSelectedPayment;
        /// <summary>
        /// Выбранный платеж
        /// </summary>
        public RRetailCommunalPayment SelectedPayment
        {
            get
            {
                return objSelectedPayment;
            }
            set
            {
                objSelectedPayment = value;
                RaisePropertyChanged(() => this.SelectedPayment);
            }
        }

        // Итого за платежи
        RSum objTotal;
        /// <summary>
        /// Итого за платежи
        /// </summary>
        public RSum Total
        {
            get
            {
                if (objTotal == null)
                {
                    // Sums PaymentSumm, PayerFee and PeniSumm over all payments in the resident
                    // currency, and caches the result until objTotal is cleared. For example,
                    // payments of 100+5+0 and 200+0+10 give 315; an empty list gives 0.
                    objTotal = new RSum(RCurrency.ResidentCurrency, 0);
                    foreach (RRetailCommunalPayment payment in this.Payments)
                    {
                        objTotal.Amount = (objTotal.Amount + payment.PaymentSumm.Amount + payment.PayerFee.Amount + payment.PeniSumm.Amount);
                    }
                }
                return objTotal;
            }
            set
            {
                // Setting null makes the next read recompute the sum from Payments.
                objTotal = value;
                RaisePropertyChanged(() => this.Total);
            }
        }
        #endregion

        // Активность для создания/редактирования коммунального платежа
        CommunalPaymentVisualActivity objCommunalPaymentActivity;
        private CommunalPaymentVisualActivity CommunalPaymentActivity
        {
            get
            {
                // Created on first use. OnChildModalActivityTerminate sets it back to null, so
                // each create or edit runs in a new child activity.
                return (objCommunalPaymentActivity == null) ? (objCommunalPaymentActivity = new CommunalPaymentVisualActivity()) : objCommunalPaymentActivity;
            }
            set
            {
                objCommunalPaymentActivity = value;
            }
        }

        #region Плательщик
        public RHistoricalClient Client
        {
            get
            {
                // Never returns null: when no payer has been set, an empty RHistoricalClient(true)
                // is created and kept.
                if (client == null)
                {
                    client = new RHistoricalClient(true);
                }
                return client;
            }
            set
            {
                // Detaches Client_PropertyChanged from the outgoing client before replacing it.
                // ManualEditMode attaches the handler to whichever client is current when that
                // mode is switched on.
                if (client != null)
                {
                    Client.PropertyChanged -= Client_PropertyChanged;
                }
                client = value;
                RaisePropertyChanged(() => Client);
                RaisePropertyChanged(() => this.CanSetClient);
                RaisePropertyChanged(() => this.IsEmptyClient);
            }
        }

        public bool IsEmptyClient
        {
            get
            {
                // Emptiness is judged by NAMF alone. A client whose other fields are filled but
                // whose NAMF is empty still counts as empty, and is then not passed as a preset to
                // child activities.
                return (Client == null || string.IsNullOrEmpty(Client.NAMF));
            }
        }
        #endregion

        #region Идентификационный документ
        public RHistoricalClientIdentDoc SelectedClientIdentDoc
        {
            get
            {
                return selectedClientIdentDoc;
            }
            set
            {
                selectedClientIdentDoc = value;
                RaisePropertyChanged(() => this.SelectedClientIdentDoc);
            }
        }
        #endregion

        #region Запретить редактировать клиента

        public bool FixClient
        {
            get { return fixClient; }
            set
            {
                fixClient = value;
                RaisePropertyChanged(() => FixClient);
            }
        }

        #region Использование жетонов

        public bool CashierUseToken
        {
            get {
                // Computed once and cached. The flag is true only when the first entry of the
                // UseToken user collection has Name "Y"; with no entry it is false.
                if (useToken == null)
                {
                    useToken = false;
                    var op = QUARATOR.Collection.RUserCollectionPull.GetUserCollection(RUserCollectionTypes.UseToken).FirstOrDefault();
                    if (op != null)
                        useToken = op.Name == "Y";
                }

                return useToken.Value; 
            }
        }

        private SetTokenActivity SetTokenActivity
        {
            get
            {
                // Created on first use. OnChildModalActivityTerminate sets it back to null when
                // the token child ends.
                return (setTokenActivity == null) ? (setTokenActivity = new SetTokenActivity()) : setTokenActivity;
            }
            set
            {
                setTokenActivity = value;
            }
        } 
        #endregion

        #endregion

        #region Операция выбора клиента
        public ITypicalOperation ClientOperationSelector
        {
            get
            {
                if (clientOperationSelector == null)
                {
                    // Looked up once, on the first read, and cached.
                    clientOperationSelector = RTypicalOperation.GetOperation(TypicalOperationSystemName.ProviderClientFinder);
                }
                return clientOperationSelector;
            }
        }

        public RNamedNullableValueListBase ClientOperationSelectorParameters
        {
            get
            {
                if (clientOperationSelectorParameters == null)
                {
                    // Built once and cached until SelectedClient or ClearClient resets it.
                    // READ_ONLY=1 always comes first. GL_CLID is added when the client field is
                    // set; the field is read directly, so no empty client is created here. For
                    // ClientId 0 the name parts, resident flag, INN and citizenship are added as
                    // search presets. For example, NAMF "X" with Resident 1 yields READ_ONLY,
                    // GL_CLID 0, sNAMF, nISRS 1 and UseExternalFIOSetting.
                    clientOperationSelectorParameters = new RNamedNullableValueList();
                    RNamedNullableValue clientParameter = new RNamedNullableValue("READ_ONLY", new NumberWrapper(1));
                    clientOperationSelectorParameters.Add(clientParameter);
                    if (client != null)
                    {
                        clientParameter = new RNamedNullableValue("GL_CLID", new NumberWrapper(client.ClientId));
                        clientOperationSelectorParameters.Add(clientParameter);
                        if (client.ClientId == 0)
                        {
                            bool parameterIsTake = false;
                            if (!String.IsNullOrEmpty(client.NAMF))
                            {
                                clientParameter = new RNamedNullableValue("sNAMF", new StringWrapper(client.NAMF));
                                clientOperationSelectorParameters.Add(clientParameter);
                                parameterIsTake = true;
                            }
                            if (!String.IsNullOrEmpty(client.NAMI))
                            {
                                clientParameter = new RNamedNullableValue("sNAMI", new StringWrapper(client.NAMI));
                                clientOperationSelectorParameters.Add(clientParameter);
                                parameterIsTake = true;
                            }
                            if (!String.IsNullOrEmpty(client.NAMO))
                            {
                                clientParameter = new RNamedNullableValue("sNAMO", new StringWrapper(client.NAMO));
                                clientOperationSelectorParameters.Add(clientParameter);
                                parameterIsTake = true;
                            }
                            // Resident values other than 0 or 1 add no nISRS entry.
                            if (client.Resident == 0)
                            {
                                clientParameter = new RNamedNullableValue("nISRS", new NumberWrapper(0));
                                clientOperationSelectorParameters.Add(clientParameter);
                            }
                            else if (client.Resident == 1)
                            {
                                clientParameter = new RNamedNullableValue("nISRS", new NumberWrapper(1));
                                clientOperationSelectorParameters.Add(clientParameter);
                            }
                            if (!String.IsNullOrEmpty(client.INN))
                            {
                                clientParameter = new RNamedNullableValue("sCINN", new StringWrapper(client.INN));
                                clientOperationSelectorParameters.Add(clientParameter);
                            }
                            if ((client.Citizenship != null) && (client.Citizenship.ID > 0))
                            {
                                clientParameter = new RNamedNullableValue("nCNTR", new NumberWrapper(client.Citizenship.ID));
                                clientOperationSelectorParameters.Add(clientParameter);
                            }
                            // UseExternalFIOSetting is added only when at least one of NAMF, NAMI
                            // or NAMO was supplied.
                            if (parameterIsTake)
                            {
                                clientParameter = new RNamedNullableValue("UseExternalFIOSetting", new StringWrapper("1"));
                                clientOperationSelectorParameters.Add(clientParameter);
                            }
                        }
                    }
                }

                return clientOperationSelectorParameters;
            }
        }

        public RClient SelectedClient
        {
            get
            {
                return selectedClient;
            }
            set
            {
                // Replaces the payer with the historical record for the chosen client's ID, drops
                // the cached search parameters so they are rebuilt for the new payer, and marks
                // the payer as changed so CanSetClient can turn true.
                selectedClient = value;

                RaisePropertyChanged(() => SelectedClient);
                Client = RHistoricalClient.GetHistoricalClient(selectedClient.ID);

                clientOperationSelectorParameters = null;

                ClientIsChanged = true;
            }
        }

        public bool ClientIsChanged
        {
            get
            {
                return clientIsChanged;
            }
            set
            {
                clientIsChanged = value;
                RaisePropertyChanged(() => this.ClientIsChanged);
                RaisePropertyChanged(() => this.CanSetClient);
            }
        }
        #endregion

        #region Установка плательщика для всех возможных платежей
        /// <summary>
        /// True only when payments exist and the payer has changed since load or the last apply. It
        /// is also false when the payer is empty and no payment has a payer, because there is
        /// nothing to clear. For example, an empty payer with some payments that carry a payer
        /// gives true, which allows clearing them. Reading Payments.Count may trigger a load.
        /// </summary>
        public bool CanSetClient
        {
            get
            {
                bool can = false;
                if (this.Client != null && Payments.Count > 0)
                {
                    can = true;
                }
                if (can && !ClientIsChanged)
                {
                    can = false;
                }
                if (can && !HasClientIsPayments && IsEmptyClient)
                {
                    can = false;
                }
                return can;
            }
        }

        public bool HasClientIsPayments
        {
            get
            {
                return hasClientIsPayments;
            }
            set
            {
                hasClientIsPayments = value;
                RaisePropertyChanged(() => this.HasClientIsPayments);
            }
        }

        public bool HasNoClientIsPayments
        {
            get
            {
                return hasNoClientIsPayments;
            }
            set
            {
                hasNoClientIsPayments = value;
                RaisePropertyChanged(() => this.HasNoClientIsPayments);
            }
        }
        #endregion

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { selectedIndex = value; RaisePropertyChanged(() => SelectedIndex); }
        }

        /// <summary>
        /// Режим ручной корректировки ФИО и данных документа (без поиска в БД)
        /// </summary>
        public bool ManualEditMode
        {
            get { return manualEditMode; }
            set
            {
                manualEditMode = value;
                RaisePropertyChanged(() => ManualEditMode);

                // In manual mode, any property edit on the current client sets ClientIsChanged
                // through Client_PropertyChanged. The client field is checked first so that
                // reading Client does not create an empty one here.
                if (manualEditMode)
                {
                    if (client != null)
                        Client.PropertyChanged += Client_PropertyChanged;
                }
                else
                {
                    if (client != null)
                        Client.PropertyChanged -= Client_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// When no payer is set, the payer and identity document are taken from the first saved
        /// payment that has a NAMF. ClientIsChanged is then reset because the Client setter does
        /// not touch it, so CanSetClient starts false until the cashier changes something.
        /// </summary>
        protected override void OnInitialize()
        {
            if (IsEmptyClient)
            {
                RRetailCommunalPayment payment = Payments.Where(p=> !string.IsNullOrEmpty(p.ClientSourceDoc.Client.NAMF)).FirstOrDefault();
                if (payment != null)
                {
                    Client = payment.ClientSourceDoc.Client;
                    SelectedClientIdentDoc = payment.ClientSourceDoc.SelectedClientIdentDoc;
                }
            }
            ClientIsChanged = false;
            base.OnInitialize();
        }

        /// <summary>
        /// Raised only while subscribed in manual mode. It marks the payer as changed and refreshes
        /// the dependent flags for the view.
        /// </summary>
        void Client_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ClientIsChanged = true;
            RaisePropertyChanged(() => this.IsEmptyClient);
            RaisePropertyChanged(() => this.CanSetClient);
        }

        #region Работа с финансовыми документами
        /// <summary>
        /// With isNew, creates a draft document from the operation's typical document id, links it
        /// to the legal agreement that owns KindOfPayment, saves it and keeps it in
        /// currentOperationDocument. Otherwise it deletes currentOperationDocument. A KindOfPayment
        /// must be set before calling with isNew. The work runs in one transaction; any failure
        /// rolls back and is rethrown as RGeneralException.
        /// </summary>
        void SaveOperationDocument(bool isNew)
        {
            using(IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Locks the pooled provider object so that no other thread in this process uses it
                // while the transaction is open.
                lock (connection)
                {
                    try
                    {
                        connection.BeginTransaction(ScriptState);
                        if (isNew)
                        {
                            RDraftOperationDocument odd = new RDraftOperationDocument();
                            odd.TypicalOperationDocumentID = ScriptState.BankOperation.TypicalOperationDocumentID.Value;
                            currentOperationDocument = ScriptState.CreateOperationDocument(odd) as ROperationDocument;
                            RLegalAgree agree = RBusinessObjectFactory.Current.GetObject(KindOfPayment.Owner.ID, typeof(RLegalAgree)) as RLegalAgree;
                            currentOperationDocument.SecondaryObjectID = agree.ID;
                            currentOperationDocument.SecondaryObjectBaseTypeID = 109;
                            currentOperationDocument.SecondaryObjectDivisionID = agree.CreateDepartment.ID;
                            currentOperationDocument.SourceDocumentID = 0;
                            currentOperationDocument.Save(connection);
                        }
                        else
                        {
                            currentOperationDocument.Delete(connection);
                        }

                        connection.Commit();

                        if (isNew)
                        {
                            currentOperationDocument.SecondaryObjectBaseTypeID = 109;
                        }
                    }
                    catch (RGeneralException ex)
                    {
                        if (connection.IsTransactionActive)
                        {
                            connection.Rollback();
                        }
                        // The errors are wrapped again so that callers only need to catch
                        // RGeneralException. Other exception types are turned into one text error
                        // below.
                        throw new RGeneralException(ex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        if (connection.IsTransactionActive)
                        {
                            connection.Rollback();
                        }
                        throw new RGeneralException(ex.ToString());
                    }
                }
            }
        }
        #endregion

        #region Оформление платежей
        // Создать платеж
        void CreatePayment()
        {
            // The financial document must be saved before the child starts, because the child
            // receives it as OperationDocument. If saving fails, the errors are shown and no child
            // is started.
            IActivityParameters parameters = new ActivityParameters();
            CommunalPaymentActivity.ScriptState = base.ScriptState;

            // Создадим финансовый документ
            try
            {
                SaveOperationDocument(true);
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
                return;
            }

            CommunalPaymentActivity.OperationDocument = currentOperationDocument;
            CommunalPaymentActivity.PresetKindOfPayment = KindOfPayment;
            CommunalPaymentActivity.UseBarCodeScaner = userBarCodeScaner;
            // Payer and identity document are preset only when the payer is not empty; otherwise
            // the child starts without a payer.
            CommunalPaymentActivity.PresetClient = ((this.IsEmptyClient == false) ? Client : null);
            CommunalPaymentActivity.PresetClientIdentDoc = ((this.IsEmptyClient == false) ? SelectedClientIdentDoc : null);
            // True only for new payments. For an edit it is false, and an edit clears
            // currentOperationDocument, so ending an edit without Ok leaves the existing document
            // in place.
            CommunalPaymentActivity.PresetRollbackOnClose = true;
            CommunalPaymentActivity.PresetConfirmSaveTemplate = this.confirmSaveTemplate;
            // The outcome arrives in OnChildModalActivityTerminate, which reloads the list or
            // deletes the draft document.
            CommunalPaymentActivity.Start(parameters, Activity as IVisualActivity, "Создание нового платежа");
        }

        /// <summary>
        /// Saves a number parameter with value "1" on the bank operation, detached from any
        /// document. It uses the caller's connection, so it commits or rolls back with the
        /// completion transaction in CompleteElements.
        /// </summary>
        private void SetPartialRollbackFlag(IRSaveProvider pConnection)
        {
            //Сохранение параметра выбранной операции
            RBankOperationParameter newParameter = new RBankOperationParameter()
            {
                BankOperation = ScriptState.BankOperation,
                OperationDocument = null,
                Name = PARTIAL_ROLLBACK_FLAG,
                Type = TypeOfParameter.Number,
                New = true,
                Value = "1"
            };
            newParameter.Save(pConnection);
        }

        /// <summary>
        /// Handles both child activities. For a payment child, Ok reloads the list and, when no
        /// payer is set, adopts the result payment's payer and document if it has a NAMF. Any other
        /// status deletes the document made by CreatePayment, or just reloads when none is held.
        /// For the token child, Ok captures the token, and completion runs only after the base
        /// handler.
        /// </summary>
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            bool completeOperationDocuments = false;
            string token = string.Empty;

            if (activity is CommunalPaymentVisualActivity)
            {
                IActivityResult result = (activity as CommunalPaymentVisualActivity).Result;
                if (result.Status == ActivityResultStatus.Ok)
                {
                    IRetailOperPhaseDocument resultPayment = result.ResultObject as IRetailOperPhaseDocument;
                    objPayments = null;
                    RaisePropertyChanged(() => this.Payments);
                    // Adopting the payer from the first completed payment lets later payments
                    // start with the same payer preset.
                    if (IsEmptyClient)
                    {
                        RRetailCommunalPayment payment = resultPayment as RRetailCommunalPayment;
                        if (payment != null && payment.Payer != null)
                        {
                            RHistoricalClient tmpClient = payment.Payer as RHistoricalClient;
                            if (tmpClient != null)
                            {
                                if (!String.IsNullOrEmpty(tmpClient.NAMF))
                                {
                                    Client = tmpClient;
                                    if (payment.ClientSourceDoc.SelectedClientIdentDoc != null)
                                    {
                                        SelectedClientIdentDoc = payment.ClientSourceDoc.SelectedClientIdentDoc;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // currentOperationDocument is non-null only for a payment started by
                    // CreatePayment, because EditPayment clears it.
                    if (currentOperationDocument != null)
                    {
                        SaveOperationDocument(false);
                    }
                    else
                    {
                        objPayments = null;
                        RaisePropertyChanged(() => this.Payments);
                    }
                }
                // Drops the finished child so the next create or edit builds a new one.
                CommunalPaymentActivity = null;
            }
            else if (activity is SetTokenActivity)
            {
                this.SetTokenActivity = null;

                IActivityResult result = (activity as SetTokenActivity).Result;
                if (result.Status == ActivityResultStatus.Ok)
                {
                    token = (string)result.ResultObject;
                    completeOperationDocuments = true;
                }
            }

            // The base handler runs first; CompleteElements, which may close this screen through
            // base.OnOkCommand, runs after it.
            base.OnChildModalActivityTerminate(activity);

            if (completeOperationDocuments)
            {
                CompleteElements(token);
            }
        }
        
        // Удалить платеж
        void DeletePayment()
        {
            // Needs a SelectedPayment. After confirmation, one transaction runs the back-off
            // service on the payment's creation document and then deletes that document. On commit
            // the list is reloaded. Failures roll back and are shown.
            if (MessageBox.Show("Удалить выбранный платеж?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                try
                {
                    using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        lock (connection)
                        {
                            try
                            {
                                connection.BeginTransaction(ScriptState);
                                LANVOVO.Payment.DALDAVEL.Service.RBackOffOperPhaseService backOffService = new LANVOVO.Payment.DALDAVEL.Service.RBackOffOperPhaseService(ScriptState, SelectedPayment.OperationDocumentOnCreation, true);
                                backOffService.Execute(connection);
                                SelectedPayment.OperationDocumentOnCreation.Delete(connection);
                                connection.Commit();
                                objPayments = null;
                                RaisePropertyChanged(() => this.Payments);
                            }
                            catch (RGeneralException ex)
                            {
                                if (connection.IsTransactionActive)
                                {
                                    connection.Rollback();
                                }
                                throw new RGeneralException(ex.ErrorCollection);
                            }
                            catch (Exception ex)
                            {
                                if (connection.IsTransactionActive)
                                {
                                    connection.Rollback();
                                }
                                throw new RGeneralException(ex.ToString());
                            }
                        }
                    }
                }
                catch (RGeneralException ex)
                {
                    ShowErrors(ex.ErrorCollection);
                }
            }
        }

        // Редактировать платеж
        void EditPayment()
        {
            IActivityParameters parameters = new ActivityParameters();
            CommunalPaymentActivity.ScriptState = base.ScriptState;
            // Cleared so that a cancelled edit is not treated as a new draft and its existing
            // document is not deleted in OnChildModalActivityTerminate.
            currentOperationDocument = null;
            CommunalPaymentActivity.OperationDocument = SelectedPayment.OperationDocumentOnCreation;
            CommunalPaymentActivity.PresetKindOfPayment = SelectedPayment.KindOfPayment;
            CommunalPaymentActivity.PresetRollbackOnClose = false;
            // The scanner is turned off for edits, whatever the screen's scanner setting.
            CommunalPaymentActivity.UseBarCodeScaner = false;
            CommunalPaymentActivity.PresetClient = ((this.IsEmptyClient == false) ? Client : null);
            CommunalPaymentActivity.PresetClientIdentDoc = ((this.IsEmptyClient == false) ? SelectedClientIdentDoc : null);
            CommunalPaymentActivity.PresetConfirmSaveTemplate = this.confirmSaveTemplate;
            CommunalPaymentActivity.Start(parameters, Activity as IVisualActivity, "Редактирование платежа");
        }
        #endregion

        /// <summary>
        /// Replaces the payer with an empty client and resets the cached search parameters. It then
        /// raises their change so the finder rebuilds them, marks the payer as changed and turns on
        /// manual mode, which attaches the change handler to the new empty client.
        /// </summary>
        private void ClearClient()
        {
            Client = new RHistoricalClient(true);
            clientOperationSelectorParameters = null;
            RaisePropertyChanged(() => this.ClientOperationSelectorParameters);
            ClientIsChanged = true;
            ManualEditMode = true;
        }

        #region Проставление плательщика оформленным платежам
        /// <summary>
        /// An identified client (ClientId &gt; 0) with no identity document stops the update. With
        /// an empty payer, the only option is clearing payments that already have a payer, after
        /// confirmation. With a non-empty payer and a mixed list, Yes updates all payments, No
        /// updates only those that already had a payer, and Cancel stops. Otherwise one Yes/No
        /// covers all payments.
        /// </summary>
        void SetClientForPayments()
        {
            // процесс оформления возможен
            bool isProcess = true;
            // Очистить плательщика в оформленных платежах
            bool isClear = false;
            // Обновлять плательщика у объекта, с указанным плательщиком, оформленного платежа
            bool isUpdateHasClientPayment = true;

            if (this.Client.ClientId > 0 && SelectedClientIdentDoc == null)
            {
                isProcess = false;
                MessageBox.Show("Для идентифицированного клиента не указан документ, удостоверяющий личность", "Внимание", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            if (isProcess)
            {
                isProcess = false;

                if (IsEmptyClient)
                {
                    if (HasClientIsPayments)
                    {
                        if (MessageBox.Show("Очистить данные о плательщике в оформленных платежах?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            isClear = true;
                            isUpdateHasClientPayment = false;
                            isProcess = true;
                        }
                    }
                }
                else
                {
                    if (HasClientIsPayments && HasNoClientIsPayments)
                    {
                        var answer = MessageBox.Show("Обновить данные плательщика во всех оформленных платежах (Да)\n или только в платежах с ранее заданной информацией о плательщике(Нет)?", "Внимание", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                        if (answer == MessageBoxResult.Yes)
                        {
                            isProcess = true;
                        }
                        else if(answer == MessageBoxResult.No)
                        {
                            isProcess = true;
                            isUpdateHasClientPayment = false;
                        }
                    }
                    else
                    {
                        if (MessageBox.Show("Установить данные плательщика во всех оформленных платежах?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            isProcess = true;
                        }
                    }
                }
            }
            
            if (isProcess)
            {
                try
                {
                    using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        lock (connection)
                        {
                            try
                            {
                                connection.BeginTransaction(ScriptState);

                                foreach (RRetailCommunalPayment payment in Payments)
                                {
                                    // A payment is updated when it already has a payer or when all
                                    // payments are to be updated. In clear mode the flag is false,
                                    // so only payments that have a payer are cleared.
                                    if (!String.IsNullOrEmpty(payment.ClientSourceDoc.Client.NAMF) || isUpdateHasClientPayment)
                                    {
                                        if (!isClear)
                                        {
                                            payment.ClientSourceDoc.Client = this.Client;
                                            payment.ClientSourceDoc.SelectedClientIdentDoc = this.SelectedClientIdentDoc;
                                        }
                                        else
                                        {
                                            payment.ClientSourceDoc.Client = new RHistoricalClient(true);
                                            payment.ClientSourceDoc.SelectedClientIdentDoc = null;
                                        }

                                        payment.Save(connection);
                                        // Accounting transactions of each changed payment are
                                        // removed in the same transaction. As a result,
                                        // OnOkCommand rejects these payments until they are
                                        // recalculated, which is what the message below asks for.
                                        RAccountingProcess.RemoveAccountingTransactions(connection, payment.OperationDocumentOnCreation, ScriptState.PHID);
                                    }
                                }
                                connection.Commit();
                                // After commit, the change flag is reset, the list is reloaded,
                                // the selection returns to the first row and manual mode is
                                // switched off.
                                ClientIsChanged = false;
                                objPayments = null;
                                RaisePropertyChanged(() => this.Payments);
                                MessageBox.Show("Информация о плательщике обновлена, необходимо выполнить перерасчет в измененных платежах!", "Внимание", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                SelectedIndex = 0;
                                if (ManualEditMode)
                                    ManualEditMode = false;
                            }
                            catch (RGeneralException ex)
                            {
                                if (connection.IsTransactionActive)
                                {
                                    connection.Rollback();
                                }
                                throw new RGeneralException(ex.ErrorCollection);
                            }
                            catch (Exception ex)
                            {
                                if (connection.IsTransactionActive)
                                {
                                    connection.Rollback();
                                }
                                throw new RGeneralException(ex.ToString());
                            }
                        }
                    }
                }
                catch (RGeneralException ex)
                {
                    ShowErrors(ex.ErrorCollection);
                }
            }
        }
        #endregion

        private void OnManualEdit()
        {
            ManualEditMode = true;
        }

        public ICommand CreatePaymentCommand
        {
            get
            {
                // Each read returns a new command object. No can-execute condition is given, so
                // callers such as DeletePayment and EditPayment rely on SelectedPayment being set.
                return new RDelegateCommand(() => CreatePayment());
            }
        }

        public ICommand EditPaymentCommand
        {
            get
            {
                return new RDelegateCommand(() => EditPayment());
            }
        }

        public ICommand DeletePaymentCommand
        {
            get
            {
                return new RDelegateCommand(() => DeletePayment());
            }
        }

        #region Применить, закрыть
        protected override void OnCloseCommand()
        {
            // Clears earlier errors so that exactly one code is left: USER_CANCEL when no payment
            // was made, USER_BREAK when payments exist.
            ScriptState.ErrorCollection.Clear();
            if (Payments.Count == 0)
            {
                ScriptState.AddError("USER_CANCEL", "");
            }
            else
            {
                ScriptState.AddError("USER_BREAK", "");
            }
            base.OnCloseCommand();
        }

        protected override bool OnCanOkCommand()
        {
            // OK is offered only while at least one payment exists.
            return base.OnCanOkCommand() && Payments.Count > 0;
        }

        /// <summary>
        /// Every payment must have at least one accounting transaction. For example, right after a
        /// payer update removed them, OK reports each such payment by ID. On success it either asks
        /// for a token first or completes the payments directly with a null token.
        /// </summary>
        protected override void OnOkCommand()
        {
            RErrorCollection errorCollection = new RErrorCollection();
            if (Payments.Count == 0)
            {
                errorCollection.AddRange(new RErrorCollection("TEXT", "Не создан ни один платеж!"));
            }
            else
            {
                foreach (RRetailCommunalPayment payment in Payments)
                {
                    if (payment.AccountingTransactions==null || payment.AccountingTransactions.Count == 0)
                    {
                        errorCollection.AddRange(new RErrorCollection("TEXT", "По платежу ИД=" + payment.ID + " не сформировано ни одного учетного документа"));
                    }
                }
            }

            if (errorCollection.Count == 0)
            {
                if (this.CashierUseToken)
                {
                    OnOk_SetToken();
                }
                else
                {
                    CompleteElements(null);
                }
            }
            else
            {
                ShowErrors(errorCollection);
            }
        }

        private void OnOk_SetToken()
        {
            IActivityParameters parameters = new ActivityParameters();
            // Token is reset before starting, so the child never shows the previous value. The
            // entered token comes back through OnChildModalActivityTerminate, which calls
            // CompleteElements.
            this.SetTokenActivity.Token = String.Empty;
            SetTokenActivity.Start(parameters, Activity as IVisualActivity, "Ожидание задания номера жетона");
        }

        public ICommand ClearClientCommand
        {
            get
            {
                return new RDelegateCommand(() => ClearClient());
            }
        }

        public ICommand SetClientCommand
        {
            get
            {
                return new RDelegateCommand(() => SetClientForPayments());
            }
        }

        public ICommand OnManualEditCommand
        {
            get
            {
                return new RDelegateCommand(() => OnManualEdit());
            }
        }


        /// <summary>
        /// In one transaction it saves the partial-rollback flag, then completes each payment's
        /// creation document, first saving the token into the payment when one was given. A null
        /// token leaves payments unsaved apart from completion. The base OK, which closes the
        /// screen, runs only when the commit succeeded; on failure the errors are shown and the
        /// screen stays open.
        /// </summary>
        void CompleteElements(string token)
        {
            RErrorCollection errorCollection = new RErrorCollection();
            bool completeOperationDocuments = false;
            try
            {
                using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (connection)
                    {
                        try
                        {
                            connection.BeginTransaction(ScriptState);
                            //Проставление признака-флага отката
                            SetPartialRollbackFlag(connection);
                            foreach (RRetailCommunalPayment payment in Payments)
                            {
                                if (token != null)
                                {
                                    // Saved before completion so that the token is stored with the
                                    // payment inside the same transaction.
                                    payment.ClientSourceDoc.TokenNumber = token;
                                    payment.Save(connection);
                                }
                                payment.OperationDocumentOnCreation.CompleteElement(connection);
                            }

                            connection.Commit();
                            completeOperationDocuments = true;
                        }
                        catch (RGeneralException ex)
                        {
                            if (connection.IsTransactionActive)
                            {
                                connection.Rollback();
                            }
                            throw new RGeneralException(ex.ErrorCollection);
                        }
                        catch (Exception ex)
                        {
                            if (connection.IsTransactionActive)
                            {
                                connection.Rollback();
                            }
                            throw new RGeneralException(ex.ToString());
                        }
                    }
                }
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }

            if (completeOperationDocuments)
            {
                base.OnOkCommand();
            }
        }
        #endregion
    }
}
