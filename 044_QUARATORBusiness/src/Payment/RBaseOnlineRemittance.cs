/*
 * Models an online international remittance on top of RServerMigomRemittance, adding a client
 * source document, an assumed discharge point that backs the intermediary bank overrides, error
 * text properties and a dual-currency flag. Create fills the object from a bank operation and
 * marks it new with a freshly built source document; otherwise the ClientSourceDoc getter loads
 * that document by ID on first access and caches it. Validate and VirtDelete collect warning-only
 * RGeneralException collections from each step and throw them together at the end, while any other
 * error is rethrown at once. OnNewChanged and NeedToSave tie the source document's state to the
 * remittance without forcing it to load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Address;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment.Service;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Базовый онлайн перевод
    /// </summary>
    public class RBaseOnlineRemittance : RServerMigomRemittance, IDualCurrencyRemittance
    {
        /// <summary>
        /// Реквизиты сопроводительного документа клиента
        /// </summary>
        private RRemittanceClientSourceDoc objClientSourceDoc;

        /// <summary>
        /// Участник ВПС, которому предположительно будет выдача перевода
        /// </summary>
        private RPointOfService objSupposedDischargePointOfService;

        /// <summary>
        /// Текст ошибки регистрации
        /// </summary>
        private string sRegisterError;

        /// <summary>
        /// Параметры текста ошибки регистрации
        /// </summary>
        private string sRegisterErrorParameters;

        /// <summary>
        /// Текст ошибки выплаты
        /// </summary>
        private string sDischargeError;

        /// <summary>
        /// Параметры ошибки выплаты
        /// </summary>
        private string sDischargeErrorParameters;

        /// <summary>
        /// Сумма операции в валюте операции. В случае перевода в иностранной валюте - сумма в ВВ . 
        /// </summary>
        private RSum clientSum;

        /// <summary>
        /// Конструктор
        /// </summary>
        public RBaseOnlineRemittance()
            : base()
        {
            // Each constructor runs its base constructor first and then Initialize, so every way
            // of building the object ends in the same setup.
            Initialize();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="p_nID">Внутренний идентификатор</param>
        /// <param name="p_nType">Код типа</param>
        public RBaseOnlineRemittance(decimal p_nID, long p_nType)
            : base(p_nID, p_nType)
        {
            Initialize();
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="p_nID">Внутренний идентификатор</param>
        public RBaseOnlineRemittance(decimal p_nID)
            : base(p_nID)
        {
            Initialize();
        }
        /// <summary>
        /// Метод для создания объекта операции БУ (с последующей вводом из счета). 
        /// </summary>
        /// <param name="p_objBankOperation">Текущая банковская операция из плана счетов</param>
        /// <param name="p_objPayerPointOfService">Плательщик на пункте обслуживания</param>
        /// <param name="p_objRemitSumm">Сумма операции</param>
        /// <param name="p_objPayerFeeSumm">Комиссия, уплачиваемая плательщиком</param> 		
        /// <param name="p_objUser">Пользователь</param>
        /// <param name="p_objPhaseExecutingDepartment">Отделение, выполняющее операцию</param>
        /// <param name="p_objRecipientPointOfServiceCountry">Страна расположения пункта начисления получателя</param>
        /// <param name="p_sRecipientPointOfServicePopulationAggregate">Населённый пункт расположения пункта начисления получателя</param>
        public virtual void Create(IBankOperation p_objBankOperation,
            RPointOfService p_objPayerPointOfService, 
            RSum p_objRemitSumm, 
            RSum p_objPayerFeeSumm,
            RUser p_objUser,
            IDepartment p_objPhaseExecutingDepartment,
            RCountry p_objRecipientPointOfServiceCountry,            
            string p_sRecipientPointOfServicePopulationAggregate
            )
        {
            // Passes empty region, area and city names and a null recipient point, so the full
            // overload keeps the existing Recipient.PointOfService and writes empty strings into
            // those three address names.
            Create(p_objBankOperation,
                p_objPayerPointOfService,
                p_objRemitSumm,
                p_objPayerFeeSumm,
                p_objUser,
                p_objPhaseExecutingDepartment,
                p_objRecipientPointOfServiceCountry,
                string.Empty,
                string.Empty,
                string.Empty,
                p_sRecipientPointOfServicePopulationAggregate,
                null);
        }

        /// <summary>
        /// Метод для создания объекта операции БУ (с последующей вводом из счета). 
        /// </summary>
        /// <param name="p_objBankOperation">Текущая банковская операция из плана счетов клиента</param>
        /// <param name="p_objPayerPointOfService">Плательщик на пункте обслуживания</param>
        /// <param name="p_objRemitSumm">Сумма операции</param>
        /// <param name="p_objPayerFeeSumm">Комиссия, уплачиваемая плательщиком</param> 		
        /// <param name="p_objUser">Пользователь</param>
        /// <param name="p_objPhaseExecutingDepartment">Отделение, выполняющее операцию</param>
        /// <param name="p_objRecipientPointOfServiceCountry">Страна расположения пункта начисления получателя</param>
        /// <param name="p_sRecipientPointOfServiceRegion">Регион расположения пункта начисления получателя</param>
        /// <param name="p_sRecipientPointOfServiceArea">Район расположения пункта начисления получателя</param>
        /// <param name="p_sRecipientPointOfServiceCity">Город расположения пункта начисления получателя</param>
        /// <param name="p_sRecipientPointOfServicePopulationAggregate">Населённый пункт расположения пункта начисления получателя</param>
        /// <param name="p_objRecipientPointOfService">Пункт начисления получателя</param>
        public virtual void Create(IBankOperation p_objBankOperation,
            RPointOfService p_objPayerPointOfService, 
            RSum p_objRemitSumm, 
            RSum p_objPayerFeeSumm,
            RUser p_objUser,
            IDepartment p_objPhaseExecutingDepartment,
            RCountry p_objRecipientPointOfServiceCountry,
            string p_sRecipientPointOfServiceRegion,
            string p_sRecipientPointOfServiceArea,
            string p_sRecipientPointOfServiceCity,
            string p_sRecipientPointOfServicePopulationAggregate,
            RPointOfService p_objRecipientPointOfService)
        {

            // New is set before the source document is replaced. OnNewChanged only updates a
            // source document that already exists, so the new one built on the next line needs no
            // update.
            New = true;
            // Assigning a document here keeps the ClientSourceDoc getter from loading one by ID.
            // ID is only assigned further down, so a lazy load at this point would use whatever ID
            // the object held before Create.
            ClientSourceDoc = new RRemittanceClientSourceDoc(true);
            Payer.PointOfService = p_objPayerPointOfService;
            Sum = p_objRemitSumm;
            PayerFeeSum = p_objPayerFeeSumm;
            // Type is set only when the operation has exactly one document. With several documents
            // Type stays null, while ID and Number below are still taken from the first document.
            Type = (p_objBankOperation.OperationDocuments.Count() == 1) ? p_objBankOperation.OperationDocuments[0].TypicalOperationDocument : null;
            // Every remittance built here starts in the Check state with the International
            // direction, whatever the bank operation holds.
            ApplicationStateID = (int)RRemittanceStates.Check;
            Direction = RemittanceDirection.International;
            // Date and AccountingTransactionDate both come from OperDate, while CreateDate comes
            // from the operation's own CreateDate.
            Date = p_objBankOperation.OperDate;
            CreateDate = p_objBankOperation.CreateDate;
            AccountingTransactionDate = p_objBankOperation.OperDate;
            PhaseID = (decimal)p_objBankOperation.CurrentPhaseNumber;
            Creator = p_objUser;
            ID = p_objBankOperation.OperationDocuments[0].ID;
            // The number is generated from the first document's typical operation document, even
            // when Type was left null above.
            Number = GenerateNumber(p_objBankOperation.OperationDocuments[0].TypicalOperationDocument);
            Department = p_objPhaseExecutingDepartment;
            // The recipient point is replaced only when one is passed. Otherwise the address
            // fields below are written onto the point the recipient already has.
            if (p_objRecipientPointOfService != null)
            {
                Recipient.PointOfService = p_objRecipientPointOfService;
            }
            // Country and every address name are overwritten unconditionally, including on a point
            // passed in by the caller, so its own region, area and city names are replaced by the
            // given strings.
            Recipient.PointOfService.ProviderAddress.Country = p_objRecipientPointOfServiceCountry;
            Recipient.PointOfService.ProviderAddress.Region.Name = p_sRecipientPointOfServiceRegion;
            Recipient.PointOfService.ProviderAddress.Area.Name = p_sRecipientPointOfServiceArea;
            Recipient.PointOfService.ProviderAddress.City.Name = p_sRecipientPointOfServiceCity;
            Recipient.PointOfService.ProviderAddress.PopulationAggregate.Name = p_sRecipientPointOfServicePopulationAggregate;
            // The source document's name falls back to the remittance number generated above when
            // it is null or empty.
            if (string.IsNullOrEmpty(ClientSourceDoc.Name))
            {
                ClientSourceDoc.Name = Number;
            }
        }

        #region Предметная логика

        /// <summary>
        /// Сопроводительный документ клиента
        /// </summary>
        public RRemittanceClientSourceDoc ClientSourceDoc
        {
            get
            {
                // The document is loaded once, using the ID current at first access, and then
                // cached. Changing ID afterwards does not reload it. IsCreateNewIfLoadFail is set
                // before Load so that it is in effect during this load.
                if (objClientSourceDoc == null)
                {
                    objClientSourceDoc = new RRemittanceClientSourceDoc(ID);
                    objClientSourceDoc.IsCreateNewIfLoadFail = true;
                    objClientSourceDoc.Load();
                }
                return objClientSourceDoc;
            }
            // The protected setter lets Create install a new document, which bypasses the load by
            // ID.
            protected set
            { objClientSourceDoc = value; }
        }

        /// <summary>
        /// DHTD is answered with the base DCOD value and CHTD below with the base CCOD value.
        /// </summary>
        protected override decimal? DHTD
        {
            get { return base.DCOD; }
        }

        protected override decimal? CHTD
        {
            get { return base.CCOD; }
        }

        
        /// <summary>
        /// Always false at this level. The property is virtual, so derived remittances can report a
        /// recipient fee on discharge.
        /// </summary>
        public virtual bool HasRecipientFeeOnDischarge
        {
            get { return false; }
        }

        /// <summary>
        /// Участник ВПС, которому предположительно будет выдача перевода
        /// </summary>
        /// 
        /// <remarks>
        /// Является вспомогательным полем для собираемых данных, к основному функционалу отношения не имеет
        /// </remarks>
        public RPointOfService SupposedDischargePointOfService
        {
            get
            {
                // The getter never returns null. A missing point, including one cleared by
                // assigning null, is replaced by an empty point with DisableAutoLoad set to true.
                if (objSupposedDischargePointOfService == null)
                {
                    objSupposedDischargePointOfService = new RPointOfService();
                    objSupposedDischargePointOfService.DisableAutoLoad = true;
                }

                return objSupposedDischargePointOfService;
            }

            set
            {
                objSupposedDischargePointOfService = value;
                NotifyPropertyChanged("SupposedDischargePointOfService");
            }
        }

        /// <summary>
        /// The intermediary bank overrides are all stored on SupposedDischargePointOfService: the
        /// name in Name, the SWIFT code in Code, and the address and country in ProviderAddress.
        /// </summary>
        protected override string BankIntermediaryName
        {
            get { return SupposedDischargePointOfService.Name; }
            set { SupposedDischargePointOfService.Name = value; }
        }

        protected override string BankIntermediarySWIFT
        {
            get { return SupposedDischargePointOfService.Code; }
            set { SupposedDischargePointOfService.Code = value; }
        }


        protected override string BankIntermediaryAddress
        {
            // The address is held in structured form. Reading it builds text with
            // CreateBankAddress, and writing it parses text back into the same ProviderAddress
            // with ParseBankAddress.
            get { return CreateBankAddress(SupposedDischargePointOfService.ProviderAddress); }
            set { ParseBankAddress(value, SupposedDischargePointOfService.ProviderAddress); }
        }

        protected override RCountry BankIntermediaryCountry
        {
            get { return SupposedDischargePointOfService.ProviderAddress.Country; }
            set { SupposedDischargePointOfService.ProviderAddress.Country = value; }
        }

        #endregion

        #region IBankObject members
        /// <summary>
        /// Загрузить всё
        /// </summary>
        public override void LoadAll()
        {
            base.LoadAll();
            // Reading ClientSourceDoc after base.LoadAll forces its lazy load, so LoadAll also
            // brings in the source document. The local variable is otherwise unused.
            var objTmp = ClientSourceDoc;
        }

        public override void Validate(IRSaveProvider pConnection)
        {
            //  Валидация документов(клиента и перевода)
            RErrorCollection errorCollection = new RErrorCollection();
            // Runs in three steps: payer client, recipient client, then base validation.
            // Warning-only errors from a step are collected and the next step still runs. Any
            // other error is rethrown at once, and warnings gathered so far are dropped.
            try
            {
                Payer.Client.Validate();
            }
            catch (RGeneralException gex)
            {
                if (gex.ErrorCollection.ContainsOnlyWarnings)
                {
                    errorCollection.AddRange(gex.ErrorCollection);
                }
                else
                {
                    throw gex;
                }
            }
            try
            {
                Recipient.Client.Validate();
            }
            catch (RGeneralException gex)
            {
                if (gex.ErrorCollection.ContainsOnlyWarnings)
                {
                    errorCollection.AddRange(gex.ErrorCollection);
                }
                else
                {
                    throw gex;
                }
            }

            try
            {
                base.Validate(pConnection);
            }
            catch (RGeneralException gex)
            {
                if (gex.ErrorCollection.ContainsOnlyWarnings)
                {
                    errorCollection.AddRange(gex.ErrorCollection);
                }
                else
                {
                    throw gex;
                }
            }

            // Warnings from all steps are thrown as one exception. For example, one payer warning
            // and two recipient warnings with a clean base result give a single RGeneralException
            // holding three entries.
            if (errorCollection.Count > 0)
            {
                throw new RGeneralException(errorCollection);
            }
        }

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            RErrorCollection errorCollection = new RErrorCollection();
            // The source document is deleted before the remittance itself. Reading ClientSourceDoc
            // here may first load it, or create it if it was never loaded.
            try
            {
                ClientSourceDoc.Delete(pConnection);
            }
            catch (RGeneralException gex)
            {
                if (gex.ErrorCollection.ContainsOnlyWarnings)
                {
                    errorCollection.AddRange(gex.ErrorCollection);
                }
                else
                {
                    throw gex;
                }
            }
            // Warnings from the document deletion do not stop the base deletion. They are thrown
            // only after base.VirtDelete has finished, and a non-warning error from the document
            // stops the method before the base deletion runs.
            base.VirtDelete(pConnection);
            if (errorCollection.Count > 0)
            {
                throw new RGeneralException(errorCollection);
            }
        }

        #endregion

        /// <summary>
        /// Модификация перевода, содержащегося в процессинге
        /// </summary>
        /// <param name="p_objConnection">Соединение</param>
        /// <param name="p_objUser">Пользователь</param>
        /// <param name="p_sProtocolVersion">Версия протокола</param>
        public virtual void ModifyInProvider(IRSaveProvider p_objConnection, IUser p_objUser, string p_sProtocolVersion)
        {
            // The service gets this remittance, the user and the protocol version. A non-empty
            // Error afterwards becomes an RGeneralException carrying ErrorParams, while an empty
            // or null Error means success.
            RModifyRemittanceInProviderService service = new RModifyRemittanceInProviderService(this, p_objUser, p_sProtocolVersion);
            service.Execute(p_objConnection);

            if (!string.IsNullOrEmpty(service.Error))
            {
                throw new RGeneralException(service.Error, service.ErrorParams);
            }
        }

        /// <summary>
        /// Текст ошибки регистрации
        /// </summary>
        public string RegisterError
        {
            get
            {
                // The getter never returns null: a null field is replaced by an empty string and
                // stored. The other three error properties below follow the same rule.
                if (sRegisterError == null)
                {
                    sRegisterError = string.Empty;
                }
                return sRegisterError;
            }

            // Only derived classes can set the error text. Each setter raises a change
            // notification under the property's own name, and the other error properties work the
            // same way.
            protected set
            {
                sRegisterError = value;
                NotifyPropertyChanged("RegisterError");
            }
        }

        /// <summary>
        /// Параметры текста ошибки регистрации
        /// </summary>
        public string RegisterErrorParameters
        {
            get
            {
                if (sRegisterErrorParameters == null)
                {
                    sRegisterErrorParameters = string.Empty;
                }
                return sRegisterErrorParameters;
            }

            protected set
            {
                sRegisterErrorParameters = value;
                NotifyPropertyChanged("RegisterErrorParameters");
            }
        }

        /// <summary>
        /// Текст ошибки выплаты
        /// </summary>
        public string DischargeError
        {
            get
            {
                if (sDischargeError == null)
                {
                    sDischargeError = string.Empty;
                }
                return sDischargeError;
            }

            protected set
            {
                sDischargeError = value;
                NotifyPropertyChanged("DischargeError");
            }
        }

        /// <summary>
        /// Параметяры ошибки выплаты
        /// </summary>
        public string DischargeErrorParameters
        {
            get
            {
                if (sDischargeErrorParameters == null)
                {
                    sDischargeErrorParameters = string.Empty;
                }
                return sDischargeErrorParameters;
            }

            protected set
            {
                sDischargeErrorParameters = value;
                NotifyPropertyChanged("DischargeErrorParameters");
            }
        }

        /// <summary>
        /// Перевод считается двухвалютным, если он в иностранной валюте и рубль 
        /// является валютой поступления средств, а валютой выплаты является ИВ. 
        /// </summary>
        public bool IsDualCurrencyRemittance
        {
            get
            {
                // CheckLoad runs before TREC is read so that the flag reflects loaded data. Only a
                // TREC of exactly 1 counts as dual currency, and any other value, including null,
                // reads as false.
                CheckLoad();
                return (TREC == 1m);
            }
            set
            {
                // Setting false stores null rather than 0, so a value set through this property is
                // either 1 or null.
                TREC = (value) ? (decimal?)1m : null;
                RaisePropertyChanged("IsDualCurrencyRemittance");
            }
        }

        /// <summary>
        /// Сумма операции в валюте операции. В случае перевода в иностранной валюте - сумма в ВВ .
        /// </summary>
        public RSum ClientSum
        {
            get
            {
                // The sum is worked out once and cached. When the source document is new or null,
                // the sum is an empty RSum; otherwise it is the document's Sum. Later changes to
                // the document do not refresh the cache, but assigning null makes the next read
                // work it out again.
                CheckLoad();
                if (clientSum == null)
                {
                    if (ClientSourceDoc == null || ClientSourceDoc.New)
                    {
                        clientSum = new RSum();
                    }
                    else
                    {
                        clientSum = ClientSourceDoc.Sum;
                    }
                }
                return clientSum;
            }
            set
            {
                clientSum = value;
                RaisePropertyChanged("ClientSum");
            }
        }

        protected override void OnNewChanged()
        {
            base.OnNewChanged();
            // Checks the field rather than the property so that a change to New never triggers a
            // load of the source document; a document not yet loaded picks up its state when it is
            // created.
            if (objClientSourceDoc != null)
            {
                objClientSourceDoc.New = New;
            }
        }

        public static bool IsNullableAmountProviderPoint(string pointCode, string providerSystemName)
        {
            bool isNullableProvider = false;

            // A null or empty argument returns false without reading the collection.
            if (!string.IsNullOrEmpty(pointCode)
                && !string.IsNullOrEmpty(providerSystemName))
            {
                // Looks up the NullableAmountProvider user collection and matches an entry whose
                // StringID equals pointCode and whose ShortName equals providerSystemName, both
                // ignoring case. For example, "ab12" and "sys" match an entry with "AB12" and
                // "SYS".
                IUserCollection nullableProvidersCol
                    = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NullableAmountProvider) as IUserCollection;
                isNullableProvider = nullableProvidersCol.Where(
                    p => p.StringID.Equals(pointCode, StringComparison.InvariantCultureIgnoreCase)
                    && p.ShortName.Equals(providerSystemName, StringComparison.InvariantCultureIgnoreCase))
                    .FirstOrDefault() != null;
            }

            return isNullableProvider;
        }

        public override bool NeedToSave
        {
            get
            {
                // Reads the field, not the property, so the check never loads the source document.
                // The remittance needs saving if either the loaded document or the base object
                // does.
                return (objClientSourceDoc != null && objClientSourceDoc.NeedToSave) ||
                    base.NeedToSave;
            }
        }
    }
}
