/*
 * Backs an edit screen for a frozen-assets record (ROesFreezeAssets): it loads or creates the
 * record, shows its FreezeAssetsInfo fields as bindable properties, and saves it in a transaction
 * when the user confirms. Most setters write straight into the record, then call CheckProperty and
 * raise a change notification, so field errors follow the latest input. The stoplist and decision
 * fields are not stored separately; they are numbered tokens inside one IdCode string, read and
 * rebuilt through the stoplist code helper. Three commands start typical operations to pick a
 * stoplist entry, an agreement's main account or a natural client, and each handler reads the
 * picked ID from SelectedObjectID. EditMode must be set before Oes is first read, because the lazy
 * Oes getter branches on it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.OuterModule.D2Document;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.DBCommon;
using QUARATOR.FinancialMonitoring;
using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.RefBook.RWS;
using QUARATOR.RefBooks;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.DALDAVEL;
using QUARATOR.Unity.Core;
using QUARATOR.UnknownClient;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels {
    /// <summary>
    /// Bindable properties read and write through Oes.FreezeAssetsInfo, so their values are held in
    /// one place; the client fields are the exception and reach Oes.ClientInfo only through
    /// SyncClientInfo at save time.
    /// </summary>
    public class OesFreezeAssetsEditViewModel : RBaseEditablePhaseViewModel {
        #region Fields
        /// <summary>
        /// Object type the primary operation document must carry; it is also used to create or
        /// fetch the record when there is no such document.
        /// </summary>
        private const long OesFreezeAssetsTypeId = 905;
        /// <summary>
        /// Object type used to load the client returned by the client-selection operation.
        /// </summary>
        private const long NaturalClientTypeId = 8;
        /// <summary>
        /// The service fields below are resolved from ServiceLocator on first access and then
        /// reused; the natural-client card field is also cleared when that child activity ends.
        /// </summary>
        private IFreezeAssetsStoplistSubjectCodeHelper m_FreezeAssetsStoplistSubjectCodeHelper;
        private ISuspectOperationController m_SuspectOperationController;
        private ICurrencyManager m_CurrencyManager;
        private IAccountManager m_AccountManager;
        private INaturalClientSimpleViewActivity m_NaturalClientSimpleViewActivity;
        /// <summary>
        /// Backing store for Oes; it stays null until the Oes getter loads it or the constructor
        /// assigns a new object.
        /// </summary>
        private ROesFreezeAssets m_Oes;
        private ICurrencyCollection m_ServicingCurrencies;
        private ICommand m_SetStoplistSubjectCommand;
        private ITypicalOperation m_SetStoplistSubjectTypicalOperation;
        /// <summary>
        /// The three parameter lists are reused. Each parameter-list property clears and refills
        /// its list on every read, and RunOperation then appends a SelectObject entry to that same
        /// instance.
        /// </summary>
        private RNamedNullableValueListBase objSetStoplistSubjectTypicalOperationParameterList = new RNamedNullableValueList();
        private ICommand m_SetAccountCommand;
        /// <summary>
        /// Holds the typical operation returned by SetAccountTypicalOperation, loaded on first
        /// read.
        /// </summary>
        public ITypicalOperation m_setAgreementTypicalOperation;
        /// <summary>
        /// NaturalClient and LegalClient have separate backing fields; IsNaturalClient, set by
        /// whichever setter ran last, decides which one SyncClientInfo writes.
        /// </summary>
        public INatural m_NaturalClient;
        public ILegal m_LegalClient;
        private RNamedNullableValueListBase m_objSetAgreementTypicalOperationParameterList = new RNamedNullableValueList();
        private ICommand m_SetClientCommand;
        private ITypicalOperation m_SetClientTypicalOperation;
        private RNamedNullableValueListBase objSetClientTypicalOperationParameterList = new RNamedNullableValueList();
        #endregion
        #region Constructors
        /// <summary>
        /// EditMode is copied from the activity first because the Oes getter depends on it. In new
        /// mode a blank record is created and, when the activity carries an agreement or client,
        /// that client is preselected. Otherwise the loaded record's member client is copied into
        /// NaturalClient or LegalClient. Any exception stops construction: it is recorded in
        /// ScriptState, the activity is terminated and the initial validation is skipped.
        /// </summary>
        public OesFreezeAssetsEditViewModel(IActivity activity): base(activity) {
            EditMode = ((OesFreezeAssetsEditActivity) activity).WorkingMode;
            try {
                //Если добавление, то создаем объект
                if(PhaseActivity.WorkingMode == ViewModelEditMode.NewObject) {
                    Oes = new ROesFreezeAssets(true);
                    if(PhaseActivity.Agree != null || PhaseActivity.Client != null) {
                        // When both an agreement and a client are present, the agreement owner is
                        // used.
                        var clientRef = PhaseActivity.Agree != null ? PhaseActivity.Agree.Owner : PhaseActivity.Client;
                        // A type ID of 8, the same value as NaturalClientTypeId, selects the
                        // natural branch; every other type goes to the legal branch.
                        if(clientRef.TypeID == 8) {
                            NaturalClient = clientRef as INatural;
                        }
                        else {
                            LegalClient = clientRef as ILegal;

                        }
                    }
                }
                else {
                    // This read of Oes runs the lazy load. Both checks run, so if both flags were
                    // true the legal setter would run last and IsNaturalClient would end false.
                    if(Oes.ClientInfo.IsNaturalMember) {
                        NaturalClient = (INatural) Oes.ClientInfo.Client;
                        // Assigned only here and without a change notification.
                        IsClientparamsVisible = true;
                    }
                    if(Oes.ClientInfo.IsLegalMember) {
                        LegalClient = (ILegal) Oes.ClientInfo.Client;
                        IsClientparamsVisible = true;
                    }
                }
            }
            catch(Exception ex) {
                // The list is cleared first so that, after termination, ScriptState holds only
                // this exception.
                ScriptState.ErrorCollection.Clear();
                ScriptState.ErrorCollection.Add(ex);
                Activity.Terminate();
                return;
            }
            // This runs once the object has been prepared, so the initial field errors are shown
            // as soon as the screen opens.
            CheckProperty();
        }
        #endregion
        #region Properties
        /// <summary>
        /// Resolved once on first use; every IdCode token read and write goes through this helper.
        /// </summary>
        private IFreezeAssetsStoplistSubjectCodeHelper FreezeAssetsStoplistSubjectCodeHelper {
            get {
                if(m_FreezeAssetsStoplistSubjectCodeHelper == null) {
                    m_FreezeAssetsStoplistSubjectCodeHelper = ServiceLocator.Instance.Resolve<IFreezeAssetsStoplistSubjectCodeHelper>();
                }
                return m_FreezeAssetsStoplistSubjectCodeHelper;
            }
        }
        private ISuspectOperationController SuspectOperationController {
            get {
                if(m_SuspectOperationController == null) {
                    m_SuspectOperationController = ServiceLocator.Instance.Resolve<ISuspectOperationController>();
                }
                return m_SuspectOperationController;
            }
        }
        protected ICurrencyManager CurrencyManager {
            get {
                if(m_CurrencyManager == null) {
                    m_CurrencyManager = ServiceLocator.Instance.Resolve<ICurrencyManager>();
                }
                return m_CurrencyManager;
            }
        }
        /// <summary>
        /// Счета
        /// </summary>
        protected IAccountManager AccountManager {
            get {
                if(m_AccountManager == null) {
                    m_AccountManager = ServiceLocator.Instance.Resolve<IAccountManager>();
                }
                return m_AccountManager;
            }
        }
        /// <summary>
        /// Resolved anew on each access rather than cached.
        /// </summary>
        protected IMessageBoxService MessageBox {
            get {
                return ServiceLocator.Instance.Resolve<IMessageBoxService>();
            }
        }
        /// <summary>
        /// Карточка ФЛ
        /// </summary>
        private INaturalClientSimpleViewActivity NaturalClientSimpleViewActivity {
            get {
                if(m_NaturalClientSimpleViewActivity == null) {
                    m_NaturalClientSimpleViewActivity = ServiceLocator.Instance.Resolve<INaturalClientSimpleViewActivity>();
                }
                return m_NaturalClientSimpleViewActivity;
            }
        }
        /// <summary>
        /// Both flags come from IsCanEditObject and are exact opposites.
        /// </summary>
        public bool IsEnabled { get { return IsCanEditObject; } }
        public bool IsReadOnly { get { return !IsCanEditObject; } }
        /// <summary>
        /// Yields null when the activity has another type, but the constructor's direct cast would
        /// already throw in that case.
        /// </summary>
        protected OesFreezeAssetsEditActivity PhaseActivity {
            get { return Activity as OesFreezeAssetsEditActivity; }
        }
        /// <summary>
        /// Loads the record on first read. With exactly one operation document, the ID and type
        /// come from that document, and a type other than OesFreezeAssetsTypeId throws
        /// RGeneralException. Without one, the ID comes from the activity's OesId, whose Value
        /// throws if it is null. Editing mode creates an instance and calls Load, and in the
        /// document path new mode does the same; viewing mode asks the factory's GetObject. Any
        /// other mode leaves the result null.
        /// </summary>
        public ROesFreezeAssets Oes {
            get {
                if(m_Oes == null) {
                    //в случае BPM процессов
                    if(ScriptState.OperationDocuments.Count == 1) {
                        // The document must be an IDraftOperationDocument, or this cast throws.
                        decimal oesId = ((IDraftOperationDocument) ScriptState.OperationDocuments[0]).PrimaryObjectID;
                        long typeId = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                        if(typeId != OesFreezeAssetsTypeId) {
                            throw new RGeneralException($"Неверный тип объекта в основном элементе ({typeId})");
                        }
                        if(EditMode == ViewModelEditMode.EditingObject || EditMode == ViewModelEditMode.NewObject) {
                            m_Oes = RBusinessObjectFactory.Current.CreateObject(typeId) as ROesFreezeAssets;
                            m_Oes.ID = oesId;
                            m_Oes.Load();
                        }
                        else if(EditMode == ViewModelEditMode.ViewingObject) {
                            m_Oes = RBusinessObjectFactory.Current.GetObject(oesId, typeId) as ROesFreezeAssets;
                        }
                        ((OesFreezeAssetsEditActivity) Activity).OesId = oesId;
                    }
                    else if(EditMode == ViewModelEditMode.EditingObject) {
                        m_Oes = RBusinessObjectFactory.Current.CreateObject(OesFreezeAssetsTypeId) as ROesFreezeAssets;
                        m_Oes.ID = ((OesFreezeAssetsEditActivity) Activity).OesId.Value;
                        m_Oes.Load();
                    }
                    else if(EditMode == ViewModelEditMode.ViewingObject) {
                        m_Oes = RBusinessObjectFactory.Current.GetObject(((OesFreezeAssetsEditActivity) Activity).OesId.Value, OesFreezeAssetsTypeId) as ROesFreezeAssets;
                    }
                }
                return m_Oes;
            }
            set {
                m_Oes = value;
            }
        }
        /// <summary>
        /// ID returned by the last finished selection operation, with 0 meaning nothing was picked;
        /// each handler reads it right after OperationFinishedHandler sets it.
        /// </summary>
        protected decimal SelectedObjectID { get; set; }
        #endregion
        #region Methods
        /// <summary>
        /// Recomputes the errors for the whole form from the current values. Each rule either adds
        /// or removes the error keyed by a property name, so the rules for fields hidden by the
        /// current reason or asset type clear their own errors when the choice changes. It is
        /// virtual, and the constructor calls it once after the record is ready.
        /// </summary>
        protected virtual void CheckProperty() {
            // Основание замораживания
            if(SelectedFreezeReason == FreezeAssetsReason.NotSet) {
                AddError("SelectedFreezeReason", new RError("TEXT", "Основание замораживания должно быть задано"));
            }
            else {
                RemoveError("SelectedFreezeReason");
            }
            // An IdCode longer than 24 characters flags both stoplist number fields. The Reason1
            // checks below clear those errors only when the length is 24 or less, so the flag
            // stays for Reason1. The Reason2 branch removes both errors again.
            if(SelectedFreezeReason != FreezeAssetsReason.NotSet) {

                if(Oes.FreezeAssetsInfo.IdCode.Length > 24) {
                    AddError("StoplistNumber", new RError("TEXT", "Превышено максимально допустимое количество знаков"));
                    AddError("StoplistSubjectNumber", new RError("TEXT", "Превышено максимально допустимое количество знаков"));
                }
                else {
                    RemoveError("StoplistNumber");
                    RemoveError("StoplistSubjectNumber");
                }
            }

            // Reason1 (stoplist) needs the stoplist date, number and subject number, and drops the
            // decision errors. For example, with a blank stoplist number the "must be set" error
            // replaces any earlier one.
            if(SelectedFreezeReason == FreezeAssetsReason.Reason1) {
                if(StoplistDate == null) {
                    AddError("StoplistDate", new RError("TEXT", "Дата перечня должна быть задана"));
                }
                else {
                    RemoveError("StoplistDate");
                }
                if(string.IsNullOrWhiteSpace(StoplistNumber)) {
                    AddError("StoplistNumber", new RError("TEXT", "Номер перечня должен быть задан"));
                }
                else if(Oes.FreezeAssetsInfo.IdCode.Length <= 24) {
                    RemoveError("StoplistNumber");
                }
                if(StoplistSubjectNumber == null) {
                    AddError("StoplistSubjectNumber", new RError("TEXT", "Номер записи должен быть задан"));
                }
                else if(Oes.FreezeAssetsInfo.IdCode.Length <= 24) {
                    RemoveError("StoplistSubjectNumber");
                }
                RemoveError("DecisionDate");
                RemoveError("DecisionNumber");
            }
            else if(SelectedFreezeReason == FreezeAssetsReason.Reason2) {
                if(DecisionDate == null) {
                    AddError("DecisionDate", new RError("TEXT", "Дата решения должна быть задана"));
                }
                else {
                    RemoveError("DecisionDate");
                }
                if(DecisionNumber == null) {
                    AddError("DecisionNumber", new RError("TEXT", "Номер решения должен быть задан"));
                }
                else {
                    RemoveError("DecisionNumber");
                }
                RemoveError("StoplistDate");
                RemoveError("StoplistNumber");
                RemoveError("StoplistSubjectNumber");
            }
            // Вид имущества
            if(SelectedAssetsType == FrozenAssetsType.NotSet) {
                AddError("SelectedAssetsType", new RError("TEXT", "Вид имущества должен быть задан"));
            }
            else {
                RemoveError("SelectedAssetsType");
            }
            // Счет
            if(SelectedAssetsType != FrozenAssetsType.Stocks && SelectedAssetsType != FrozenAssetsType.SafeCell) {
                if(string.IsNullOrWhiteSpace(AccountNumber)) {
                    AddError("AccountNumber", new RError("TEXT", "Счет должен быть задан"));
                }
                else {
                    RemoveError("AccountNumber");
                }
            }
            else {
                RemoveError("AccountNumber");
            }
            // Сумма
            if(SelectedAssetsType == FrozenAssetsType.Cashless || SelectedAssetsType == FrozenAssetsType.Cash || SelectedAssetsType == FrozenAssetsType.ElectronicAssets) {
                if(AssetsSumAmount == null || AssetsSumAmount == 0) {
                    AddError("AssetsSumAmount", new RError("TEXT", "Сумма должна быть задана"));
                }
                else {
                    RemoveError("AssetsSumAmount");
                }

                if(AssetsSumAmountInRubEquivalent == null || AssetsSumAmountInRubEquivalent == 0) {
                    AddError("AssetsSumAmountInRubEquivalent", new RError("TEXT", "Сумма в рублевом эквиваленте должна быть задана"));
                }
                else {
                    RemoveError("AssetsSumAmountInRubEquivalent");
                }
            }
            else {
                RemoveError("AssetsSumAmount");
                RemoveError("AssetsSumAmountInRubEquivalent");
            }

            //Параметры бумаг
            if(SelectedAssetsType == FrozenAssetsType.Stocks && SelectedStocksType == FrozenStocksType.NotSet) {
                AddError("SelectedStocksType", new RError("TEXT", "Тип ценных бумаг должен быть задан"));
            }
            else {
                RemoveError("SelectedStocksType");
            }
        }
        protected void RefreshAllProperties() {
            RaisePropertyChanged(null);
        }
        /// <summary>
        /// Adds a client-required error on top of the base validation. IsClientSet becomes true
        /// only when a client setter runs, including the preselection in the constructor. Reading
        /// NaturalClient creates a placeholder but does not set the flag.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            IErrorCollection error = new RErrorCollection();
            if(!IsClientSet) {
                error.Add(new RError("TEXT", "Клиент должен быть задан"));
            }
            ErrorCollection.AddRange(error);
        }
        /// <summary>
        /// Starts the given typical operation in a newly resolved IOperationEngineActivity and
        /// hooks the handler to its Terminated event, so the handler runs once the operation ends.
        /// A null operation does nothing. SelectObject=true is appended to the given list, or to a
        /// new list when none is given.
        /// </summary>
        protected void RunOperation(ITypicalOperation typicalOperation, RNamedNullableValueListBase operationParameters, Action<IActivity> handler)
        {

            if(typicalOperation != null) {
                RNamedNullableValueListBase inputParams;
                if(operationParameters != null) {
                    inputParams = operationParameters;
                }
                else {
                    inputParams = new RNamedNullableValueList();
                }
                RNamedNullableValue val = new RNamedNullableValue("SelectObject", new BoolWrapper(true));
                inputParams.Add(val);

                IOperationEngineActivity operationActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                operationActivity.Terminated += new TerminateEventHandler(handler);
                operationActivity.Start(typicalOperation, inputParams);
            }
        }
        /// <summary>
        /// Turns the finished operation's result into SelectedObjectID. The result object is cast
        /// to IBankOperationResult. A null Value gives 0, and any other Value goes through
        /// Convert.ToDecimal; for example, a Value of 12345 gives 12345m.
        /// </summary>
        protected void OperationFinishedHandler(IActivity sender) {
            sender.Terminated -= new TerminateEventHandler(OperationFinishedHandler);
            IBankOperationResult result = (IBankOperationResult) sender.Result.ResultObject;

            if(result.Value == null)
                SelectedObjectID = 0;
            else
                SelectedObjectID = Convert.ToDecimal(result.Value);
        }
        /// <summary>
        /// SyncClientInfo must run before Save so that the chosen natural or legal client is
        /// written into Oes.ClientInfo. The method is virtual, so derived view models can change
        /// what is saved.
        /// </summary>
        protected virtual void SaveOES(IRSaveProvider provider) {
            SyncClientInfo();
            Oes.Save(provider);
        }
        /// <summary>
        /// Asks for confirmation, then saves inside a transaction on a pooled save provider. If an
        /// RGeneralException occurs, the transaction is rolled back and its errors are shown; if
        /// the user answers OK, the save is tried once more. base.OnOkCommand, which completes the
        /// screen, is called only after a commit. Every failure path rolls back only when a
        /// transaction is still active.
        /// </summary>
        protected override void OnOkCommand() {
            string message = "Сохранить?";
            MessageBoxServiceResult result = MessageBox.Show(message, "Подтверждение операции", MessageBoxServiceButton.OKCancel, MessageBoxServiceImage.Question);
            if(result == MessageBoxServiceResult.OK) {
                // The using block disposes the provider on every path. The lock keeps any other
                // code that locks the same provider from using it during the save.
                using(IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider()) {
                    lock(saveProvider) {
                        try {
                            saveProvider.BeginTransaction(ScriptState);
                            SaveOES(saveProvider);
                            saveProvider.Commit();
                            base.OnOkCommand();
                        }
                        catch(RGeneralException e) {
                            // The check avoids a rollback when the exception came before the
                            // transaction opened or after the commit.
                            if(saveProvider.IsTransactionActive)
                                saveProvider.Rollback();
                            // здесь происходит обработка ошибок
                            bool isOkPressed = ShowErrors(e.ErrorCollection);
                            if(isOkPressed) {
                                try {
                                    saveProvider.BeginTransaction(ScriptState);
                                    SaveOES(saveProvider);
                                    saveProvider.Commit();
                                    base.OnOkCommand();
                                }
                                catch(RGeneralException SaveEx) {
                                    if(SaveEx.ErrorCollection.GetOnlyErrorsCollection.Count > 0) // открытие транзакции не произошло
                                        {
                                        if(saveProvider.IsTransactionActive)
                                            saveProvider.Rollback();
                                        ScriptState.ErrorCollection.Add(SaveEx);
                                        ShowErrors(SaveEx.ErrorCollection);
                                    }
                                    else if(saveProvider.IsTransactionActive) {
                                        saveProvider.Commit();
                                        base.OnOkCommand();
                                    }
                                }
                                catch(Exception ex) {
                                    if(saveProvider.IsTransactionActive)
                                        saveProvider.Rollback();
                                    ScriptState.ErrorCollection.Add(ex);
                                    ShowErrors(ex);
                                }
                            }
                        }
                        catch(Exception ex) {
                            if(saveProvider.IsTransactionActive)
                                saveProvider.Rollback();
                            ScriptState.ErrorCollection.Add(ex);
                            ShowErrors(ex);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// OK stays disabled while any temporary error remains, on top of the base condition.
        /// </summary>
        protected override bool OnCanOkCommand() {
            return base.OnCanOkCommand() && GetTemporaryErrors.Count() == 0;
        }
        /// <summary>
        /// Replaces any collected errors with RError.USER_CANCEL before the screen closes, so
        /// ScriptState records a cancellation and not earlier failures.
        /// </summary>
        protected override void OnCloseCommand() {
            ScriptState.ErrorCollection.Clear();
            ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
            base.OnCloseCommand();
        }
        #endregion
        #region Public properties
        [DateType]
        [Required(ErrorMessage = "Дата замораживания должна быть задана")]
        public DateTime FreezeDate {
            get {
                return Oes.FreezeAssetsInfo.FreezeDate;
            }
            // Keeps the time of day already stored and takes only the date from the new value. For
            // example, if 14:25:30 is stored and a value of another day at midnight arrives, the
            // result is that day at 14:25:30.
            set {
                var oldTime = Oes.FreezeAssetsInfo.FreezeDate.TimeOfDay;

                var hours = oldTime.Hours;
                var minutes = oldTime.Minutes;
                var seconds = oldTime.Seconds;

                Oes.FreezeAssetsInfo.FreezeDate = value.Date.AddHours(hours).AddMinutes(minutes).AddSeconds(seconds);
                CheckProperty();
                RaisePropertyChanged(() => FreezeDate);
            }
        }

        public IDictionary<FreezeAssetsReason, string> FreezeReasonList {
            get {
                return EnumUtility.GetDictionary<FreezeAssetsReason>(false);
            }
        }

        public FreezeAssetsReason SelectedFreezeReason {
            get {
                return Oes.FreezeAssetsInfo.Reason;
            }
            // A new reason resets IdCode through InitIdCode, so the stoplist or decision tokens
            // entered for the previous reason are replaced by whatever initial code the helper
            // returns for the new reason. Validation then runs again, and the two grid parts
            // announce their visibility.
            set {
                Oes.FreezeAssetsInfo.Reason = value;
                InitIdCode();
                CheckProperty();
                RaisePropertyChanged(() => SelectedFreezeReason);
                RaisePropertyChanged(() => IsGridPart1Visible);
                RaisePropertyChanged(() => IsGridPart2Visible);
            }
        }

        /// <summary>
        /// The hour part of FreezeDate's time of day, from 0 to 23.
        /// </summary>
        public int FreezeHours {
            get {
                return FreezeDate.TimeOfDay.Hours;
            }
            set {
                var oldTime = FreezeDate.TimeOfDay;

                var hours = oldTime.Hours;
                var minutes = oldTime.Minutes;
                var seconds = oldTime.Seconds;

                FreezeDate = FreezeDate.Date.AddHours(value).AddMinutes(minutes).AddSeconds(seconds);
            }
        }
        /// <summary>
        /// The minute part of FreezeDate's time of day, from 0 to 59.
        /// </summary>
        public int FreezeMinutes {
            get {
                return FreezeDate.TimeOfDay.Minutes;
            }
            set {
                var oldTime = FreezeDate.TimeOfDay;

                var hours = oldTime.Hours;
                var minutes = oldTime.Minutes;
                var seconds = oldTime.Seconds;

                FreezeDate = FreezeDate.Date.AddHours(hours).AddMinutes(value).AddSeconds(seconds);
            }
        }
        /// <summary>
        /// The second part of FreezeDate's time of day, from 0 to 59.
        /// </summary>
        public int FreezeSeconds {
            get {
                return FreezeDate.TimeOfDay.Seconds;
            }
            set {
                var oldTime = FreezeDate.TimeOfDay;

                var hours = oldTime.Hours;
                var minutes = oldTime.Minutes;
                var seconds = oldTime.Seconds;

                FreezeDate = FreezeDate.Date.AddHours(hours).AddMinutes(minutes).AddSeconds(value);
            }
        }
        /// <summary>
        /// Дополнительная информация
        /// </summary>
        public string AdditionalInformation {
            get {
                return Oes.FreezeAssetsInfo.AdditionalInformation;
            }
            set {
                Oes.FreezeAssetsInfo.AdditionalInformation = value;
                RaisePropertyChanged(() => AdditionalInformation);
            }
        }
        #region Основание замораживания
        /// <summary>
        /// Part 1 shows the stoplist fields for Reason1 and part 2 shows the decision fields for
        /// Reason2, the same split CheckProperty uses; NotSet shows neither.
        /// </summary>
        public bool IsGridPart1Visible {
            get {
                return SelectedFreezeReason == FreezeAssetsReason.Reason1;
            }
        }
        public bool IsGridPart2Visible {
            get {
                return SelectedFreezeReason == FreezeAssetsReason.Reason2;
            }
        }
        #endregion
        #region Замороженное имущество
        /// <summary>
        /// Возвращает список видов имуществ из перечня. 
        /// </summary>
        public IDictionary<FrozenAssetsType, string> AssetsTypeList {
            get {
                return EnumUtility.GetDictionary<FrozenAssetsType>(false);
            }
        }
        /// <summary>
        /// Выбранный вид имущества.
        /// </summary>
        public FrozenAssetsType SelectedAssetsType {
            get {
                return Oes.FreezeAssetsInfo.AssetsType;
            }
            // The new type is stored first, so the validation run by the nested setters below
            // already sees it. Data the new type does not use is then cleared. The account is
            // emptied for Stocks and SafeCell, both sums are nulled for Stocks, PreciousMetals,
            // Other and SafeCell, and the stock prices are nulled for any type other than Stocks.
            // The sums are assigned directly, while the account and stock prices go through their
            // setters. For example, switching to Stocks empties the account and both sums but
            // keeps the stock prices.
            set {
                Oes.FreezeAssetsInfo.AssetsType = value;
                if(value == FrozenAssetsType.Stocks || value == FrozenAssetsType.SafeCell) {
                    AccountNumber = string.Empty;
                }
                if(value == FrozenAssetsType.Stocks || value == FrozenAssetsType.PreciousMetals || value == FrozenAssetsType.Other || value == FrozenAssetsType.SafeCell) {
                    Oes.FreezeAssetsInfo.AssetsSum = null;
                    Oes.FreezeAssetsInfo.AssetsSumInRubEquivalent = null;
                }
                if(value != FrozenAssetsType.Stocks) {
                    TotalMarketStockPriceAmount = null;
                    TotalNominalStockPriceAmount = null;
                }
                CheckProperty();
                RaisePropertyChanged(() => SelectedAssetsType);
                RaisePropertyChanged(() => IsStocksParamsVisible);
                RaisePropertyChanged(() => IsSumParamsVisible);
                RaisePropertyChanged(() => IsAccountVisible);
                RaisePropertyChanged(() => IsClientVisible);
                RaisePropertyChanged(() => IsAccountNumberReadOnly);
            }
        }
        /// <summary>
        /// Счет замораживаемого имущества
        /// </summary>
        public string AccountNumber {
            get {
                return Oes.FreezeAssetsInfo.AccountNumber;
            }
            set {
                Oes.FreezeAssetsInfo.AccountNumber = value;
                CheckProperty();
                RaisePropertyChanged(() => AccountNumber);
            }
        }
        /// <summary>
        /// These are exactly the three types for which SetAccountCommand is enabled, so for them
        /// the account is filled from the chosen agreement's main account.
        /// </summary>
        public bool IsAccountNumberReadOnly {
            get {
                return SelectedAssetsType == FrozenAssetsType.Cashless ||
                    SelectedAssetsType == FrozenAssetsType.PreciousMetals ||
                    SelectedAssetsType == FrozenAssetsType.Other;
            }
        }
        /// <summary>
        /// Видимость счета замораживаемого имущества
        /// </summary>
        public bool IsAccountVisible {
            get {
                return SelectedAssetsType != FrozenAssetsType.Stocks && SelectedAssetsType != FrozenAssetsType.SafeCell;
            }
        }

        /// <summary>
        /// True only for Cashless and PreciousMetals. For these types the client comes from the
        /// agreement picked by SetAccountCommand, not from SetClientCommand.
        /// </summary>
        public bool IsClientVisible {
            get {
                return SelectedAssetsType == FrozenAssetsType.Cashless || SelectedAssetsType == FrozenAssetsType.PreciousMetals;
            }
        }
        /// <summary>
        /// Видимость параметров замораживаемого имущества - суммы и сумы в рублевом эквиваленте.
        /// </summary>
        public bool IsSumParamsVisible {
            get {
                return SelectedAssetsType == FrozenAssetsType.Cashless || SelectedAssetsType == FrozenAssetsType.Cash || SelectedAssetsType == FrozenAssetsType.ElectronicAssets;
            }
        }
        /// <summary>
        /// Видимость параметров ценных бумаг.
        /// </summary>
        public bool IsStocksParamsVisible {
            get {
                return SelectedAssetsType == FrozenAssetsType.Stocks;
            }
        }
        /// <summary>
        /// Создание поручения из договора
        /// </summary>
        public bool IsOuterClient {
            get {
                return PhaseActivity.Agree != null || PhaseActivity.Client != null;
            }
        }
        #endregion
        #region Перечень, субъект перечня, решение
        /// <summary>
        /// Номер перечня
        /// </summary>
        [Required(ErrorMessage = "Номер перечня должен быть задан")]
        public string StoplistNumber {
            get {
                return GetIdCodeToken(2);
            }
            // Writes token 2 of IdCode, the same slot DecisionNumber uses. Blank or whitespace
            // input is ignored, so this setter cannot clear the number.
            set {
                if(!string.IsNullOrWhiteSpace(value)) {
                    SetIdCodeToken(value, 2);
                    CheckProperty();
                    RaisePropertyChanged(() => StoplistNumber);
                }
            }
        }
        [DateType]
        [Required(ErrorMessage = "Дата перечня должна быть задана")]
        public DateTime? StoplistDate {

            // Reads token 1 and parses it strictly as ddMMyyyy; a missing token or one that does
            // not match reads as null.
            get {
                var token = GetIdCodeToken(1);
                DateTime? result = null;
                if(DateTime.TryParseExact(token, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDate)) {
                    result = parsedDate;
                }
                return result;

            }
            // Writes the date as an eight-digit ddMMyyyy token in slot 1. A null value is ignored,
            // so the date cannot be cleared here.
            set {
                if(value.HasValue) {
                    var token = value.Value.ToString("ddMMyyyy");
                    SetIdCodeToken(token, 1);
                    CheckProperty();
                    RaisePropertyChanged(() => StoplistDate);
                }
            }
        }
        /// <summary>
        /// Номер записи в перечне
        /// </summary>

        public decimal? StoplistSubjectNumber {

            // Token 3 parsed with decimal.TryParse under the current culture; text that does not
            // parse reads as null.
            get {
                var token = GetIdCodeToken(3);
                decimal? result = null;
                if(decimal.TryParse(token, out decimal parsedDecimal)) {
                    result = parsedDecimal;
                }
                return result;
            }
            // The decimal is passed to the helper as an object, and the helper turns it into token
            // text. A null value is ignored.
            set {
                if(value.HasValue) {
                    SetIdCodeToken(value, 3);
                    CheckProperty();
                    RaisePropertyChanged(() => StoplistSubjectNumber);
                }
            }
        }
        /// <summary>
        /// Дата решения
        /// </summary>
        [DateType]
        [Required(ErrorMessage = "Дата решения должна быть задана")]
        public DateTime? DecisionDate {

            // Uses the same token 1 as StoplistDate, so both properties show the same stored date;
            // the selected reason decides which one the screen displays.
            get {
                var token = GetIdCodeToken(1);
                DateTime? result = null;
                if(DateTime.TryParseExact(token, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDate)) {
                    result = parsedDate;
                }
                return result;

            }
            set {
                if(value.HasValue) {
                    var token = value.Value.ToString("ddMMyyyy");
                    SetIdCodeToken(token, 1);
                    CheckProperty();
                    RaisePropertyChanged(() => DecisionDate);
                }
            }
        }
        /// <summary>
        /// Номер решения о приостановлении или замораживании
        /// </summary>
        [Required(ErrorMessage = "Номер решения должен быть задан")]
        public decimal? DecisionNumber {
            // Uses the same token 2 as StoplistNumber. If that token holds non-numeric text, this
            // property reads as null.
            get {
                var token = GetIdCodeToken(2);
                decimal? result = null;
                if(decimal.TryParse(token, out decimal parsedDecimal)) {
                    result = parsedDecimal;
                }
                return result;
            }
            set {
                if(value.HasValue) {
                    SetIdCodeToken(value, 2);
                    CheckProperty();
                    RaisePropertyChanged(() => DecisionNumber);
                }
            }
        }
        #endregion

        #region Параметры
        /// <summary>
        /// Сумма замораживаемого имущества.
        /// </summary>
        [CurrencyType]
        [Range(1, 99999999999999999.99, ErrorMessage = "Сумма должна быть задана")]
        public decimal? AssetsSumAmount {
            get {
                return Oes.FreezeAssetsInfo.AssetsSum.Amount;
            }
            // Stores the amount, then recomputes the resident-currency equivalent through that
            // property's setter, which also validates and notifies. In the resident currency the
            // amount is copied unchanged; for example, 1000 gives an equivalent of 1000. For any
            // other currency the value comes from GetResidentCurrencySumEquivalent.
            set {
                ISum assetsSum = Oes.FreezeAssetsInfo.AssetsSum;
                assetsSum.Amount = value;
                Oes.FreezeAssetsInfo.AssetsSum = assetsSum;
                if(assetsSum.Currency == CurrencyManager.ResidentCurrency) {
                    AssetsSumAmountInRubEquivalent = assetsSum.Amount;
                }
                else {
                    AssetsSumAmountInRubEquivalent = assetsSum.GetResidentCurrencySumEquivalent().Amount;
                }
                CheckProperty();
                RaisePropertyChanged(() => AssetsSumAmount);
            }
        }
        /// <summary>
        /// Валюта замораживаемого имущества.
        /// </summary>
        [EquivalentCurrencyType(new int[] { 1, 2 })]
        public ICurrency AssetsCurrency {
            get {
                return Oes.FreezeAssetsInfo.AssetsSum.Currency;
            }
            // When the resident currency is chosen, the equivalent amount is made equal to the
            // amount by writing the ISum directly, so that setter's validation does not run here;
            // CheckProperty below covers it. For other currencies the equivalent keeps its value
            // until the amount is set again. The read-only state of the equivalent field is
            // announced again.
            set {
                ISum assetsSum = Oes.FreezeAssetsInfo.AssetsSum;
                assetsSum.Currency = value;
                Oes.FreezeAssetsInfo.AssetsSum = assetsSum;
                if(assetsSum.Currency == CurrencyManager.ResidentCurrency) {
                    ISum assetsSumInRubEquivalent = Oes.FreezeAssetsInfo.AssetsSumInRubEquivalent;
                    assetsSumInRubEquivalent.Amount = assetsSum.Amount;
                    Oes.FreezeAssetsInfo.AssetsSumInRubEquivalent = assetsSumInRubEquivalent;
                }
                CheckProperty();
                RaisePropertyChanged(() => AssetsCurrency);
                RaisePropertyChanged(() => IsAssetsSumAmountInRubEquivalentReadOnly);
            }
        }
        /// <summary>
        /// Сумма замораживаемого имущества в рублевом эквиваленте
        /// </summary>
        [CurrencyType]
        [Range(1, 99999999999999999.99, ErrorMessage = "Сумма должна быть задана")]
        public decimal? AssetsSumAmountInRubEquivalent {
            get {
                return Oes.FreezeAssetsInfo.AssetsSumInRubEquivalent.Amount;
            }
            // Editable only when the currency is not the resident one (see
            // IsAssetsSumAmountInRubEquivalentReadOnly). Otherwise the AssetsSumAmount and
            // AssetsCurrency setters keep it equal to the amount.
            set {
                ISum assetsSumInRubEquivalent = Oes.FreezeAssetsInfo.AssetsSumInRubEquivalent;
                assetsSumInRubEquivalent.Amount = value;
                Oes.FreezeAssetsInfo.AssetsSumInRubEquivalent = assetsSumInRubEquivalent;

                CheckProperty();
                RaisePropertyChanged(() => AssetsSumAmountInRubEquivalent);

            }
        }
        /// <summary>
        /// Доступные валюты операции.
        /// </summary>
        public ICurrencyCollection ServicingCurrencies {
            // Read from CurrencyManager once and then cached.
            get {
                if(m_ServicingCurrencies == null) {
                    m_ServicingCurrencies = CurrencyManager.CurrencyServicingCollection;
                }
                return m_ServicingCurrencies;
            }
        }
        public bool IsAssetsSumAmountInRubEquivalentReadOnly {
            get {
                // Read-only in a read-only form, or whenever the currency is the resident one,
                // because the equivalent then mirrors the amount.
                return IsReadOnly || AssetsCurrency == CurrencyManager.ResidentCurrency;
            }
        }
        #endregion
        #region Параметры ценных бумаг
        /// <summary>
        /// Возвращает тип (категорию) ценной бумаги. 
        /// </summary>
        public IDictionary<FrozenStocksType, string> StocksTypeList {
            get {
                return EnumUtility.GetDictionary<FrozenStocksType>(false);
            }
        }
        /// <summary>
        /// Выбранный тип (категорию) ценной бумаги.
        /// </summary>
        public FrozenStocksType SelectedStocksType {
            get {
                return Oes.FreezeAssetsInfo.StocksType;
            }
            set {
                Oes.FreezeAssetsInfo.StocksType = value;
                CheckProperty();
                RaisePropertyChanged(() => SelectedStocksType);
            }
        }
        /// <summary>
        /// Номинальная стоимость всего пакета ценных бумаг Сумма
        /// </summary>
        [CurrencyType]
        [Range(1, 99999999999999999.99, ErrorMessage = "Сумма должна быть задана")]
        public decimal? TotalNominalStockPriceAmount {
            get {
                return Oes.FreezeAssetsInfo.TotalNominalStockCost.Amount;
            }
            // Only the Amount of the ISum changes; its currency is left as stored.
            // SelectedAssetsType nulls this amount for every type except Stocks.
            set {
                ISum totalNominalStockCost = Oes.FreezeAssetsInfo.TotalNominalStockCost;
                totalNominalStockCost.Amount = value;
                Oes.FreezeAssetsInfo.TotalNominalStockCost = totalNominalStockCost;
                CheckProperty();
                RaisePropertyChanged(() => TotalNominalStockPriceAmount);
            }
        }
        /// <summary>
        /// Рыночная стоимость всего пакета ценных бумаг Сумма.
        /// </summary>
        [CurrencyType]
        [Range(1, 99999999999999999.99, ErrorMessage = "Сумма должна быть задана")]
        public decimal? TotalMarketStockPriceAmount {
            get {
                return Oes.FreezeAssetsInfo.TotalMarketStockCost.Amount;
            }
            // Works like TotalNominalStockPriceAmount and is cleared under the same condition.
            set {
                ISum totalMarketStockCost = Oes.FreezeAssetsInfo.TotalMarketStockCost;
                totalMarketStockCost.Amount = value;
                Oes.FreezeAssetsInfo.TotalMarketStockCost = totalMarketStockCost;
                CheckProperty();
                RaisePropertyChanged(() => TotalMarketStockPriceAmount);
            }
        }
        #endregion

        #endregion

        #region Idcode's methods
        /// <summary>
        /// Asks the helper for the token at the given slot of the current IdCode. The slots used
        /// are 1 for the date, 2 for the number and 3 for the stoplist subject number.
        /// </summary>
        private string GetIdCodeToken(int position) {
            return FreezeAssetsStoplistSubjectCodeHelper.GetIdCodeToken(Oes.FreezeAssetsInfo.IdCode, position);
        }

        /// <summary>
        /// The helper returns a rebuilt IdCode, which replaces the stored one. All five
        /// token-backed properties are then notified, because the stoplist and decision properties
        /// share slots 1 and 2.
        /// </summary>
        private void SetIdCodeToken(object value, int position) {
            Oes.FreezeAssetsInfo.IdCode = FreezeAssetsStoplistSubjectCodeHelper.SetIdCodeToken(Oes.FreezeAssetsInfo.IdCode, value, position);
            RaisePropertyChanged(() => StoplistDate);
            RaisePropertyChanged(() => StoplistNumber);
            RaisePropertyChanged(() => StoplistSubjectNumber);
            RaisePropertyChanged(() => DecisionDate);
            RaisePropertyChanged(() => DecisionNumber);
        }

        /// <summary>
        /// Метод инициализирует первоначальное значение кода стопа..
        /// </summary>

        private void InitIdCode() {
            FreezeAssetsStoplistSubjectCodeHelper.InitIdCode(SelectedFreezeReason, out string code);
            Oes.FreezeAssetsInfo.IdCode = code;
        }

        #endregion

        #region Window activities
        /// <summary>
        /// Drops the cached natural-client card activity when it ends, so the next access resolves
        /// a new one.
        /// </summary>
        protected override void OnChildModalActivityTerminate(IActivity activity) {
            if(activity is INaturalClientSimpleViewActivity) {
                m_NaturalClientSimpleViewActivity = null;
            }
        }
        #endregion
        #region Operations

        /// <summary>
        /// Created once on first read; its CanExecute comes from
        /// SetStoplistSubjectCommandCanExecute.
        /// </summary>
        public ICommand SetStoplistSubjectCommand {
            get {
                if(m_SetStoplistSubjectCommand == null) {
                    m_SetStoplistSubjectCommand = new RDelegateCommand(
                        () => SetStoplistSubjectCommandExecute(),
                        () => SetStoplistSubjectCommandCanExecute()
                        );
                }
                return m_SetStoplistSubjectCommand;
            }
        }

        /// <summary>
        /// Starts the stoplist selection with a freshly rebuilt filter list;
        /// SetStoplistSubjectHandler then receives the result.
        /// </summary>
        private void SetStoplistSubjectCommandExecute() {
            RunOperation(SetStoplistSubjectTypicalOperation, SetStoplistSubjectTypicalOperationParameterList, new Action<IActivity>(SetStoplistSubjectHandler));
        }

        protected virtual bool SetStoplistSubjectCommandCanExecute() {
            return (IsEditObject || IsNewObject) && (NaturalClient != null || LegalClient != null);
        }

        /// <summary>
        /// Loads the picked IStoplistEntry and writes its Number into token 3 of IdCode. When
        /// nothing was picked (ID 0), nothing changes.
        /// </summary>
        private void SetStoplistSubjectHandler(IActivity sender) {
            OperationFinishedHandler(sender);
            if(SelectedObjectID != 0) {
                var stop = RBusinessObjectFactory.Current.GetObject<IStoplistEntry>(SelectedObjectID);
                StoplistSubjectNumber = stop.Number;
            }
        }
        /// <summary>
        /// Fetched once by its fixed object ID and then cached.
        /// </summary>
        public ITypicalOperation SetStoplistSubjectTypicalOperation {
            get {
                if(m_SetStoplistSubjectTypicalOperation == null) {
                    m_SetStoplistSubjectTypicalOperation = RBusinessObjectFactory.Current.GetObject(1732, typeof(ITypicalOperation)) as ITypicalOperation;
                }

                return m_SetStoplistSubjectTypicalOperation;
            }
        }
        /// <summary>
        /// Rebuilt on every read: SelectObject=1, then a filter string if a client is known. With
        /// an outer client, the activity's Client is preferred over the agreement owner. For a
        /// natural client with ID 42 and name fields A, B and C, the filter is
        /// ";ИдКлиента=42;ИмяНаименование=*A*B*C*;ТипСубъекта=8". Without an outer client,
        /// NaturalClient is used only when its ClientId is non-zero. An empty filter adds no
        /// parameter.
        /// </summary>
        public RNamedNullableValueListBase SetStoplistSubjectTypicalOperationParameterList {
            get {
                objSetStoplistSubjectTypicalOperationParameterList.Clear();
                string filter = "";
                objSetStoplistSubjectTypicalOperationParameterList.Add(new RNamedNullableValue("SelectObject", new NumberWrapper("1")));
                if(IsOuterClient) {
                    IClient outerClient = PhaseActivity.Client != null ? PhaseActivity.Client : PhaseActivity.Agree.Owner;

                    if(outerClient is INatural) {
                        INatural natural = outerClient as INatural;
                        filter += string.Format(";ИдКлиента={0};ИмяНаименование=*{1}*{2}*{3}*;ТипСубъекта={4}", Convert.ToInt64(natural.ID), natural.NAMF, natural.NAMI, natural.NAMO, 8);
                    }
                    else if(outerClient is ILegal) {
                        ILegal legal = outerClient as ILegal;
                        filter += string.Format(";ИдКлиента={0};ИмяНаименование=*{1}*;ТипСубъекта={2}", legal.ID, legal.Name, 99);
                    }
                }
                else {
                    RHistoricalClient client = this.NaturalClient as RHistoricalClient;
                    if(client.ClientId != 0) {
                        filter += string.Format(";ИдКлиента={0};ИмяНаименование=*{1}*{2}*{3}*", Convert.ToInt64(client.ClientId), this.NaturalClient.NAMF, this.NaturalClient.NAMI, this.NaturalClient.NAMO);
                    }
                }
                if(!string.IsNullOrEmpty(filter))
                    objSetStoplistSubjectTypicalOperationParameterList.Add(new RNamedNullableValue("ПараметрыФильтра", new StringWrapper(filter)));
                return objSetStoplistSubjectTypicalOperationParameterList;
            }
        }

        /// <summary>
        /// Created once on first read; its CanExecute comes from SetAccountCommandCanExecute.
        /// </summary>
        public ICommand SetAccountCommand {
            get {
                if(m_SetAccountCommand == null) {
                    m_SetAccountCommand = new RDelegateCommand(
                        () => SetAccountCommandExecute(),
                        () => SetAccountCommandCanExecute()
                        );
                }
                return m_SetAccountCommand;
            }
        }

        private void SetAccountCommandExecute() {
            RunOperation(SetAccountTypicalOperation, SetAccountTypicalOperationParameterList, new Action<IActivity>(SetAccountHandler));
        }

        /// <summary>
        /// Enabled in edit or new mode for Cashless, PreciousMetals and Other only, the same types
        /// that make the account field read-only.
        /// </summary>
        protected virtual bool SetAccountCommandCanExecute() {
            return (IsEditObject || IsNewObject) && (SelectedAssetsType == FrozenAssetsType.Cashless || SelectedAssetsType == FrozenAssetsType.PreciousMetals || SelectedAssetsType == FrozenAssetsType.Other);
        }
        /// <summary>
        /// Типовая операция для выбора счета.
        /// </summary>
        public ITypicalOperation SetAccountTypicalOperation {
            get {
                if(m_setAgreementTypicalOperation == null) {
                    m_setAgreementTypicalOperation = RBusinessObjectFactory.Current.GetObject(1194, typeof(ITypicalOperation)) as ITypicalOperation;
                }

                return m_setAgreementTypicalOperation;
            }
        }

        /// <summary>
        /// Возвращает список параметров типовой операции для выбора счета.
        /// </summary>
        public RNamedNullableValueListBase SetAccountTypicalOperationParameterList {
            // Rebuilt on every read. The operation is narrowed to the activity's agreement ID
            // (AgreeList), or else to its client ID (ClientList), and autosearch is set to "N".
            // With neither, only autosearch is passed.
            get {
                m_objSetAgreementTypicalOperationParameterList.Clear();
                if(PhaseActivity.Agree != null) {
                    m_objSetAgreementTypicalOperationParameterList.Add(new RNamedNullableValue("AgreeList", new StringWrapper(string.Format("{0}", PhaseActivity.Agree.ID))));
                }
                else if(PhaseActivity.Client != null) {
                    m_objSetAgreementTypicalOperationParameterList.Add(new RNamedNullableValue("ClientList", new StringWrapper(string.Format("{0}", PhaseActivity.Client.ID))));
                }
                m_objSetAgreementTypicalOperationParameterList.Add(new RNamedNullableValue("autosearch", new StringWrapper("N")));


                return m_objSetAgreementTypicalOperationParameterList;
            }
        }

        /// <summary>
        /// Treats the picked ID as an agreement. With exactly one main account, it fills the
        /// account name, the currency and the amount from that account's rest. The currency is set
        /// before the amount so that the equivalent is computed in the new currency. The client is
        /// then taken from a history record of the agreement owner. With no main account or with
        /// several, a message is shown and nothing changes.
        /// </summary>
        private void SetAccountHandler(IActivity sender) {
            OperationFinishedHandler(sender);
            if(SelectedObjectID != 0) {
                var agree = RBusinessObjectFactory.Current.GetObject<IBaseAgree>(SelectedObjectID);
                if(agree.MainAccounts.Count() == 0) {
                    MessageBox.Show("У данного договора основной счет не обнаружен");
                    return;
                }
                else if(agree.MainAccounts.Count() == 1) {
                    var mainAccount = agree.MainAccounts.First();
                    AccountNumber = mainAccount.Name;
                    AssetsCurrency = mainAccount.Currency;
                    AssetsSumAmount = mainAccount.Rest.Amount;
                    if(agree.Owner is INatural) {
                        // The owner's history record ID is wrapped as a registered historical
                        // client; a legal owner gets RHistoricalRegisteredLegal in the branch
                        // below.
                        var history = RCutOfHistory.GetObjectCutOfHistoryOnDate(agree.Owner);
                        NaturalClient = new RHistoricalRegisteredClient(history.ID);
                    }
                    else {
                        var history = RCutOfHistory.GetObjectCutOfHistoryOnDate(agree.Owner);
                        LegalClient = new RHistoricalRegisteredLegal(history.ID);
                    }
                }
                else if(agree.MainAccounts.Count() > 1) {
                    MessageBox.Show("У данного договора несколько основных счетов, используйте задание счета через справку по счетам");
                    return;
                }
            }
        }
        #endregion

        #region Client WorkPlace
        /// <summary>
        /// Set by the NaturalClient and LegalClient setters; SyncClientInfo uses it to choose the
        /// member type and the client to save.
        /// </summary>
        public bool IsNaturalClient { get; set; }
        /// <summary>
        /// Becomes true only when a client setter runs; OnValidate reports a missing client while
        /// it is false.
        /// </summary>
        public bool IsClientSet { get; set; }
        /// <summary>
        /// On first read, creates an empty RHistoricalClient when none is set, without setting
        /// IsClientSet. The setter marks the client as set and as natural.
        /// </summary>
        public INatural NaturalClient {
            get {
                if(m_NaturalClient == null) {
                    m_NaturalClient = new RHistoricalClient(true);
                }
                return m_NaturalClient;
            }
            set {
                m_NaturalClient = value;
                IsClientSet = true;
                IsNaturalClient = true;
                RaisePropertyChanged(() => NaturalClient);
                RaisePropertyChanged(() => IsNaturalClient);
            }
        }

        /// <summary>
        /// Has no placeholder and returns null until set. The setter marks the client as set and as
        /// not natural.
        /// </summary>
        public ILegal LegalClient {
            get {
                return m_LegalClient;
            }
            set {
                m_LegalClient = value;
                IsClientSet = true;
                IsNaturalClient = false;
                RaisePropertyChanged(() => LegalClient);
                RaisePropertyChanged(() => IsNaturalClient);
            }
        }
        public bool IsClientparamsVisible { get; set; }
        /// <summary>
        /// Created once on first read; its CanExecute comes from SetClientCommandCanExecute.
        /// </summary>
        public ICommand SetClientCommand {
            get {
                if(m_SetClientCommand == null) {
                    m_SetClientCommand = new RDelegateCommand(
                        () => SetClientCommandExecute(),
                        () => SetClientCommandCanExecute()
                        );
                }
                return m_SetClientCommand;
            }
        }

        private void SetClientCommandExecute() {
            RunOperation(SetClientTypicalOperation, SetClientTypicalOperationParameterList, new Action<IActivity>(SetClientHandler));
        }

        /// <summary>
        /// Disabled for NotSet and for the three types whose client comes from SetAccountHandler,
        /// that is Cashless, PreciousMetals and Other.
        /// </summary>
        protected virtual bool SetClientCommandCanExecute() {
            return (IsEditObject || IsNewObject) && !(SelectedAssetsType == FrozenAssetsType.Cashless || SelectedAssetsType == FrozenAssetsType.PreciousMetals || SelectedAssetsType == FrozenAssetsType.Other || SelectedAssetsType == FrozenAssetsType.NotSet);
        }

        /// <summary>
        /// Loads the picked ID as a natural client (NaturalClientTypeId) and stores its last
        /// historical state through the NaturalClient setter, which also marks the client as
        /// natural and set.
        /// </summary>
        private void SetClientHandler(IActivity sender) {
            OperationFinishedHandler(sender);
            if(SelectedObjectID != 0) {
                INatural natural = RBusinessObjectFactory.Current.GetObject(SelectedObjectID, NaturalClientTypeId) as INatural;
                NaturalClient = HistoricalHelper.GetLastHistoricalClientState(natural);
            }
        }
        /// <summary>
        /// Типовая операция для выбора клиента.
        /// </summary>
        public ITypicalOperation SetClientTypicalOperation {
            get {
                if(m_SetClientTypicalOperation == null) {
                    m_SetClientTypicalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.SelectFSFMClient_NSA);
                }
                return m_SetClientTypicalOperation;
            }
        }

        /// <summary>
        /// Возвращает список параметров типовой операции для выбора клиента.
        /// </summary>
        public RNamedNullableValueListBase SetClientTypicalOperationParameterList {
            // Rebuilt on every read with a fixed client type of "8" and autosearch "N", so only
            // natural clients are offered, matching how SetClientHandler loads the result.
            get {
                objSetClientTypicalOperationParameterList.Clear();

                RNamedNullableValue ТипКлиента = new RNamedNullableValue("ТипКлиента", new StringWrapper("8"));
                RNamedNullableValue autoSearch = new RNamedNullableValue("autosearch", new StringWrapper("N"));
                objSetClientTypicalOperationParameterList.Add(ТипКлиента);
                objSetClientTypicalOperationParameterList.Add(autoSearch);

                return objSetClientTypicalOperationParameterList;
            }
        }

        /// <summary>
        /// With no member yet, a new internal member of the current kind is created. With an
        /// existing member, its kind is set to the current kind and its client is replaced.
        /// </summary>
        protected void SyncClientInfo() {
            if(Oes.ClientInfo == null) {
                if(IsNaturalClient) {
                    var ClientInfo = new ROesMemberBase(true);
                    ClientInfo.OesType = OesMemberType.Natural;
                    ClientInfo.Client = NaturalClient;
                    ClientInfo.IsInnerClient = true;
                    Oes.ClientInfo = ClientInfo;
                }
                else {
                    var ClientInfo = new ROesMemberBase(true);
                    ClientInfo.OesType = OesMemberType.Legal;
                    ClientInfo.Client = LegalClient;
                    ClientInfo.IsInnerClient = true;
                    Oes.ClientInfo = ClientInfo;
                }
            }
            else {
                // The existing member is cast to ROesMemberBase, and its IsInnerClient value is
                // left as it was loaded.
                if(IsNaturalClient) {
                    (Oes.ClientInfo as ROesMemberBase).OesType = OesMemberType.Natural;
                    (Oes.ClientInfo as ROesMemberBase).Client = NaturalClient;
                }
                else {
                    (Oes.ClientInfo as ROesMemberBase).OesType = OesMemberType.Legal;
                    (Oes.ClientInfo as ROesMemberBase).Client = LegalClient;
                }
            }
        }
        #endregion

        #region Получатель
        /// <summary>
        /// Passed straight to the record; CheckProperty does not check it.
        /// </summary>
        public string ResponsibleEmployeePhone {
            get { return Oes.ResponsibleEmployeePhone; }
            set { 
                Oes.ResponsibleEmployeePhone = value;
                RaisePropertyChanged(() => ResponsibleEmployeePhone);
            }
        }
        #endregion
    }

}
