/*
 * Drives a screen that creates, edits or inspects one provider-held online remittance, with a
 * pay-in branch (IsPayInService) and a pay-out branch (IsPayOutService). The constructor reads the
 * working mode and ban flags from the hosting UniversalOutRemittanceCreatorActivity. It loads the
 * single operation document as the remittance and seeds currency, destination point, cash symbol,
 * assignment and client fields from it. CalculateCommand runs Calculate on a BackgroundWorker,
 * which validates input and saves the remittance in one provider transaction, registers or
 * modifies it at the provider, rebuilds accounting transactions, and then commits or rolls back.
 * AcceptCommand is enabled once IsCalculated is set or in inspector mode; it checks that nothing
 * changed since the calculation and then executes OkCommand. Errors travel as RGeneralException
 * error collections and are mostly shown through ShowErrors rather than thrown out of the model.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using QUARATOR.Activity.Core;
using QUARATOR.Activity.Primitives;
using QUARATOR.Activity.Sequences;
using QUARATOR.Activity.Services;

using QUARATOR.Core;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Address;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Business.External_System;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Collection;
using QUARATOR.Collection.AccessController;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.External_System;
using QUARATOR.Field;
using QUARATOR.Script;
using QUARATOR.Script.ActivityModel;
using QUARATOR.Script.Metadata;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.BusinessFactory;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.ControlledCashService;
using QUARATOR.Business.CurrencyService;
using QUARATOR.Business.Provider;
using QUARATOR.Business.Interregional;
using QUARATOR.Payment.DALDAVEL.Applications.Views;
using QUARATOR.ExternalSystem;
#endregion

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Представленеие модели детальной информации о выданном ПУ 
    /// </summary>
    public class UniversalOutRemittanceCreatorViewModel : UniversalOnlineRemittanceCreatorViewModel
    {
        #region Fields

        /// <summary>
        /// Текущая точка обслуживания, пересчитанная в топологии провайдера
        /// </summary>
        private RPointOfService currentPointOfServiceOnProviderTopology;
        /// <summary>
        /// Открыто отображение ИСУИП получателя перевода
        /// </summary>
        private bool isOpenExpectedRecipientClient;
        /// <summary>
        /// Фоновый отсчет расчета перевода
        /// </summary>
        private BackgroundWorker backgroundCalculateWorker;
        /// <summary>
        /// выбранная запись из коллекции документов
        /// </summary>
        private RHistoricalClientIdentDoc selectedDocument;
        /// <summary>
        /// Валюта внесения
        /// </summary>
        private RProviderAnaliticalIndicationValue currency;
        /// <summary>
        /// Запрет на изменение ИОУ получателя при редактировании
        /// </summary>
        private bool banForChangingRecipientClientOnEditing;
        /// <summary>
        /// УИК плательщика
        /// </summary>
        private RHistoricalClient payerClient;
        /// <summary>
        /// УИК получателя(вычисляемый для схем без клиента)
        /// </summary>
        private RHistoricalClient recipientClient;
        /// <summary>
        /// УИК получателя из перевода
        /// </summary>
        private RHistoricalClient remittanceRecipientClient;
        /// <summary>
        /// Документ получателя из перевода
        /// </summary>
        private RHistoricalClientIdentDoc remittanceRecipientClientDocument;
        /// <summary>
        /// Режим записи null в поля плательщика и получателя. Используется для того,
        /// чтобы обноспечить разную логику
        /// обнуления: когда пользователь принудительно очищает клиента или когда меняется тип плательщика
        /// </summary>
        private bool forceNullClient;


        /// <summary>
        /// Cache for the ICurrency that SelectedRCurrency resolves from Currency.RefValue. The
        /// Currency setter resets it to null so the next read looks it up again, and the
        /// SelectedRCurrency setter overwrites it directly.
        /// </summary>
        private ICurrency selectedRcurrency;

        #region Юзэбилити для перевода на получателя

        /// <summary>
        /// Вариант указания ФИО получателя
        /// </summary>
        private RClientFIOFieldDescription recipientFIODescription;
        /// <summary>
        /// Открыта форма отображения документа нерезидента для плательщика
        /// </summary>
        private bool isOpenPayerNonResidentDocument;

        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Конструктор
        /// </summary>
        public UniversalOutRemittanceCreatorViewModel(IActivity activity)
            : base(activity)
        {
            // Any RGeneralException raised while loading is shown to the user, copied into
            // ScriptState.ErrorCollection and ends the activity through Activity.Terminate. Only
            // RGeneralException is caught here; other exception types leave the constructor.
            try
            {
                // The hosting activity carries the working mode, the ban flags, the preset pay-in
                // currency and the extra parameters string that drive the rest of this model.
                UniversalOutRemittanceCreatorActivity creatorActivity = Activity as UniversalOutRemittanceCreatorActivity;
                // The activity stores the mode as a nullable numeric value; it is narrowed to int
                // and then cast to WorkingModeTypes.
                WorkingMode = (WorkingModeTypes)(int)creatorActivity.WorkingMode.Value.Value;
                
                // Only CreateMode is editable, while edit and inspector modes start read-only. The
                // read-only getters below (IsReadOnlyDestinationPointOfService,
                // RecipientClientIsReadOnly) exempt EditMode, so selected fields stay editable
                // while editing.
                if (WorkingMode == WorkingModeTypes.CreateMode)
                    IsReadOnly = false;
                else
                    IsReadOnly = true;

                // The ban flags feed the read-only rules for the destination point and the
                // recipient client. Calculate also uses them to build the parameter string sent to
                // ModifyInProvider in edit mode.
                BanForChangingDestinationPointOfService = creatorActivity.BanForChangingDestinationPointOfService.Value.Value;
                BanForChangingRecipientClientOnEditing = creatorActivity.BanForChangingRecipientClientOnEditing.Value.Value;
                IsBankCalculateClientFee = creatorActivity.IsBankCalculateClientFee.Value.Value;
                IsReadOnlyUnAddressMode = true;

                //Loading remittance?
                if (ScriptState.OperationDocuments.Count == 1)
                {
                    // The constructor requires exactly one operation document; its primary object
                    // ID and type ID identify the remittance to load.
                    decimal t_LoadingObejctID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                    long t_LoadingObejctTypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                    // For type ID 200 the object is first loaded as a plain RBaseRemittance and
                    // its own TypeID replaces the document's. The factory below then creates the
                    // class for that concrete type.
                    if (t_LoadingObejctTypeID == 200)
                    {
                        RBaseRemittance t_BaseRemittance = new RBaseRemittance(t_LoadingObejctID);
                        t_BaseRemittance.Load();
                        t_LoadingObejctTypeID = t_BaseRemittance.TypeID;
                    }

                    // The factory object is cast to RBaseOnlineRemittance and loaded. Every field
                    // the constructor fills afterwards is read from this loaded instance.
                    Remittance = RBusinessObjectFactory.Current.GetObject(t_LoadingObejctID, t_LoadingObejctTypeID) as RBaseOnlineRemittance;
                    Remittance.Load();

                    #region Загрузка основных параметров в контрол

                    #region Валюта внесения
                    // The activity may preset the pay-in currency. Only a positive ID is looked up
                    // in the servicing currency collection; otherwise PayingInCurrency keeps
                    // whatever value it already has.
                    decimal? t_PayInCurrencyID = creatorActivity.PayInCurrency.Value;
                    if (t_PayInCurrencyID.HasValue)
                        if (t_PayInCurrencyID.Value > 0 && t_PayInCurrencyID.HasValue == true)
                            PayingInCurrency = Business.Money.RCurrencyCollection.CurrencyServicingCollection.Find(t_PayInCurrencyID.Value);
                    #endregion

                    // Валюта перевода

                    Currency = this.AvailableCurriencies.FindByID(Remittance.Sum.Currency.ID);

                    #region Пункт назначения

                    // Pay-out reads the destination from SupposedDischargePointOfService;
                    // otherwise the recipient's point is used. The value is kept as
                    // DestinationPointOfServiceLoadInfo, which ValidatePayInEdit later uses to
                    // compare agents.
                    if (IsPayOutService)
                    {
                        DestinationPointOfServiceLoadInfo = Remittance.SupposedDischargePointOfService;
                    }
                    else
                    {
                        DestinationPointOfServiceLoadInfo = Remittance.Recipient.PointOfService;
                    }
                    #endregion

                    #region Дата начала выплаты (Начало срока хранения перевода)
                    // эту дату задавать НЕ НАДО!!! Ее устанавливает провайдер при регистрации перевода
                    #endregion

                    #region Дата окончания выплаты (Окончание срока хранения перевода)
                    // эту дату задавать НЕ НАДО!!! Ее расчитывает провайдер при регистрации перевода
                    #endregion

                    #region Валюта операционного документа
                    // перенесено в RunnerModel
                    #region Затычка

                    if (IsDualCurrencyRemittance)
                        if ((IsPayInService && WorkingMode != WorkingModeTypes.CreateMode) || IsReturnPayOutService)
                            PayingInCurrency = DualCurrencyRemittance.ClientSum.Currency;

                    #endregion
                    #endregion

                    // IsCalculated is rebuilt from the database: the accounting transactions
                    // booked for this remittance are loaded by its ID. If any exist, for example
                    // three rows, the document counts as already calculated and AcceptCommand can
                    // run without recalculating.
                    IsCalculated = false;
                    AccountingTransactionCollection = new RAccountingTransactionCollection();
                    AccountingTransactionCollection.OperationDocumentID = Remittance.ID;
                    AccountingTransactionCollection.Load();

                    if (AccountingTransactionCollection.Count > 0)
                        IsCalculated = true;

                    #endregion

                    #region Дополнительная загрузка данных в зависимости от типа перевода
                    // IsReadOnly is false only in CreateMode, so the CreateMode checks inside this
                    // branch always hold here. In edit and inspector modes only the stored cash
                    // symbol is loaded.
                    if (!IsReadOnly)
                    {
                        if (IsPayInService && WorkingMode == WorkingModeTypes.CreateMode)
                        {
                            // A preset client becomes the pay-in payer and also the client of the
                            // source document, and its full address is copied as the payer
                            // address.
                            if (PresetClientID.HasValue)
                            {
                                Remittance.Payer.Client = RHistoricalClient.GetHistoricalClient(PresetClientID.Value);
                                Remittance.ClientSourceDoc.Client = Remittance.Payer.Client;
                                Remittance.ClientSourceDoc.PayerAddress = Remittance.ClientSourceDoc.Client.GetRClientFullAddress();
                            }
                            // Extra parameters apply only when the remittance supports them
                            // (ExtendParameters is not null) and the activity supplies a value;
                            // the string is parsed by SetExtendParameters.
                            if (ExtendParameters != null && !creatorActivity.ExtendParametersValue.IsNull)
                                SetExtendParameters(creatorActivity.ExtendParametersValue.Value);
                        }
                        // For pay-out the source-document client is the preset client if there is
                        // one. Otherwise it is the remittance's recipient client, so the document
                        // shown is that of the person collecting the money.
                        if (IsPayOutService && WorkingMode == WorkingModeTypes.CreateMode)
                        {
                            if (PresetClientID.HasValue)
                            {
                                // The preset client's full address is copied into the source
                                // document together with the client.
                                Remittance.ClientSourceDoc.Client = RHistoricalClient.GetHistoricalClient(PresetClientID.Value);
                                Remittance.ClientSourceDoc.PayerAddress = Remittance.ClientSourceDoc.Client.GetRClientFullAddress();
                            }
                            else
                            {
                                Remittance.ClientSourceDoc.Client = Remittance.Recipient.Client;
                            }
                        }
                        #region Назначение
                        // With no description, the first assignment of the typical operation
                        // document is used, but only if it is marked default. It is interpreted
                        // with the operation date and an empty substitution dictionary.
                        if (Remittance.Description == null || Remittance.Description == string.Empty)
                        {
                            if (ScriptState.BankOperation.OperationDocuments[0].TypicalOperationDocument.AssignmentCollection.Count > 0 &&
                                ScriptState.BankOperation.OperationDocuments[0].TypicalOperationDocument.AssignmentCollection[0].IsDefault)
                                SelectedAssignment = ScriptState.BankOperation.OperationDocuments[0].TypicalOperationDocument.AssignmentCollection[0].Interpret(ScriptState.BankOperation.OperDate, new Dictionary<string, string>());
                        }
                        else
                        {
                            //  Если указано назначение, то нужно его в ремарке подобрать
                            foreach (IAssignment t_Assignment in this.AssigmentCollection)
                            {
                                // An existing description is matched by exact string equality
                                // against the available assignments. If none matches,
                                // SelectedAssignment is left as it was.
                                if (t_Assignment.Value == Remittance.Description)
                                {
                                    this.SelectedAssignment = t_Assignment;
                                    break;
                                }
                            }
                        }
                        #endregion

                        #region Кассовый символ
                        // A new document without a cash symbol takes the typical document's
                        // default cash symbol; a stored cash symbol is kept.
                        if (Remittance.ClientSourceDoc.CashSymbol == null)
                            CashSymbol = TypicalOperationDocument.CashSymbolCollection.Find(TypicalOperationDocument.DefaultCashSymbol, null);
                        else
                            CashSymbol = Remittance.ClientSourceDoc.CashSymbol;
                        #endregion
                    }
                    else
                    {
                        CashSymbol = Remittance.ClientSourceDoc.CashSymbol;
                    }
                    #endregion

                    // Notified by hand because the mode and cash symbol were just set and the
                    // bound read-only state depends on them.
                    RaisePropertyChanged(() => IsReadOnlyCashSymbol);

                    #region Вычисляемые атрибуты
                    // Получатель
                    this.PayerClient = Remittance.Payer.Client;
                    // RecipientClient is computed by CalculatedRecipientClient: for pay-out it is
                    // the source-document client chosen above, otherwise the remittance's
                    // recipient client.
                    this.RecipientClient = CalculatedRecipientClient;
                    RemittanceRecipientClient = Remittance.Recipient.Client;
                    // Only the first active identity document is taken; with no recipient client
                    // or no active documents the field stays null.
                    if (Remittance.Recipient.Client != null && Remittance.Recipient.Client.ActiveIdentDocs.Count > 0)
                        RemittanceRecipientClientDocument = Remittance.Recipient.Client.ActiveIdentDocs[0];
                    #endregion
                    #region Юзэбилити на получателя

                    // Runs the SelectedRecipientFIOType setter, which also sets
                    // RecipientFIODescription in pay-in mode and clears it otherwise.
                    if (SpecialParameters != null)
                        SelectedRecipientFIOType = SpecialParameters.RecipientFIOType;

                    #endregion
                }
                else
                    throw new RGeneralException("Количество операционных документов по операции не равно одному");
            }
            catch (RGeneralException t_Error)
            {
                ShowErrors(t_Error.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(t_Error.ErrorCollection);
                // Terminates the activity so the script does not continue with a model that failed
                // to load.
                Activity.Terminate();
            }
        }
        #endregion

        #region Properties

        #region Точка обслуживания (выдачи/получения)



        /// <summary>
        /// Признак невозможонсти изменить (US 46732)
        /// </summary>
        /// <remarks>
        /// 1. Для перевода в режиме просмотра - ВСЕГДА запрещено изменять
        /// 2. Для перевода в режиме редактирования/создания - Если параметр запрета = <c>ИСТИННА</c>, то изменения запрещено
        /// 3. В других случаях изменения возможны
        /// </remarks>
        public bool IsReadOnlyDestinationPointOfService
        {
            get
            {
                // Truth table: inspector mode is read-only through the first term, because
                // IsReadOnly is true and the mode is not EditMode. Create and edit modes are
                // read-only only if the ban flag is set. Pay-out is always read-only, because its
                // point comes from the provider.
                return (IsReadOnly && WorkingMode != WorkingModeTypes.EditMode)
                    || BanForChangingDestinationPointOfService
                    || IsPayOutService;
            }
        }



        /// <summary>
        /// Точка назначения. Для схем с дополнительной выдачей - свойство не определено
        /// </summary>
        /// <remarks>
        /// <para>Если загружена модель (значит, перевод какой-то выдали?) - 
        /// то должен верн. не пуст. ссылку в любом случае!: выдав точка может оказаться
        /// и удаленной, тогда ссылка пуста</para>
        /// </remarks>
        public RPointOfService DestinationPointOfService
        {
            get
            {
                // HasExpectedDestinationPointOfService selects which remittance field holds the
                // destination, and the setter below uses the same switch so reads and writes
                // always hit the same field.
                if (HasExpectedDestinationPointOfService)
                    return Remittance.SupposedDischargePointOfService;
                else // тут всегда не - пуст. ссылка
                    return Remittance.Recipient.PointOfService;
            }
            set
            {


                if (HasExpectedDestinationPointOfService)
                    Remittance.SupposedDischargePointOfService = value;
                else
                {
                    // Changing the recipient point resets RecipientPointOfServiceFullInfo to null
                    // so it no longer describes the previous point.
                    Remittance.Recipient.PointOfService = value;
                    RecipientPointOfServiceFullInfo = null;
                }
                RaisePropertyChanged(() => DestinationPointOfService);
            }
        }
        #endregion

        #region Валюта перевода
        /// <summary>
        /// Валюта внесения
        /// </summary>
        public RProviderAnaliticalIndicationValue Currency
        {
            get
            {
                return currency;
            }
            set
            {
                // Changing the provider currency value drops the cached ICurrency, and both
                // properties are notified so bindings reread SelectedRCurrency through its lazy
                // lookup.
                currency = value;
                selectedRcurrency = null;
                RaisePropertyChanged(() => Currency);
                RaisePropertyChanged(() => SelectedRCurrency);
            }
        }

        public ICurrency SelectedRCurrency
        {
            get
            {
                // Looked up lazily and cached. A later change of Currency clears the cached
                // value, so the currency is looked up again on the next read.
                if (selectedRcurrency == null && Currency != null)
                {
                    // A Currency without RefValue leaves the cache null, so every read returns
                    // null and tries the lookup again.
                    if (Currency.RefValue != null)
                    {
                        // RefValue holds a currency ID that is searched in the full currency
                        // collection, not the servicing collection used for PayingInCurrency.
                        selectedRcurrency = RCurrencyCollection.CurrencyCollection.Find(Currency.RefValue.Value);
                    }
                }

                return selectedRcurrency;
            }
            set
            {
                selectedRcurrency = value;
                // IsNotEqualCurrency compares against SelectedRCurrency, so it is notified here.
                // This setter does not change Currency, so the two may disagree until Currency is
                // set again.
                RaisePropertyChanged(() => SelectedRCurrency);
                RaisePropertyChanged(() => IsNotEqualCurrency);
            }
        }
        #endregion

        #region ДОБАВЛЕНО
        /// <summary>
        /// Полная информация о пункте назначения
        /// </summary>
        /// <remarks>
        /// Перекрытие фразы "рекомендованный пункт выдачи". Используется в панели "Адрес получателя"
        /// </remarks>
        public override RPointOfService DestinationPointOfServiceFullInfo
        {
            get
            {
                // Uses the same HasExpectedDestinationPointOfService switch as
                // DestinationPointOfService, so the full info always matches the point being
                // shown.
                if (HasExpectedDestinationPointOfService)
                    return ExpectedDestinationPointOfServiceFullInfo;
                else
                    return RecipientPointOfServiceFullInfo;
            }
        }
        #region Данные плательщика

        /// <summary>
        /// Физическое лицо плательщика удаленного перевода
        /// </summary>
        public RHistoricalClient PayerClient
        {
            get
            {
                return payerClient;
            }
            set
            {
                // Only the view-model field changes; Remittance.Payer.Client is not written here.
                payerClient = value;
                RaisePropertyChanged(() => PayerClient);
            }
        }

        /// <summary>
        /// Документ плательщика
        /// </summary>
        public RHistoricalClientIdentDoc PayerClientDocument
        {
            get
            {
                RHistoricalClientIdentDoc t_Result = null;
                // For pay-in the payer's document is the one chosen on the source document.
                // Otherwise it is the first active document of Remittance.Payer.Client, or null
                // when there are none.
                if (IsPayInService)
                    t_Result = Remittance.ClientSourceDoc.SelectedClientIdentDoc;
                else
                    if (Remittance.Payer.Client.ActiveIdentDocs != null && Remittance.Payer.Client.ActiveIdentDocs.Count > 0)
                        t_Result = Remittance.Payer.Client.ActiveIdentDocs[0];
                return t_Result;
            }
            set
            {
                // Writes happen only in pay-in mode and only while forceNullClient is false; in
                // any other case the value is dropped and no change is raised.
                if (IsPayInService && !forceNullClient)
                {
                    Remittance.ClientSourceDoc.SelectedClientIdentDoc = value;
                    RaisePropertyChanged(() => PayerClientDocument);
                }
            }
        }

        #endregion

        #region Данные получателя

        /// <summary>
        /// УИК получателя перевода вычисляемый в зависимости от схемы выдачи
        /// </summary>
        private RHistoricalClient CalculatedRecipientClient
        {
            get
            {
                // Same split as the destination point: in pay-out the person being served is the
                // source-document client, otherwise the recipient stored on the remittance.
                if (IsPayOutService)
                    return Remittance.ClientSourceDoc.Client;
                else
                    return Remittance.Recipient.Client;
            }
        }

        /// <summary>
        /// УИК получателя. Выдавать нужно документ также из поля УИК получателя
        /// </summary>
        public RHistoricalClient RecipientClient
        {
            get
            {
                return recipientClient;
            }
            set
            {
                // Only the view-model field changes; the remittance's clients are not updated.
                recipientClient = value;
                RaisePropertyChanged(() => RecipientClient);
            }
        }

        /// <summary>
        /// УИК получателя заполняемый из столбца p.r_man_id провайдерской remittance
        /// Данный УИК нужен только для обратной совместимости и для возможности оплаты перевода неважно в какой схеме
        /// для схем со свойствами в ресурсе этот клиент игнорируется, если атрибут "Удаленный перевод" только один.
        /// В случае множественности удаленных переводов этот УИК выдавать нельзя(он есть, а вычисляемого сейчас нет)
        /// </summary>
        /// <remarks>После СОХРАНЕНИЯ в БД удаленного перевода этот УИК сбрасывется в NULL, чтобы он не мешал оплате перевода</remarks>
        public RHistoricalClient RemittanceRecipientClient
        {
            get
            {
                return remittanceRecipientClient;
            }
            set
            {
                remittanceRecipientClient = value;
                RaisePropertyChanged(() => RemittanceRecipientClient);
            }
        }

        /// <summary>
        /// Документ получателя из провайдерского перевода. Это возможно, если в NULL столбец r_man_id
        /// Если указан клиент, то документ его будет выводиться в полях ФИО, Документ
        /// </summary>
        public RHistoricalClientIdentDoc RemittanceRecipientClientDocument
        {
            get
            {
                return remittanceRecipientClientDocument;
            }
            set
            {
                remittanceRecipientClientDocument = value;
                RaisePropertyChanged(() => RemittanceRecipientClientDocument);
            }
        }

        /// <summary>
        /// Признак возможности открытия ИСУИП получателя
        /// </summary>
        public bool RecipientClientIsReadOnly
        {
            get
            {
                // Same rule as IsReadOnlyDestinationPointOfService with the recipient ban flag:
                // inspector mode and pay-out are always read-only, create and edit modes follow
                // BanForChangingRecipientClientOnEditing.
                return (IsReadOnly && WorkingMode != WorkingModeTypes.EditMode)
                    || BanForChangingRecipientClientOnEditing
                    || IsPayOutService;
            }
        }

        /// <summary>
        /// Документ получателя.
        /// </summary>
        public RHistoricalClientIdentDoc RecipientClientDocument
        {
            get
            {
                RHistoricalClientIdentDoc t_Result = null;
                // Mirror of PayerClientDocument: in pay-out the shown document is the
                // source-document selection, otherwise the first active document of the recipient
                // client.
                if (IsPayOutService)
                    t_Result = Remittance.ClientSourceDoc.SelectedClientIdentDoc;
                else
                    if (Remittance.Recipient.Client.ActiveIdentDocs != null && Remittance.Recipient.Client.ActiveIdentDocs.Count > 0)
                        t_Result = Remittance.Recipient.Client.ActiveIdentDocs[0];
                return t_Result;
            }
            set
            {
                // Accepted only in pay-out mode and while forceNullClient is false, so in pay-in a
                // bound edit is ignored.
                if (IsPayOutService && !forceNullClient)
                {
                    Remittance.ClientSourceDoc.SelectedClientIdentDoc = value;
                    RaisePropertyChanged(() => RecipientClientDocument);
                }
            }
        }

        /// <summary>
        /// Документ, выбранный из списка
        /// </summary>
        public RHistoricalClientIdentDoc SelectedDocument
        {
            get
            {
                return selectedDocument;
            }
            set
            {
                selectedDocument = value;
                // The source document's selection is written in every mode. It is the same storage
                // that PayerClientDocument (pay-in) and RecipientClientDocument (pay-out) read,
                // but their change notifications are not raised here.
                Remittance.ClientSourceDoc.SelectedClientIdentDoc = selectedDocument;
                RaisePropertyChanged(() => SelectedDocument);
            }
        }

        #region Фоновый расчет

        /// <summary>
        /// Фоновый отсчет расчета перевода
        /// </summary>
        BackgroundWorker BackgroundCalculateWorker
        {
            get
            {
                // The worker is created once on first use, so its handlers are attached only once.
                // DoWork runs on a pool thread, and RunWorkerCompleted is raised on the
                // synchronization context that started it.
                if (backgroundCalculateWorker == null)
                {
                    backgroundCalculateWorker = new BackgroundWorker();
                    backgroundCalculateWorker.DoWork += new DoWorkEventHandler(backgroundCalculateWorker_DoWork);
                    backgroundCalculateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundCalculateWorker_RunWorkerCompleted);
                    // Cancellation is off, so a started calculation always runs to the end.
                    backgroundCalculateWorker.WorkerSupportsCancellation = false;
                }
                return backgroundCalculateWorker;
            }
        }
        #endregion

        #region Редактирование ИСУИП получателя


        /// <summary>
        /// Запрет на изменение ИОУ получателя при редактировании
        /// </summary>
        public bool BanForChangingRecipientClientOnEditing
        {
            get
            {
                return banForChangingRecipientClientOnEditing;
            }
            set
            {
                banForChangingRecipientClientOnEditing = value;
                // Notified with a string name; renaming the property needs this literal changed
                // too.
                RaisePropertyChanged("BanForChangingRecipientClientOnEditing");
            }
        }
        #endregion
        /// <summary>
        /// Открыто отображение ИСУИП получателя перевода
        /// </summary>
        public bool IsOpenExpectedRecipientClient
        {
            get
            {
                return isOpenExpectedRecipientClient;
            }
            set
            {
                isOpenExpectedRecipientClient = value;
                RaisePropertyChanged("IsOpenExpectedRecipientClient");
            }
        }
        #endregion

        #region Точка выплаты

        /// <summary>
        /// Текущая точка обслуживания, пересчитанная в топологии провайдера
        /// </summary>
        public RPointOfService CurrentPointOfServiceOnProviderTopology
        {
            get
            {
                // Resolved lazily by looking up the current point's code in the provider's
                // external system, found by Service.ProviderSysName. While CurrentPointOfService
                // is null nothing is cached and each read retries.
                if (currentPointOfServiceOnProviderTopology == null && CurrentPointOfService != null)
                    currentPointOfServiceOnProviderTopology = RPointOfService.GetPointOfService(CurrentPointOfService.Code, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(Service.ProviderSysName));
                return currentPointOfServiceOnProviderTopology;
            }
        }
        #endregion

        #region Выдача

        #region Клиентская выдача
        /// <summary>
        /// Отображается ли преобразованная сумма в виде рублей
        /// </summary>
        /// <remarks>
        /// Возможность отображения клиентской выдачи (в российских снеге) определяется признаком метода (услуги) "Показывать pub. выдачу". 
        /// </remarks>
        public bool IsVisibleClientFee
        {
            get
            {
                // Truth table: for a service that is not a real pay-out the fee is always visible.
                // For a real pay-out it is visible only if the remittance has a recipient fee on
                // discharge.
                return (IsRealPayOutService && Remittance.HasRecipientFeeOnDischarge) || !IsRealPayOutService;
            }
        }
        #endregion
        #endregion

        #endregion


        /// <summary>
        /// Нужна конвертация в не валюту перевода
        /// </summary>
        public bool IsNotEqualCurrency
        {
            get
            {
                // True when a pay-in currency is chosen and it compares unequal to the transfer
                // currency, e.g. paying in RUB for a USD transfer.
                bool result = PayingInCurrency != null && PayingInCurrency != SelectedRCurrency;
                // Reading this getter has a side effect: when currencies match and the fixed-sum
                // mode is off, IsDualCurrencyRemittance is switched off. A binding that reads it
                // can therefore change the remittance mode.
                if (!result && !IsDualCurrencyFixSumm)
                    IsDualCurrencyRemittance = false;
                return result;
            }
        }

        #region Доп. параметры перевода

        /// <summary>
        /// Доп. параметры перевода
        /// </summary>
        public RBaseProviderLegalPayment ExtendParameters
        {
            get
            {
                RBaseProviderLegalPayment result = null;
                // Only remittances implementing IExtendParametersRemittance have extra parameters;
                // for others the result is null.
                IExtendParametersRemittance parentRemittance = Remittance as IExtendParametersRemittance;
                if (parentRemittance != null)
                    result = parentRemittance.ExtendParameters;

                return result;
            }
        }

        /// <summary>
        /// Есть ли в коллекции доп. параметров хоть один не скрытый
        /// </summary>
        public bool HasVisibleExtendParameteres
        {
            get
            {
                bool result = false;

                if (Remittance != null)
                {
                    // True as soon as one template parameter is not hidden; false with no
                    // remittance, no extra parameters or only hidden ones.
                    if (ExtendParameters != null)
                        result = ExtendParameters.Template.Parameters.Where(p => !p.IsHidden).Count() > 0;
                }

                return result;
            }
        }
        #endregion

        #region Юзэбилити для перевода на получателя
        /// <summary>
        /// Интерфейс для учета юзэбилити для перевода на получателя
        /// </summary>
        public ISpecialOnlineRemittanceParameters SpecialParameters
        {
            get
            {
                // Null when the remittance does not implement ISpecialOnlineRemittanceParameters;
                // all recipient name and non-resident properties below then fall back to empty or
                // false values.
                return Remittance as ISpecialOnlineRemittanceParameters;
            }
        }
        /// <summary>
        /// Набор вариантов задания ФИО получателя
        /// </summary>
        public List<string> RecipientFIOTypes
        {
            get
            {
                // A null list makes ValidatePayIn skip the check that a name variant is chosen.
                if (SpecialParameters != null)
                    return SpecialParameters.RecipientFIOTypes;
                else
                    return null;
            }
        }

        /// <summary>
        /// Выбранный вариант ФИО получателя
        /// </summary>
        public string SelectedRecipientFIOType
        {
            get
            {
                // Returns an empty string rather than null when the remittance has no special
                // parameters.
                if (SpecialParameters != null)
                    return SpecialParameters.RecipientFIOType;
                else
                    return string.Empty;
            }
            set
            {
                // The variant is stored only for pay-in; in any other case the value is dropped
                // and the input field description is cleared.
                if (SpecialParameters != null && IsPayInService)
                {
                    SpecialParameters.RecipientFIOType = value;
                    RaisePropertyChanged(() => SelectedRecipientFIOType);
                    // The description is derived from the stored variant, so the name input fields
                    // follow the chosen variant.
                    RecipientFIODescription = SpecialParameters.GetRecipientFIODescription(SpecialParameters.RecipientFIOType);
                }
                else
                {
                    RecipientFIODescription = null;
                }
            }
        }
        /// <summary>
        /// Описание полей ввода ФИО получателя
        /// </summary>
        public RClientFIOFieldDescription RecipientFIODescription
        {
            get
            {
                return recipientFIODescription;
            }
            set
            {
                recipientFIODescription = value;
                RaisePropertyChanged(() => RecipientFIODescription);
            }
        }
        #endregion

        #region Юзэбилити на плательщика нерезидента

        /// <summary>
        /// Надо использовать документ плательщика нерезидента. Признак обеспечивающий редкий функционал.
        /// </summary>
        public bool UsePayerClientNonResidentDocument
        {
            get
            {
                // False whenever the remittance has no special parameters, which disables the
                // non-resident document check in ValidatePayIn.
                return SpecialParameters != null && SpecialParameters.UsePayerNonResidentDocumentType;
            }
        }
        /// <summary>
        /// Версия документа для обработки плательщика нерезидента
        /// </summary>
        public RHistoricalClientIdentDoc PayerClientNonResidentDocument
        {
            get
            {
                RHistoricalClientIdentDoc result = null;

                // The document is found among the payer's active documents by the stored document
                // type ID; null if the payer has no document of that type.
                if (UsePayerClientNonResidentDocument && SpecialParameters.PayerNonResidentDocumentTypeID != null && PayerClient != null)
                    result = PayerClient.ActiveIdentDocs.FindByDocumentType(SpecialParameters.PayerNonResidentDocumentTypeID.Value);

                return result;
            }
            set
            {
                if (UsePayerClientNonResidentDocument)
                {
                    // Only the document's type ID is stored, not the document. The getter then
                    // returns the payer's active document of that type; for example, choosing a
                    // document of type 15 stores 15 and the next read finds it again by type. A
                    // null value clears the type.
                    SpecialParameters.PayerNonResidentDocumentTypeID = value == null ? null : (decimal?)value.Type.ID;
                    RaisePropertyChanged(() => PayerClientNonResidentDocument);
                }
            }
        }

        /// <summary>
        /// Открыта форма отображения документа нерезидента для плательщика
        /// </summary>
        public bool IsOpenPayerNonResidentDocument
        {
            get
            {
                return isOpenPayerNonResidentDocument;
            }
            set
            {
                // Bound to the visibility of the non-resident document form; set through the open
                // and close commands.
                isOpenPayerNonResidentDocument = value;
                RaisePropertyChanged(() => IsOpenPayerNonResidentDocument);
            }
        }
        #endregion
        #endregion


        #region Methods

        /// <summary>
        /// Применить выбраную дополнительную техническую информацию
        /// </summary>
        /// <param name="stringParameters">Дополнительная техническая информация</param>
        private void SetExtendParameters(string stringParameters)
        {
            // Parses "name=value" pairs separated by ';'. For example "a=1;b=2" calls
            // SetParameterValue("a","1") and then ("b","2"). Items like "c" or "d=e=f" are
            // skipped, and nothing is trimmed.
            if (!String.IsNullOrEmpty(stringParameters))
            {
                string[] parametersString = stringParameters.Split(';');
                foreach (string itemString in parametersString)
                {
                    string[] param = itemString.Split('=');
                    if (param.Length == 2)
                    {
                        // Relies on ExtendParameters being non-null; the constructor checks this
                        // before calling.
                        ExtendParameters.SetParameterValue(param[0], param[1]);
                    }
                }
            }
        }

        /// <summary>
        /// Делегат события выполнения фонового процесса расчета удаленного  перевода
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Аргумент со списком аргументов</param>
        void backgroundCalculateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; IsLongAction is raised before the calculation and lowered
            // in RunWorkerCompleted.
            IsLongAction = true;
            // Calculate catches its own RGeneralExceptions and reports them, so the worker
            // normally completes without an error result.
            Calculate();
        }

        /// <summary>
        /// Делегат события окончания выполнения фонового процесса расчета удаленного  перевода
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Аргумент со списком аргументов</param>
        void backgroundCalculateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsLongAction = false;

            // In edit mode a successful calculation finishes the operation at once through
            // OkCommand. In create mode the user must still press Accept after reviewing the
            // transactions.
            if (CalculateIsOk && WorkingMode == WorkingModeTypes.EditMode)
                OkCommand.Execute(null);
        }

        /// <summary>
        /// Обработка команды закрытия
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Closing records why the script stopped: USER_BREAK when creating, USER_CANCEL when
            // editing, and no error in inspector mode. The base close then runs in every case.
            if (WorkingMode == WorkingModeTypes.CreateMode)
                ScriptState.AddError("USER_BREAK", "");
            else if (WorkingMode != WorkingModeTypes.InspectorMode)
                ScriptState.AddError("USER_CANCEL", "");
            base.OnCloseCommand();
        }

        /// <summary>
        /// Горячие клавиши для команд не регистрируются
        /// </summary>
        /// <param name="inputCommands"></param>
        protected override void OnGetInputCommands(List<KeyBinding> inputCommands)
        {
        }
        /// <summary>
        /// Проверка данных перед обработкой запуска/редактирования
        /// </summary>
        private void Validate()
        {
            // Chooses the validator by branch and mode: pay-in edit, pay-in create or inspect, and
            // pay-out. If neither service flag is set nothing is checked.
            if (IsPayInService)
            {
                if (WorkingMode == WorkingModeTypes.EditMode)
                    ValidatePayInEdit();
                else
                    ValidatePayIn();
            }
            if (IsPayOutService)
                ValidatePayOut();
        }

        /// <summary>
        /// Проверка данных перед обработкой запуска/редактирования/инспектирования выдачи
        /// </summary>
        private void ValidatePayOut()
        {
            // All problems are collected first and thrown together as one RGeneralException at the
            // end, so the user sees every missing field in one message.
            RErrorCollection t_ErrorCollection = new RErrorCollection();
            // 1. С кем мы выдаем - важный реквизит всегда.
            if (CurrentPointOfService == null)
            {
                // The current point is needed later, because RegistrDischargeInProvider passes it
                // to the provider.
                t_ErrorCollection.Add(new RGeneralException("Не определена текущая точка выплаты перевода"));
            }
            // 2. Документ выбранного клиента
            // 2.1. Фамилия - обязательная
            if (Remittance.ClientSourceDoc.Client.NAMF.Trim() == string.Empty)
            {
                // Trim makes a surname of blanks count as missing.
                t_ErrorCollection.Add(new RGeneralException("Не задана фамилия получателя"));
            }
            // 2.2. Имя - обязательный
            if (Remittance.ClientSourceDoc.Client.NAMI.Trim() == string.Empty)
            {
                t_ErrorCollection.Add(new RGeneralException("Не задано имя получателя"));
            }
            if (Remittance.ClientSourceDoc != null)
            {
                // A document with no type, or with type ID 0, counts as no document chosen.
                if (Remittance.ClientSourceDoc.SelectedClientIdentDoc == null ||
                    Remittance.ClientSourceDoc.SelectedClientIdentDoc.Type == null ||
                    Remittance.ClientSourceDoc.SelectedClientIdentDoc.Type.ID == 0)
                    t_ErrorCollection.Add(new RGeneralException("Не выбран документ, предъявленный получателем"));
            }

            // 3. Кассовый символ - обязательный всегда.
            if (CashSymbol == null)
                t_ErrorCollection.Add(new RGeneralException("Не выбран кассовый символ"));
            // Throws only when something was collected; an empty collection means the pay-out data
            // is complete.
            if (!t_ErrorCollection.IsEmpty)
                throw new RGeneralException(t_ErrorCollection);
        }
        /// <summary>
        /// Проверка данных перед обработкой редактирования приема
        /// </summary>
        private void ValidatePayInEdit()
        {
            // Editing a pay-in remittance must keep the loaded currency ID. If the currency
            // differs, only the currency error is reported and the destination checks are skipped.
            RErrorCollection t_ErrorCollection = new RErrorCollection();

            // 1. Валюта меняется только цифровая на цифровую, т.е. internal Id
            if (SelectedRCurrency == null || Remittance.Sum.Currency.ID != SelectedRCurrency.ID)
            {
                // Example message: original currency USD versus "<Не задана>" when no currency is
                // selected.
                string s = "Исходная валюта перевода (" + Remittance.Sum.Currency.ShortName + ") отличается от заданной в процессе редактирования (" +
                    (SelectedRCurrency == null ? "<Не задана>" : SelectedRCurrency.ShortName) + ")";
                t_ErrorCollection.Add(new RGeneralException(s));
            }
            else
            {
                // 2. Пункт назначения
                ///2.1 Обязателен всегда.
                if (DestinationSelectorInputData.AddressedWorkingMode == RDestinationPointSelectorInputData.AddressedWorkingModeTypes.UnAddressed)
                {
                    // In unaddressed mode there is no single point to check, so the flag is raised
                    // before HasDestinationPointOfService is read to learn whether the chosen
                    // region has any payout points.
                    GetHasDestinationPointOfService = true;
                    if (HasDestinationPointOfService == false)
                        t_ErrorCollection.Add(new RGeneralException("В выбранном регионе нет доступных точек выплаты"));

                }
                else
                {
                    // In addressed mode an explicit payout point is required.
                    if (DestinationPointOfService == null)
                        t_ErrorCollection.Add(new RGeneralException("Не задана точка выплаты"));
                }
                //2.2 Если открыт поиск - от перезадан(в случае когда он был задан), агент должен совпадать с предустановленным
                if (DestinationSelectorInputData.BanForChangeAgentOnEdit && !BanForChangingDestinationPointOfService
                    && DestinationPointOfService != null && DestinationPointOfServiceLoadInfo != null)
                {
                    // Runs only when the agent must stay the same on edit, the point itself may be
                    // changed, and both the new and the loaded points are known. The agent of the
                    // chosen point is looked up by code in the provider's topology.
                    RPointOfService selectedAgentPointOfService = RPointOfService.GetAgentByPointCode(DestinationPointOfService.Code, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(Service.ProviderSysName));
                    // If no agent is found the edit fails. Otherwise codes are compared, e.g.
                    // loaded agent code 100 against chosen agent code 200 gives an error.
                    if (selectedAgentPointOfService == null)
                        t_ErrorCollection.Add(new RGeneralException("Для выбранной точки выплаты (" + DestinationPointOfService.Name + ") не удалось определить агента по регистрации топологии"));
                    else if (selectedAgentPointOfService != null && DestinationAgentPointOfServiceLoadInfo != null && DestinationAgentPointOfServiceLoadInfo.Code != selectedAgentPointOfService.Code)
                        t_ErrorCollection.Add(new RGeneralException("Агент изначально заданной точки выплаты (" + DestinationAgentPointOfServiceLoadInfo.Name + ") отличается от агента выбранной точки (" + selectedAgentPointOfService.Name + ")"));
                }
            }

            // Throws only when at least one check failed.
            if (!t_ErrorCollection.IsEmpty)
                throw new RGeneralException(t_ErrorCollection);
        }

        /// <summary>
        /// Проверка данных перед обработкой запуска/инспектирования приема
        /// </summary>
        private void ValidatePayIn()
        {
            // Validates a new pay-in remittance; all errors are collected and thrown together at
            // the end.
            RErrorCollection t_ErrorCollection = new RErrorCollection();

            // 1. Валюта.         Обязательна для ЦИФРОВОЙ.            
            if (!IsDualCurrencyFixSumm)
            {
                // Outside the fixed-sum mode the transfer currency is always required.
                if (SelectedRCurrency == null)
                    t_ErrorCollection.Add(new RGeneralException("Не задана валюта перевода"));

                // A dual-currency remittance needs only one of the two amounts, since the provider
                // computes the other. For example Sum 0 with ClientSum 100 passes, while both 0
                // fails.
                if (IsDualCurrencyRemittance)
                {
                    if ((Remittance.Sum != null && Remittance.Sum.Amount > 0) ||
                       (ClientSum != null && ClientSum.Amount > 0))
                    { }
                    else
                        t_ErrorCollection.Add(new RGeneralException("Для бивалютного перевода должна быть задана либо сумма внесения, либо сумма к выдачи"));
                }
                else
                {
                    // A single-currency remittance needs a positive transfer sum.
                    if (Remittance.Sum != null && Remittance.Sum.Amount > 0)
                    { }
                    else
                        t_ErrorCollection.Add(new RGeneralException("Не задана сумма перевода"));
                }
            }
            else
            {
                // In fixed-sum mode the checks move to the client side: the payout currency, the
                // ClientSum currency and a positive ClientSum amount. Remittance.Sum is not
                // checked.
                if (SelectedRCurrency == null)
                    t_ErrorCollection.Add(new RGeneralException("Не задана валюта выплаты перевода"));

                if (ClientSum == null || ClientSum.Currency == null)
                    t_ErrorCollection.Add(new RGeneralException("Не задана валюта оформления перевода"));

                if (ClientSum != null && ClientSum.Amount > 0)
                { }
                else
                    t_ErrorCollection.Add(new RGeneralException("Не задана сумма в валюте оформления перевода"));
            }

            // 2. Валюта, в которой плательщик вносит деньги
            if (PayingInCurrency == null || PayingInCurrency.ID == 0)
                t_ErrorCollection.Add(new RGeneralException("Не выбрана валюта внесения"));

            // 3. ФИО получателя
            if (RecipientFIOTypes != null && string.IsNullOrEmpty(SelectedRecipientFIOType))
                t_ErrorCollection.Add(new RGeneralException("Не задан вариант задания ФИО получателя"));

            // 3.1 Документ плательщика
            if (UsePayerClientNonResidentDocument && PayerClient != null && PayerClient.Resident == 0 && PayerClientNonResidentDocument == null)
                t_ErrorCollection.Add(new RGeneralException("Для клиента нерезидента не указан документ, подтверждающий право пребывания в РФ"));

            //4. Пункт назначения
            // 4.1 Обязателен всегда.
            if (DestinationSelectorInputData.AddressedWorkingMode == RDestinationPointSelectorInputData.AddressedWorkingModeTypes.UnAddressed
                && DestinationSelectorInputData.SingleCountryPointTopology == null)
            {
                // Unaddressed mode without a single-country topology only needs some payout point
                // in the region. Any other combination needs an explicit
                // DestinationPointOfService.
                GetHasDestinationPointOfService = true;
                if (HasDestinationPointOfService == false)
                    t_ErrorCollection.Add(new RGeneralException("В выбранном регионе нет доступных точек выплаты"));
            }
            else
            {
                if (DestinationPointOfService == null)
                    t_ErrorCollection.Add(new RGeneralException("Не задана точка выплаты"));
            }

            // 6. Кассовый символ - обязательный всегда.
            if (CashSymbol == null)
                t_ErrorCollection.Add(new RGeneralException("Не выбран кассовый символ"));

            // 7. Документ плательщика, с помощью которого подтверждается право распоряжения денежными средствами
            if (Remittance.ClientSourceDoc != null)
            {
                // Same rule as for pay-out: a missing document or a type ID of 0 counts as no
                // document.
                if (Remittance.ClientSourceDoc.SelectedClientIdentDoc == null ||
                    Remittance.ClientSourceDoc.SelectedClientIdentDoc.Type.ID == 0)
                    t_ErrorCollection.Add(new RGeneralException("Не выбран документ, предъявленный плательщиком"));
            }

            // 8. Назначение - обязательный всегда.
            if (string.IsNullOrEmpty(Remittance.Description))
                t_ErrorCollection.Add(new RGeneralException("Не задано назначение перевода"));
            // 9. Фамилия - обязательная
            if (Remittance.Recipient.Client.NAMF.Trim() == string.Empty)
                t_ErrorCollection.Add(new RGeneralException("Не задана фамилия получателя"));
            // 10. Имя - обязательный
            if (Remittance.Recipient.Client.NAMI.Trim() == string.Empty)
                t_ErrorCollection.Add(new RGeneralException("Не задано имя получателя"));
            //11. Контрольный вопрос и Ответ на него
            if (Remittance is IRemittanceWithControlAsk)
            {
                // The control question and answer must be given together or not at all; one
                // without the other is an error.
                IRemittanceWithControlAsk remittance = Remittance as IRemittanceWithControlAsk;
                if (!String.IsNullOrEmpty(remittance.Ask) && String.IsNullOrEmpty(remittance.Answer))
                    t_ErrorCollection.Add(new RGeneralException("Не указан ответ на контрольный вопрос"));
                if (!String.IsNullOrEmpty(remittance.Answer) && String.IsNullOrEmpty(remittance.Ask))
                    t_ErrorCollection.Add(new RGeneralException("Не указан контрольный вопрос"));

            }
            // Throws only when something was collected.
            if (!t_ErrorCollection.IsEmpty)
                throw new RGeneralException(t_ErrorCollection);
        }

        /// <summary>
        /// Применить изменения модели
        /// </summary>
        private void UpdatePayOutRemmitanceParameters()
        {
            // 4.3 Если создается выдача, то нужно отключить принудительную проверку адресной части (из обратной совместимости)
            Remittance.Payer.Client.Addresses.DisableValidation = true;
        }

        /// <summary>
        /// Copies the screen values into the remittance before it is saved or accepted: the
        /// transfer currency and the destination point. It then fills the point's provider address
        /// from DestinationPopulationAggregate.
        /// </summary>
        private void UpdatePayInRemmitanceParameters()
        {
            //2.1. Валюта
            Remittance.Sum.Currency = SelectedRCurrency;
            //4.1 Пункт назначения
            if (DestinationPointOfService != null)
            {
                // With no destination chosen, the remittance keeps its existing recipient point,
                // whose provider address is still overwritten below.
                Remittance.Recipient.PointOfService = DestinationPointOfService;
            }
            //4.2 Из дополнительного адреса получателя(для отображения его в панели Адрес получателя)
            Remittance.Recipient.PointOfService.ProviderAddress.Country = (RCountry)RBusinessObjectFactory.Current.GetObject(DestinationPopulationAggregate.Country.RefValue.Value, typeof(RCountry));
            // Region, area, city and settlement names are copied as plain names onto the provider
            // address shown in the recipient address panel.
            Remittance.Recipient.PointOfService.ProviderAddress.Region.Name = DestinationPopulationAggregate.Region.Name;
            Remittance.Recipient.PointOfService.ProviderAddress.Area.Name = DestinationPopulationAggregate.Area.Name;
            Remittance.Recipient.PointOfService.ProviderAddress.City.Name = DestinationPopulationAggregate.City.Name;
            Remittance.Recipient.PointOfService.ProviderAddress.PopulationAggregate.Name = DestinationPopulationAggregate.Point.Name;


        }

        /// <summary>
        /// Сохранение перевода
        /// </summary>
        private void SaveRemittance(IRSaveProvider pConnection)
        {
            // Screen values are applied first so the NeedToSave checks below see the current
            // state.
            if (IsPayInService)
                UpdatePayInRemmitanceParameters();

            if (IsPayOutService)
                UpdatePayOutRemmitanceParameters();

            // In edit mode an unchanged remittance is rejected, which stops the calculation with
            // this message.
            if (WorkingMode == WorkingModeTypes.EditMode)
                if (!Remittance.NeedToSave)
                    throw new RGeneralException("Параметры перевода не были изменены, редактирование не выполнялось!");

            // Saves when the remittance changed or no calculation exists yet. Calculate sets
            // IsCalculated to false before calling this, so there the save always runs. Any
            // failure is rewrapped as RGeneralException with the full exception text.
            if (Remittance.NeedToSave || !IsCalculated)
                try
                {
                    Remittance.Save(pConnection);
                }
                catch (Exception t_Error)
                {
                    throw new RGeneralException(t_Error.ToString());
                }
        }


        /// <summary>
        /// Запуск фонового процесса расчета удаленного  перевода
        /// </summary>
        private void MakeCalculate()
        {
            // IsBusy guards against a second start, so pressing Calculate again while one runs is
            // ignored.
            if (!BackgroundCalculateWorker.IsBusy)
                BackgroundCalculateWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Расчет/проверка загрузки платежа в провайдер.
        /// </summary>
        private void Calculate()
        {
            // Set from the value ShowErrors returns after a failed first pass. When true, a second
            // pass saves and posts the remittance in a new transaction.
            bool needValidate = false;
            // Reset first so any failure below leaves CalculateIsOk false for RunWorkerCompleted
            // and the IsCalculated update at the end.
            CalculateIsOk = false;
            
            IRSaveProvider t_SaveProvider;
            // Collects warnings from accounting and validation; even warnings alone abort the
            // first pass at the end, which rolls the transaction back.
            RErrorCollection warningCollection = new RErrorCollection();

            try
            {
                //Provider
                using (t_SaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // Locks the pooled provider instance so other code locking the same provider
                    // cannot use it during this transaction.
                    lock (t_SaveProvider)
                        try
                        {
                            #region Проверка присутствия всех данных
                            // Validation runs before the transaction begins, so its errors reach
                            // the catch below with no active transaction and nothing to roll back.
                            Validate();
                            #endregion
                            

                            #region Сохранение в транзакции
                            t_SaveProvider.BeginTransaction(ScriptState);
                            // Отмечаем, если расчет по перевод были развернуты - требуется пересчет
                            IsCalculated = false;
                            Remittance.NeedUserValidate = false;
                            SaveRemittance(t_SaveProvider);
                            try
                            {
                                // First model check, made right after saving; a result with only
                                // warnings is ignored here and not collected.
                                Remittance.Validate(t_SaveProvider);
                            }
                            catch (RGeneralException t_Error)
                            {
                                if (!t_Error.ErrorCollection.ContainsOnlyWarnings)
                                {
                                    throw new RGeneralException(t_Error.ErrorCollection);
                                }
                            }
                            #region Редактирование документа в Провайдере (Обновление перевода)
                            // Creating a pay-in registers the remittance at the provider, then
                            // saves it again so provider-filled values such as sums are stored.
                            if (IsPayInService && WorkingMode == WorkingModeTypes.CreateMode)
                            {
                                //Зарегистрировать перевод в провайдере
                                RegistrRemittanceInProvider(t_SaveProvider);
                                Remittance.NeedUserValidate = false;
                                Remittance.IsSaveAlreadyCalled = false;
                                #region Перерасчет валютных сумм                                
                                if (IsDualCurrencyRemittance)
                                { // для типажа 22 в любом случае регистрация перевода должна вернуть суммы в валюте выплаты и валюте внесения
                                    // Registration must fill both sums of a dual-currency
                                    // remittance. A zero in either is collected and thrown at
                                    // once, aborting the pass.
                                    if (Remittance.Sum.Amount <= 0)
                                        warningCollection.Add(new RGeneralException("Для бивалютного перевода не удалось рассчитать сумму в валюте выплаты"));
                                    if (ClientSum.Amount <= 0)
                                        warningCollection.Add(new RGeneralException("Для бивалютного перевода не удалось рассчитать сумму в валюте внесения"));

                                    if (!warningCollection.IsEmpty)
                                        throw new RGeneralException(warningCollection);
                                }
                                #endregion
                                
                                // Binary data is loaded from the registered remittance before the
                                // second save.
                                BinaryData.LoadData(Remittance);
                                // IsCalculated is still false, so this save always runs.
                                SaveRemittance(t_SaveProvider);
                            }
                            else
                                if (IsPayInService && WorkingMode == WorkingModeTypes.EditMode)
                                {
                                    // Builds the modify parameter from the ban flags: "1.0" for a
                                    // banned destination, "2.0" for a banned recipient client.
                                    // When both are set "2.0" wins, and when neither is set an
                                    // empty string is sent.
                                    string paramsString = string.Empty;
                                    if (BanForChangingDestinationPointOfService)
                                        paramsString = "1.0";
                                    if (BanForChangingRecipientClientOnEditing)
                                        paramsString = "2.0"; 
                                    Remittance.ModifyInProvider(t_SaveProvider, ScriptState.User, paramsString);
                                }
                                else
                                    if (IsPayOutService && WorkingMode == WorkingModeTypes.CreateMode)
                                    {
                                        // Pay-out registration happens only for remittances
                                        // implementing IRegisterDischargeAddOnlineRemittance; for
                                        // others no provider call is made.
                                        IRegisterDischargeAddOnlineRemittance forRegisterIRemittance = Remittance as IRegisterDischargeAddOnlineRemittance;
                                        if (forRegisterIRemittance != null)
                                        {
                                            RegistrDischargeInProvider(t_SaveProvider, forRegisterIRemittance);
                                            Remittance.NeedUserValidate = false;
                                            Remittance.IsSaveAlreadyCalled = false;
                                            SaveRemittance(t_SaveProvider);
                                        }
                                    }
                            #endregion

                            // Only create mode posts accounting. Previous transactions are rolled
                            // back before new ones are made, so recalculating replaces rather than
                            // adds them. The bank payer fee is computed last.
                            if (WorkingMode == WorkingModeTypes.CreateMode)
                            {
                                #region Расчет проводок
                                try
                                {
                                    RollBackAccountingTransaction(t_SaveProvider, this.ScriptState, this.ScriptState.OperationDocuments[0]);
                                    MakeAccountingTransactions(t_SaveProvider, false, this.ScriptState, this.ScriptState.OperationDocuments[0]);
                                    CalculateAndSaveBankPayerFee(t_SaveProvider);
                                }
                                catch (RGeneralException t_Error)
                                {
                                    if (!t_Error.ErrorCollection.ContainsOnlyWarnings)
                                    {
                                    throw new RGeneralException(t_Error.ErrorCollection);
                                    }
                                    else
                                    {
                                        warningCollection.AddRange(t_Error.ErrorCollection);
                                    }
                                }
                                #endregion
                            }
                            
                            try
                            {
                                // Second model check after provider and accounting changes; this
                                // time warnings are collected, so they abort the pass.
                                Remittance.Validate(t_SaveProvider);
                            }
                            catch (RGeneralException t_Error)
                            {
                                if (!t_Error.ErrorCollection.ContainsOnlyWarnings)
                                {
                                    throw new RGeneralException(t_Error.ErrorCollection);
                                }
                                else
                                {
                                    warningCollection.AddRange(t_Error.ErrorCollection);
                                }
                            }   
                               
                            // Any collected warning aborts the first pass and rolls it back,
                            // giving the user a chance to confirm through the second pass.
                            if (!warningCollection.IsEmpty)
                            {
                                throw new RGeneralException(warningCollection);
                            }

                            // Commit comes before CalculateIsOk, so the flag is true only when the
                            // transaction really committed.
                            t_SaveProvider.Commit();
                            CalculateIsOk = true;
                            #endregion
                        }
                        catch (RGeneralException t_Error)
                        {
                            // Rolled back only if still active, because a validation failure
                            // happens before BeginTransaction. The error is rethrown to the outer
                            // handler that shows it.
                            if (t_SaveProvider.IsTransactionActive)
                            {
                                t_SaveProvider.Rollback();                                
                            }
                            throw new RGeneralException(t_Error.ErrorCollection);
                        }
                        catch (Exception t_Error)
                        {
                            if (t_SaveProvider.IsTransactionActive)
                            {
                                t_SaveProvider.Rollback();                                
                            }
                            // Unexpected exceptions are turned into an RGeneralException with
                            // their full text so the outer handler can show them.
                            throw new RGeneralException(t_Error.ToString());
                        }
                }
            }
            catch (RGeneralException t_Error)
            {
                // In create mode the shown accounting transactions and sums are cleared so no
                // results of a failed pass remain.
                needValidate = ShowErrors(t_Error.ErrorCollection);
                if (WorkingMode == WorkingModeTypes.CreateMode)
                {
                    AccountingTransactionCollection.Clear();
                    AccountingSumOrFactorCollection.Clear();
                }
            }
            
            // Second pass, used after the user reacted to the shown errors. It saves the
            // remittance and its binary data and reposts accounting with the true flag, but does
            // not contact the provider again. Warnings are ignored and only errors abort it.
            if (needValidate)
            {
                using (t_SaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (t_SaveProvider)
                        try
                        {
                            t_SaveProvider.BeginTransaction(ScriptState);
                            #region Сохранение в транзакции
                            #region SaveRecord
                            try
                            {
                                // Установка флага исключает пересохранение перевода
                                Remittance.NeedUserValidate = false;
                                // NeedUserValidate is cleared right before this save so the
                                // remittance is not saved a second time.
                                Remittance.Save(t_SaveProvider);
                                // Attached file data is saved in the same transaction as the
                                // remittance.
                                BinaryData.Save(t_SaveProvider); // для сохранения файлов
                            }
                            catch (Exception t_Error)
                            {
                                throw new RGeneralException(t_Error.ToString());
                            }
                            #endregion
                            if (WorkingMode == WorkingModeTypes.CreateMode)
                            {
                                #region Расчет проводок
                                try
                                {
                                    RollBackAccountingTransaction(t_SaveProvider, this.ScriptState, this.ScriptState.OperationDocuments[0]);
                                    // Differs from the first pass only by the true flag passed to
                                    // MakeAccountingTransactions.
                                    MakeAccountingTransactions(t_SaveProvider, true, this.ScriptState, this.ScriptState.OperationDocuments[0]);
                                    CalculateAndSaveBankPayerFee(t_SaveProvider);
                                }
                                catch (RGeneralException t_Error)
                                {
                                    // Warnings from accounting are dropped here; only real errors
                                    // roll back and abort.
                                    if (!t_Error.ErrorCollection.ContainsOnlyWarnings)
                                    {
                                        if (t_SaveProvider.IsTransactionActive)
                                        {
                                            t_SaveProvider.Rollback();                                            
                                        }
                                        throw new RGeneralException(t_Error.ErrorCollection);
                                    }
                                }
                                #endregion
                            }
                            try
                            {
                                Remittance.Validate(t_SaveProvider);
                            }
                            catch (RGeneralException t_Error)
                            {
                                // Warnings from the final check are ignored in this pass.
                                if (!t_Error.ErrorCollection.ContainsOnlyWarnings)
                                {
                                    if (t_SaveProvider.IsTransactionActive)
                                    {
                                        t_SaveProvider.Rollback();
                                    }
                                    throw new RGeneralException(t_Error.ErrorCollection);
                                }
                            }
                            // Commit then success flag, as in the first pass.
                            t_SaveProvider.Commit();
                            CalculateIsOk = true;
                            #endregion
                        }
                        catch (RGeneralException t_Error)
                        {
                            // The transaction may already be rolled back by the inner handlers, so
                            // activity is checked again. Errors are shown and there is no further
                            // retry.
                            if (t_SaveProvider.IsTransactionActive)
                            {
                                t_SaveProvider.Rollback();
                            }
                            ShowErrors(t_Error.ErrorCollection);
                            if (WorkingMode == WorkingModeTypes.CreateMode)
                            {
                                AccountingTransactionCollection.Clear();
                                AccountingSumOrFactorCollection.Clear();
                            }
                        }
                }
            }
            // IsCalculated becomes true only after a successful create-mode run that produced at
            // least one accounting transaction. The tab with index 6 is then selected. In edit
            // mode it stays false, because RunWorkerCompleted completes the operation instead.
            if (CalculateIsOk && WorkingMode == WorkingModeTypes.CreateMode
                && AccountingTransactionCollection.Count > 0)
            {
                IsCalculated = true;
                TabSelectedIndex = 6;
            }

        }

        /// <summary>
        /// Зарегистрировать перевод в провайдере
        /// </summary>
        /// <param name="pConnection"></param>
        private void RegistrRemittanceInProvider(IRSaveProvider pConnection)
        {
            RErrorCollection t_ErrorCollection = new RErrorCollection();
            try
            {
                // Tries unconditional forwarding first, then conditional forwarding with a null
                // extra argument. A remittance implementing neither fails with an error naming it.
                IUnconditionalForwardingOnlineRemittance forRegisterIRemittance = Remittance as IUnconditionalForwardingOnlineRemittance;

                if (forRegisterIRemittance != null)
                {
                    forRegisterIRemittance.RegisterInProvider(pConnection, ScriptState, 0);
                }
                else
                {
                    IConditionalForwardingOnlineRemittance remittance = Remittance as IConditionalForwardingOnlineRemittance;
                    if (remittance != null)
                    {
                        remittance.RegisterInProvider(pConnection, ScriptState, 0, null);
                    }
                    else
                    {
                        throw new RGeneralException("Класс " + Remittance + " не поддерживает реализацию метода RegisterInProvider");
                    }
                }                
            }
            catch (RGeneralException t_Error)
            {
                // Errors are rewrapped with the same collection; other exceptions become their
                // full text.
                throw new RGeneralException(t_Error.ErrorCollection);
            }
            catch (Exception t_Error)
            {
                throw new RGeneralException(t_Error.ToString());
            }
        }

        /// <summary>
        /// Регистрация выдачи в провайдере
        /// </summary>
        /// <param name="pConnection">Класс для работы с сохранением в провайдер</param>
        /// <param name="pAddDischargeInterface">Интерфейс для расширения модели проводимого перевода (удаленного) для выдачи</param>
        private void RegistrDischargeInProvider(IRSaveProvider pConnection, IRegisterDischargeAddOnlineRemittance pAddDischargeInterface)
        {
            RErrorCollection t_ErrorCollection = new RErrorCollection();
            try
            {
                // The discharge is registered for the current point of service, which
                // ValidatePayOut requires to be set.
                pAddDischargeInterface.RegisterDischargeAddInProvider(pConnection, ScriptState, CurrentPointOfService);
            }
            catch (RGeneralException t_Error)
            {
                throw new RGeneralException(t_Error.ErrorCollection);
            }
            catch (Exception t_Error)
            {
                throw new RGeneralException(t_Error.ToString());
            }
        }

        /// <summary>
        /// Признать и выполнить операцию выдачи перевода
        /// </summary>
        private void AcceptPayOut()
        {
            // Screen values are applied before the check, so a change since the last calculation
            // shows up as NeedToSave.
            UpdatePayOutRemmitanceParameters();
            // 4.4. Проверить - перевод изменился или расчет не модифицирован
            if (Remittance.NeedToSave || !IsCalculated)
            {
                // Accept is refused until the remittance is recalculated; the message only asks
                // for recalculation and nothing is saved.
                ShowErrors(new RErrorCollection("TEXT", "Перевод был изменен, выполните перерасчет!"));
                return;
            }
            try
            {
                // Validation is repeated because the data may have changed after the calculation;
                // errors are shown and OkCommand is not run.
                ValidatePayOut(); // 4.Check publicPayOutRemittance
                OkCommand.Execute(null);
            }
            catch (RGeneralException t_Error)
            {
                ShowErrors(t_Error.ErrorCollection);
            }
        }

        /// <summary>
        /// Признать и выполнить операцию приема перевода
        /// </summary>
        private void AcceptPayIn()
        {
            // Same guard as pay-out: apply values, require a saved and calculated remittance,
            // validate again, then finish.
            UpdatePayInRemmitanceParameters();
            // 6.5. Проверить - перевод изменился или расчет не модифицирован
            if (Remittance.NeedToSave || !IsCalculated)
            {
                ShowErrors(new RErrorCollection("TEXT", "Перевод был изменен, выполните перерасчет!"));
                return;
            }
            try
            {
                ValidatePayIn(); // 6.Check publicPayInRemittance

                // The chosen pay-in currency ID is written back to the activity. The constructor
                // reads this same value, so reopening the document restores it.
                if (((UniversalOutRemittanceCreatorActivity)Activity).PayInCurrency != null)
                    ((UniversalOutRemittanceCreatorActivity)Activity).PayInCurrency.Value = PayingInCurrency.ID;
                OkCommand.Execute(null);
            }
            catch (RGeneralException t_Error)
            {
                ShowErrors(t_Error.ErrorCollection);
            }
        }

        /// <summary>
        /// Признать и выполнить операцию
        /// </summary>
        private void Accept()
        {
            // В инспекторе просто выходим.
            if (WorkingMode == WorkingModeTypes.InspectorMode)
            {
                // Inspector mode only views the document, so it finishes without any checks.
                OkCommand.Execute(null);
                return;
            }

            // Both branches run if both service flags are set; with neither, Accept does nothing.
            if (IsPayInService) AcceptPayIn();
            if (IsPayOutService) AcceptPayOut();
        }

        /// <summary>
        /// Можно выполнить операцию
        /// </summary>
        private bool CanAccept()
        {
            // Accept is enabled after a successful calculation or in inspector mode, which needs
            // none.
            return IsCalculated || WorkingMode == WorkingModeTypes.InspectorMode;
        }
        /// <summary>
        /// Команда открытия формы для плательщика нерезидента
        /// </summary>
        private void OpenPayerNonResidentDocument()
        {
            // Shows the non-resident document form bound to IsOpenPayerNonResidentDocument.
            IsOpenPayerNonResidentDocument = true;
        }
        /// <summary>
        /// Команда закрытия формы для плательщика нерезидента
        /// </summary>
        private void ClosePayerNonResidentDocument()
        {
            // Hides the non-resident document form.
            IsOpenPayerNonResidentDocument = false;
        }
        /// <summary>
        /// Закрытие отображения ИОУ получателя
        /// </summary>
        private void CloseExpectedRecipientClient()
        {
            // Hides the recipient client panel bound to IsOpenExpectedRecipientClient.
            IsOpenExpectedRecipientClient = false;
        }
        /// <summary>
        /// Открытие отображения ИОУ получателя
        /// </summary>
        private void OpenExpectedRecipientClient()
        {
            // Shows the recipient client panel.
            IsOpenExpectedRecipientClient = true;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Команда(кнопка) расчета удаленного  перевода
        /// </summary>
        public ICommand CalculateCommand
        {
            get
            {
                // Each read returns a new command object, which starts the calculation on the
                // background worker.
                return new RDelegateCommand(() =>
                {
                    this.MakeCalculate();
                });
            }
        }
        /// <summary>
        /// Команда(кнопка) признания и выполнения операции
        /// </summary>
        public ICommand AcceptCommand
        {
            get
            {
                // The second delegate is the can-execute check, so the button follows CanAccept.
                return new RDelegateCommand(() =>
                {
                    this.Accept();
                }, () =>
                {
                    return CanAccept();
                });
            }
        }
        /// <summary>
        /// Команда  закрытия отображения ИОУ получателя
        /// </summary>
        public ICommand CloseExpectedRecipientClientCommand
        {
            get
            {
                // New command instance on every read; it only flips the panel flag.
                return new RDelegateCommand(() =>
                {
                    this.CloseExpectedRecipientClient();
                });
            }
        }
        /// <summary>
        /// Команда открытия отображения ИОУ получателя
        /// </summary>
        public ICommand OpenExpectedRecipientClientCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    this.OpenExpectedRecipientClient();
                });
            }
        }
        /// <summary>
        /// Команда открытия формы ввода документа плательщика нерезидента
        /// </summary>
        public ICommand OpenPayerNonResidentDocumentCommand
        {
            get
            {
                // New command instance on every read; it opens the non-resident document form.
                return new RDelegateCommand(() =>
                {
                    this.OpenPayerNonResidentDocument();
                });
            }
        }
        /// <summary>
        /// Команда закрытия формы ввода документа плательщика нерезидента
        /// </summary>
        public ICommand ClosePayerNonResidentDocumentCommand
        {
            get
            {
                // New command instance on every read; it closes the non-resident document form.
                return new RDelegateCommand(() =>
                {
                    this.ClosePayerNonResidentDocument();
                });
            }
        }

        #endregion
    }
}
