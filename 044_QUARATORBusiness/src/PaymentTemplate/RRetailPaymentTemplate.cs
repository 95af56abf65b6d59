/*
 * Holds a retail payment template in which the Direction and RecipientType directory items are
 * decoded into enums. RecipientType IDs above 10 are treated as IDs of provider services from an
 * RAnyServiceCollection. RecipientObjectType combines direction and recipient type to decide
 * whether the recipient is a person agreement, a legal agreement or a point of service. That
 * decision in turn picks which kinds of legal payment are offered. After loading, VirtLoad works
 * out the selected kind of payment. Before saving, VirtSave flattens the cached bank objects and
 * payment parameters into stored fields and blanks the fields that do not apply to the recipient
 * type. IsUniqueForOwner saves inside a transaction, runs a uniqueness check and always rolls
 * back.
 */
using System;

using QUARATOR.Business.Address;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.PaymentDirectories;
using QUARATOR.Business.PaymentTemplate.Service;
using QUARATOR.Business.DirectoryBase;

using QUARATOR.Collection;

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.External_System;

using QUARATOR.BusinessFactory;

using QUARATOR.TypeManager;

namespace QUARATOR.Business.PaymentTemplate
{
    /// <summary>
    /// Шаблон розничного платежа
    /// </summary>
    public class RRetailPaymentTemplate : RBasePaymentTemplate, IRetailPaymentTemplate
    {
        #region Конструкторы

        /// <summary>
        /// Конструктор объекта
        /// </summary>
        /// <param name="id">идентификатор объекта</param>
        public RRetailPaymentTemplate(decimal id)
            : base(id)
        { }
        /// <summary>
        /// Конструктор объекта
        /// </summary>
        public RRetailPaymentTemplate()
            : base(false)
        { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="bNew">true - новый объект</param>
        public RRetailPaymentTemplate(bool bNew)
            : base(bNew)
        { }

        /// <summary>
        /// Конструктор объекта
        /// </summary>
        /// <param name="owner">владелец</param>
        public RRetailPaymentTemplate(RObject owner)
            : base(owner)
        { }
        #endregion

        #region Supported props

        /// <summary>
        /// Lazily built caches. Each stays null until its getter runs, except kindOfPayment, which
        /// is filled by VirtLoad or by its setter.
        /// </summary>
        private RAnyServiceCollection providerServices = null;

        private IBank recipientBank = null;
        private RIntermediaryBank intermediaryBank = null;

        private RKindOfLegalPayment kindOfPayment = null;
        private RProviderLegalPaymentParameterCollection paymentParameters = null;
        #endregion

        #region Виртуальные методы

        /// <summary>
        /// Тип перечисления
        /// </summary>
        public override IStandardCollectionItem Direction
        {
            get { return base.Direction; }
            // Raises notifications for every property derived from Direction, because their values
            // change with it.
            set
            {
                base.Direction = value;
                RaisePropertyChanged("DirectionValue");
                RaisePropertyChanged("RecipientTypeValue");
                RaisePropertyChanged("ProviderService");
                RaisePropertyChanged("RecipientObjectType");
            }
        }

        /// <summary>
        /// Направление перечисления
        /// </summary>
        public RPaymentTemplateDirectionTypes DirectionValue
        {
            get
            {
                // Direction ID 1 maps to IntraBank and ID 2 to BetweenDepartment. Any other ID, or
                // no direction, gives Other.
                RPaymentTemplateDirectionTypes result = RPaymentTemplateDirectionTypes.Other;

                if (Direction != null)
                {
                    if (Direction.ID == 1)
                        result = RPaymentTemplateDirectionTypes.IntraBank;
                    else if (Direction.ID == 2)
                        result = RPaymentTemplateDirectionTypes.BetweenDepartment;
                }

                return result;
            }
        }

        /// <summary>
        /// Тип получателя
        /// </summary>
        public override IStandardCollectionItem RecipientType
        {
            get
            {
                return base.RecipientType;
            }
            // Raises notifications for the properties derived from RecipientType.
            set
            {
                base.RecipientType = value;
                RaisePropertyChanged("RecipientTypeValue");
                RaisePropertyChanged("ProviderService");
                RaisePropertyChanged("RecipientObjectType");
            }
        }
        /// <summary>
        /// Тип получателя
        /// </summary>
        public RPaymentTemplateRecipientTypes RecipientTypeValue
        {
            get
            {
                RPaymentTemplateRecipientTypes result = RPaymentTemplateRecipientTypes.Empty;

                if (RecipientType != null)
                {
                    // IDs up to 10 are cast straight to the enum; for example, ID 3 becomes enum
                    // value 3. A larger ID counts as ProviderService only if a service with that
                    // ID exists. For example, ID 57 with no service 57 stays Empty.
                    if (RecipientType.ID <= 10)
                        result = (RPaymentTemplateRecipientTypes)RecipientType.ID;
                    else
                    {
                        if (ProviderService != null)
                            result = RPaymentTemplateRecipientTypes.ProviderService;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Коллекция услуг поставщиков
        /// </summary>
        private RAnyServiceCollection ProviderServices
        {
            get
            {
                // Created on first use with an empty string argument and reused for the life of
                // the template.
                if (providerServices == null)
                    providerServices = new RAnyServiceCollection(string.Empty);

                return providerServices;
            }
        }

        /// <summary>
        /// Поиск услуги по идентификатору
        /// </summary>
        /// <param name="id">идентификатор услуги</param>
        /// <returns>услуга найденная с заданным идентификатором</returns>
        private RAnyService GetServiceByID(Decimal id)
        {
            RAnyService result = null;
            // Linear search that returns the first service with a matching ID, or null.
            foreach (RAnyService item in ProviderServices)
            {
                if (item.ID == id)
                {
                    result = item;
                    break;
                }
            }

            return result;
        }


        /// <summary>
        /// Платежная услуга
        /// </summary>
        public RAnyService ProviderService
        {
            get
            {
                RAnyService result = null;

                // Returns null for recipient type IDs up to 10, for no recipient type, or when no
                // service matches.
                if (RecipientType != null && RecipientType.ID > 10)
                    result = GetServiceByID(RecipientType.ID); 

                return result;
            }
        }

        /// <summary>
        /// Получатель
        /// </summary>
        public RPaymentTemplateRecipientObjectType RecipientObjectType
        {
            get
            {
                RPaymentTemplateRecipientObjectType result = RPaymentTemplateRecipientObjectType.None;

                // Stays None unless a direction is set and the recipient type resolved to
                // something other than Empty.
                if (Direction != null && RecipientTypeValue != RPaymentTemplateRecipientTypes.Empty)
                {
                    // For intra-bank or between-department directions, Person maps to PersonAgree.
                    // Legal, CommunalPayment and BudgetPayment all map to LegalAgree.
                    if (DirectionValue == RPaymentTemplateDirectionTypes.IntraBank ||
                        DirectionValue == RPaymentTemplateDirectionTypes.BetweenDepartment)
                    {
                        if (RecipientTypeValue == RPaymentTemplateRecipientTypes.Person)
                            result = RPaymentTemplateRecipientObjectType.PersonAgree;
                        else if (RecipientTypeValue == RPaymentTemplateRecipientTypes.Legal)
                            result = RPaymentTemplateRecipientObjectType.LegalAgree;
                        else if (RecipientTypeValue == RPaymentTemplateRecipientTypes.CommunalPayment)
                            result = RPaymentTemplateRecipientObjectType.LegalAgree;
                        else if (RecipientTypeValue == RPaymentTemplateRecipientTypes.BudgetPayment)
                            result = RPaymentTemplateRecipientObjectType.LegalAgree;
                    }

                    // This check does not depend on direction. A provider service becomes
                    // PointOfService only when its linked service exists and takes payments;
                    // otherwise the result stays None.
                    if (RecipientTypeValue == RPaymentTemplateRecipientTypes.ProviderService &&
                        ProviderService.LinkedService != null && ProviderService.LinkedService.IsPaymentTaking)
                        result = RPaymentTemplateRecipientObjectType.PointOfService;
                }

                return result;
            }
        }

        /// <summary>
        /// Код вида операции с ценностями
        /// </summary>
        public RCurrencyTransactionDirectoryRecord VOPCCode
        {
            get
            {
                // VOPC is nullable. Without a value the getter returns null; with a value it finds
                // the record by ID in the currency transaction directory.
                CheckLoad();

                if (VOPC.HasValue)
                    return RCurrencyTransactionDirectoryCollectionPull.GetDirectory.Find(VOPC.Value);
                else
                    return null;
            }
            set
            {
                // A null record clears VOPC to null.
                if (value != null)
                    VOPC = value.ID;
                else
                    VOPC = null;
                RaisePropertyChanged("VOPCCode");
            }
        }

        /// <summary>
        /// Код призначения транзакции
        /// </summary>
        public IStandardCollectionItem NTOCCode
        {
            get
            {
                // Loads the template first so that NTOC holds its stored value before the lookup.
                CheckLoad(); 

                return string.IsNullOrEmpty(NTOC) ? null : RUserCollectionPull.GetUserCollection(RUserCollectionTypes.KindOfDirectory).FindByID(this.NTOC);
            }
            set
            {
                if (value != null)
                    NTOC = value.StringID;
                else
                    NTOC = string.Empty;
                RaisePropertyChanged("NTOCCode");
            }
        }

        /// <summary>
        /// Банк получателя
        /// </summary>
        public IBank RecipientBank
        {
            get
            {
                CheckLoad();

                // Built once from the stored fields, like in the external template, but no bank ID
                // is assigned here.
                if (recipientBank == null)
                {
                    recipientBank= new RBank(true);
                    recipientBank.Name = BankRecipientName;
                    recipientBank.EnglishName = BankRecipientName;
                    recipientBank.BIK = BankRecipientBIC;
                    recipientBank.LoroAccount = BankRecipientLoroAccount;
                    recipientBank.Country = BankRecipientCountry;
                    recipientBank.SWIFT = BankRecipientSWIFT;
                    recipientBank.BankJurAddress.Name = BankRecipientAddress;
                }

                return recipientBank;
            }
            set
            {
                recipientBank = value;
                RaisePropertyChanged("RecipientBank");
            }
        }

        /// <summary>
        /// Корреспондентский банк
        /// </summary>
        public RIntermediaryBank IntermediaryBank
        {
            get
            {
                CheckLoad(); 

                // Same build as in the external template: the bank is fetched only for a nonzero
                // stored ID, and a missing bank leaves BIK, loro account and country empty.
                if (intermediaryBank == null)
                {
                    intermediaryBank= new RIntermediaryBank(true);

                    if (BankIntermediaryID.HasValue == true)
                        intermediaryBank.Intermediary.ID = BankIntermediaryID.Value;

                    intermediaryBank.Intermediary.New=true;

                    RBank _bank = null;
                    if (BankIntermediaryID.HasValue == true && (BankIntermediaryID.Value != default(decimal) || BankIntermediaryID.Value == null))
                    {
                        try
                        {
                            _bank = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(BankIntermediaryID as Decimal?, typeof(RBank)) as RBank;

                            if (_bank.IsLoad == false)
                                _bank.Load();
                        }
                        catch (RBankNotFoundException)
                        {
                            _bank = null;
                        }
                    }

                    intermediaryBank.Currency = Currency as QUARATOR.Business.Money.RCurrency;

                    intermediaryBank.Intermediary.Name = BankIntermediaryName;
                    intermediaryBank.Intermediary.EnglishName = BankIntermediaryName;   //Повторяет наименование при вводе
                    intermediaryBank.Intermediary.BIK = _bank != null ? _bank.BIK : string.Empty;
                    intermediaryBank.Intermediary.LoroAccount = _bank != null ? _bank.LoroAccount : string.Empty;
                    intermediaryBank.Intermediary.Country = _bank != null ? _bank.Country : null;
                    intermediaryBank.Intermediary.SWIFT = BankIntermediarySWIFT;
                    intermediaryBank.Intermediary.BankJurAddress.Name = BankIntermediaryAddress;
                    intermediaryBank.AccountNumber = BankRecipientLoroAccountInBankIntermediary;
                }

                return intermediaryBank;
            }
            set
            {
                intermediaryBank = value;
                RaisePropertyChanged("IntermediaryBank");
            }
        }

        /// <summary>
        /// Виды операции для получателя
        /// </summary>
        public RKindOfLegalPaymentCollection RecipientKindOfPayments
        {
            get
            {
                CheckLoad();

                // A new collection is built and loaded on every read, so callers that need it more
                // than once should keep the result.
                RKindOfLegalPaymentCollection result = null;

                // With a RecipientID, the owner type depends on the recipient: CommunalPayment and
                // BudgetPayment use type 109, and a ProviderService that is a PointOfService uses
                // type 33. Any other recipient leaves owner null, and the result is null.
                if (RecipientID.HasValue == true)
                {
                    RObject owner = null;

                    if ((RecipientTypeValue == RPaymentTemplateRecipientTypes.CommunalPayment))
                        owner = new RObject(RecipientID.Value, 109);
                    else if (RecipientTypeValue == RPaymentTemplateRecipientTypes.ProviderService &&
                            RecipientObjectType == RPaymentTemplateRecipientObjectType.PointOfService)
                        owner = new RObject(RecipientID.Value, 33);

                    if (RecipientTypeValue == RPaymentTemplateRecipientTypes.BudgetPayment)
                        owner = new RObject(RecipientID.Value, 109);

                    if (owner != null)
                    {
                        result = new RKindOfLegalPaymentCollection(owner);
                        result.Load();

                        // For a budget recipient, the loaded kinds are narrowed to those of the
                        // first entry in BudgetTemplates.
                        if (RecipientTypeValue == RPaymentTemplateRecipientTypes.BudgetPayment)
                            result = result.GetByTemplateID(RTypicalLegalPaymentTemplate.BudgetTemplates[0] as RTypicalLegalPaymentTemplate);

                    }
                }
                else if (RecipientTypeValue == RPaymentTemplateRecipientTypes.BudgetPayment)
                {
                    // With no RecipientID, a budget recipient gets a one-item collection holding
                    // the standard budget kind of payment under a new owner.
                    result = new RKindOfLegalPaymentCollection(new RObject(true));
                    result.Add(RKindOfLegalPayment.BudgetKindOfLegalPayment);
                }

                return result;
            }
        }

        /// <summary>
        /// Вид платежа
        /// </summary>
        public RKindOfLegalPayment KindOfPayment
        {
            get
            {
                CheckLoad();

                return kindOfPayment;
            }
            set
            {
                // A kind of payment copies its typical kind ID, template ID and typical string ID
                // into PTID, TEMP and PTYP. Null clears all three. The cached paymentParameters is
                // not touched here.
                kindOfPayment = value; 

                if (kindOfPayment != null)
                {
                    PTID = (Decimal)KindOfPayment.TypicalKindOfPayment.ID;
                    TEMP = KindOfPayment.TemplateID;
                    PTYP = KindOfPayment.TypicalKindOfPayment.StringID;
                }
                else
                {
                    PTID = null;
                    TEMP = null;
                    PTYP = null;
                }
                RaisePropertyChanged("KindOfPayment");
            }
        }

        /// <summary>
        /// Параметры платежа
        /// </summary>
        public RProviderLegalPaymentParameterCollection PaymentParameters
        {
            get
            {
                CheckLoad();

                // Built once from the kind of payment, ADPR and RegistrationDate. Without a kind
                // of payment it stays null, and the next read tries again.
                if (paymentParameters == null)
                {
                    if (KindOfPayment != null)
                        paymentParameters = new RProviderLegalPaymentParameterCollection(kindOfPayment, ADPR, RegistrationDate);
                    else
                        paymentParameters = null;
                }

                return paymentParameters;
            }
            set
            {
                paymentParameters = value;
                RaisePropertyChanged("PaymentParameters");
            }
        }

        /// <summary>
        /// УИН -бюджетного платежа
        /// </summary>
        public String BudgetUIN
        {
            get
            {
                CheckLoad();

                // The budget UIN is stored in the DESP field.
                return DESP;
            }
            set
            {
                DESP = value;
                RaisePropertyChanged<String>(() => BudgetUIN);
            }
        }

        /// <summary>
        /// Требуется ли сохранение
        /// </summary>
        public override Boolean NeedToSave
        {
            get
            {
                // Also reports a save as needed when the payment parameters were edited. Reading
                // PaymentParameters here may create them.
                return base.NeedToSave || PaymentParameters != null && PaymentParameters.Changed;
            }
        }

        /// <summary>
        /// Действия после загрузки
        /// </summary>
        protected override void VirtLoad(QUARATOR.Common.IRSaveProvider pConnection)
        {
            // The base load runs first so that PTID, RecipientID and the recipient type are filled
            // before the kind of payment is resolved.
            base.VirtLoad(pConnection);

            if (kindOfPayment == null)
            {
                // With both PTID and RecipientID set, the kind is found by KindOfPaymentItem in
                // the recipient's list.
                if (PTID != null && RecipientID != null)
                {
                    RKindOfLegalPaymentCollection list = RecipientKindOfPayments;
                    if(list!=null)
                        kindOfPayment = list.FindByTypicalKindOfPaymentID(KindOfPaymentItem);
                }
                else if (RecipientTypeValue == RPaymentTemplateRecipientTypes.BudgetPayment)
                {
                    // For a budget recipient, a kind is chosen only when the list holds exactly
                    // one entry. For example, with no RecipientID the list holds just the standard
                    // budget kind, and that kind is selected.
                    RKindOfLegalPaymentCollection list = RecipientKindOfPayments;

                    if (list.Count == 1)
                        kindOfPayment = list[0] as RKindOfLegalPayment;

                }
            }
        }

        /// <summary>
        /// Действия перед сохранением
        /// </summary>
        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {
            // Unlike the external template, the address is always taken from the address's
            // ToString text, and RecipientBankDepartmentID is not written here.
            if (RecipientBank != null)
            {
                BankRecipientName = RecipientBank.Name;
                BankRecipientBIC = RecipientBank.BIK;
                BankRecipientLoroAccount = RecipientBank.LoroAccount;
                BankRecipientCountry = RecipientBank.Country as RCountry;
                BankRecipientSWIFT = RecipientBank.SWIFT;
                BankRecipientAddress = RecipientBank.BankJurAddress.ToString;
            }

            // Same rule as the external template: a blank intermediary name clears every
            // intermediary field.
            if (IntermediaryBank != null && String.IsNullOrEmpty(IntermediaryBank.Intermediary.Name) == false)
            {
                BankIntermediaryName = IntermediaryBank.Intermediary.Name;
                BankIntermediaryID = IntermediaryBank.Intermediary.ID;
                BankIntermediarySWIFT = IntermediaryBank.Intermediary.SWIFT;
                BankIntermediaryAddress = IntermediaryBank.Intermediary.BankJurAddress.ToString;

                BankRecipientLoroAccountInBankIntermediary = IntermediaryBank.AccountNumber;
            }
            else
            {
                BankIntermediaryName = string.Empty;
                BankIntermediaryID = null;
                BankIntermediarySWIFT = string.Empty;
                BankIntermediaryAddress = String.Empty;

                BankRecipientLoroAccountInBankIntermediary = String.Empty;
            }


            // ADPR keeps the serialized payment parameters only for point-of-service, communal and
            // budget recipients. Every other recipient clears PTID, TEMP and ADPR; PTYP is left as
            // it is.
            if (RecipientObjectType == RPaymentTemplateRecipientObjectType.PointOfService ||
                RecipientTypeValue == RPaymentTemplateRecipientTypes.CommunalPayment || RecipientTypeValue==RPaymentTemplateRecipientTypes.BudgetPayment)
                ADPR = PaymentParameters != null ? PaymentParameters.GetString() : string.Empty;
            else
            {
                PTID = null;
                TEMP = null;
                ADPR = string.Empty;
            }

            
            // Runs after the bank fields were written above. Provider-service and communal
            // recipients therefore save no recipient or intermediary bank details at all.
            if (RecipientTypeValue == RPaymentTemplateRecipientTypes.ProviderService ||
                RecipientTypeValue == RPaymentTemplateRecipientTypes.CommunalPayment)
            {
                BankRecipientName = string.Empty;
                BankRecipientBIC = string.Empty;
                BankRecipientLoroAccount = string.Empty;
                BankRecipientCountry = RCountry.Empty;
                BankRecipientSWIFT = string.Empty;
                BankRecipientAddress = string.Empty; ;

                BankIntermediaryName = string.Empty;
                BankIntermediaryID = null;
                BankIntermediarySWIFT = string.Empty;
                BankIntermediaryAddress = String.Empty;

                BankRecipientLoroAccountInBankIntermediary = String.Empty;
            }

            // The NAMF field is kept for a provider-service recipient or a person agreement; in
            // every other case it is blanked.
            if (RecipientTypeValue != RPaymentTemplateRecipientTypes.ProviderService &&
                RecipientObjectType != RPaymentTemplateRecipientObjectType.PersonAgree)
                RecipientClient.NAMF = string.Empty;

            // The Other direction stores department ID 0.
            if (DirectionValue == RPaymentTemplateDirectionTypes.Other)
                this.RecipientBankDepartmentID = 0;

            // Only budget payments keep a UIN; this goes through the property setter, so it also
            // raises a change notification.
            if (RecipientTypeValue!=RPaymentTemplateRecipientTypes.BudgetPayment)
                BudgetUIN = string.Empty;
            
            // The base save runs last so that it writes the fields adjusted above.
            base.VirtSave(pConnection);
        }
        #endregion 

        /// <summary>
        /// Признак, что шаблон уникальный для данного клиента
        /// </summary>
        /// <returns>признак уникальности</returns>
        public Boolean IsUniqueForOwner(IScriptState scriptState)
        {
            // Stays true if the check service is never reached.
            Boolean result = true;

            RErrorCollection errCol = new RErrorCollection();

            IRSaveProvider provider = null;

            // The provider comes from the pool and is disposed by using. The lock keeps other code
            // that locks the same provider from using it during this transaction.
            using (provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {

                    try
                    {
                        // The template is saved inside the transaction so the check service can
                        // compare it against stored data. The rollback then undoes that save, so
                        // the check leaves nothing behind.
                        provider.BeginTransaction(scriptState);

                        this.Save(provider);

                        RCheckUniquePaymentTemplateService serv = new RCheckUniquePaymentTemplateService(this);
                        serv.Execute(provider);

                        result = serv.Result;

                        provider.Rollback();
                    }
                    catch (RGeneralException ex)
                    {
                        // On failure, an active transaction is rolled back first. An
                        // RGeneralException is rethrown with its error collection; any other
                        // exception is wrapped with its ToString text.
                        if (provider.IsTransactionActive == true)
                            provider.Rollback();

                        throw new RGeneralException(ex.ErrorCollection as IErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        if (provider.IsTransactionActive == true)
                            provider.Rollback();
                        throw new RGeneralException(ex.ToString());
                    }
                }
            }

            return result;
        }
    }
}
