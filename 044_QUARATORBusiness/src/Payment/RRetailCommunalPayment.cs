/*
 * Models a retail communal payment and links it to its client source document, the recipient's
 * legal agreement with its kind of payment and payment parameters, the operation document it was
 * created under, and its special payment data. Most related objects are resolved lazily in getters
 * after CheckLoad and kept in private fields. Setting RecipientAgree drops the cached kind of
 * payment and parameters so they are rebuilt. NeedToSave has side effects: it writes the
 * parameters into ADPR and copies sums into the client source document before it decides. Saving
 * takes SEID from the operation document, saves the client source document under that ID, then the
 * base record and the special payment; a collection class reads payments by operation document ID.
 */
using System;
using System.Linq;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Address;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.Financial;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Common.Interface;
using QUARATOR.Business.Payment.Service;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Communal payment whose type ID is set to GetTypeID by the id, parameterless and bool
    /// constructors through Initialization.
    /// </summary>
    [RSavedClassProperty("obtp", "", "TypeID")]
    public class RRetailCommunalPayment : RBaseCommunalPayment
    {
        /// <summary>
        /// Cache for ClientSourceDoc; filled on first access from STRF, or replaced through the
        /// protected setter.
        /// </summary>
        private RClientSourceDoc objClientSourceDoc;
        /// <summary>
        /// Cache for KindOfPayment; cleared when RecipientAgree is set, because the kinds of
        /// payment depend on the recipient agreement.
        /// </summary>
        private RKindOfLegalPayment objKindOfPayment;
        /// <summary>
        /// Cache for PaymentParameters; cleared together with objKindOfPayment, since the
        /// parameters are built from the kind of payment.
        /// </summary>
        private RProviderLegalPaymentParameterCollection paymentParameters;
        private QUARATOR.BankOperation.ROperationDocument objOperationDocument;
        private Core.IObject payer;
        private Core.IObject payerAgree;
        private RDocumentSpecialPayment specialPayment;
        /// <summary>
        /// INN taken from the rebuilt description when a budget payment is loaded; stays empty in
        /// every other case.
        /// </summary>
        private string iNNFromDestination;

        #region Конструкторы

        public RRetailCommunalPayment(Decimal id)
            : base(id)
        {
            Initialization();
        }

        public RRetailCommunalPayment()
            : base(false)
        {
            Initialization();
        }

        public RRetailCommunalPayment(bool bNew)
            : base(bNew)
        {
            Initialization();
        }

        /// <summary>
        /// Unlike the other constructors, this one does not call Initialization, so it does not set
        /// the type ID itself.
        /// </summary>
        public RRetailCommunalPayment(IOperationDocument document)
            : base(document)
        {
        }
        #endregion

        #region Инициализация

        private void Initialization()
        {
            SetTypeID(RRetailCommunalPayment.GetTypeID);
        }

        #endregion

        #region Свойства

        internal override Decimal? STRF
        {
            get
            {
                // A null base value is reported as zero, so readers never see null.
                // ClientSourceDoc then treats zero like a missing reference; for example, base
                // null gives 0, and a new RClientSourceDoc(true) is created.
                if (base.STRF != null)
                {
                    return base.STRF;
                }
                return Decimal.Zero;
            }
            set
            {
                base.STRF = value;
            }
        }

        internal override Decimal? TPRF
        {
            // Always returns 2 whatever was stored; the setter still passes the value to the base.
            get { return 2; }
            set { base.TPRF = value; }
        }

        public override Agree.LegalAgree.RLegalAgree RecipientAgree
        {
            get { return base.RecipientAgree; }
            set
            {
                // The kind of payment and parameters are derived from the recipient agreement, so
                // their caches are reset and both dependent properties raise notifications to be
                // read again.
                base.RecipientAgree = value;
                objKindOfPayment = null;
                paymentParameters = null;
                RaisePropertyChanged("RecipientKindOfPayments");     
                RaisePropertyChanged("KindOfPayment");                
            }
        }

        public RClientSourceDoc ClientSourceDoc
        {
            get
            {
                // Lazy load: a positive STRF loads the existing source document with that ID; zero
                // (also returned for null) creates a new one.
                CheckLoad();
                if (objClientSourceDoc == null)
                {
                    if (STRF != null && STRF > 0)
                    {
                        objClientSourceDoc = new RClientSourceDoc(STRF.Value);
                    }
                    else
                    {
                        objClientSourceDoc = new RClientSourceDoc(true);
                    }
                    // The flag is set before Load so that it applies to this first load.
                    objClientSourceDoc.IsCreateNewIfLoadFail = true;
                    objClientSourceDoc.Load();
                }
                return objClientSourceDoc;
            }
            protected set
            {
                objClientSourceDoc = value;
                NotifyPropertyChanged("ClientSourceDoc");
            }
        }


        private RStandardCollectionItem KindOfPaymentItem
        {
            get
            {
                CheckLoad();
                RStandardCollectionItem kindOfPaymentItem = null;
                // PTYP holds the StringID of an item in the typical kind-of-payment list; an empty
                // PTYP gives null without a lookup.
                if (!String.IsNullOrEmpty(PTYP))
                {
                    kindOfPaymentItem = RLegalPaymentCollectionPull.GetTypicalKindOfPaymentList().FindByID(PTYP);
                }
                return kindOfPaymentItem;
            }
            set
            {
                if (value == null)
                {
                    // Clearing the item stores an empty PTYP, which the getter maps back to null.
                    PTYP = String.Empty;
                }
                else
                {
                    PTYP = value.StringID;
                }
                NotifyPropertyChanged("KindOfPaymentItem");
            }
        }

        public RKindOfLegalPaymentCollection RecipientKindOfPayments
        {
            get
            {
                // Not cached: every read builds and loads a new collection, and KindOfPayment
                // reads it twice. The result is null when there is no recipient agreement.
                CheckLoad();
                RKindOfLegalPaymentCollection recipientKindOfPayments = null;
                if (RecipientAgree != null)
                {
                    RObject agreeObject = null;
                    // The recipient agreement is wrapped as a generic object of the LegalAgree
                    // standard type so the kinds of payment can be loaded for it.
                    agreeObject = new RObject(RecipientAgree.ID, (long)QUARATOR.Core.RObjectStandardTypes.LegalAgree);
                    if (agreeObject != null)
                    {
                        var collectionKindPayment = new RKindOfLegalPaymentCollection(agreeObject);
                    collectionKindPayment.Load();
                    // Keeps only kinds of payment that have a template valid on CreationDate, so
                    // kinds whose templates have expired or not yet started are left out.
                    recipientKindOfPayments =
                        new RKindOfLegalPaymentCollection(
                            collectionKindPayment.Where(
                                p => p.Templates.GetTemplateForDate(CreationDate) != null));
                    }
                }
                return recipientKindOfPayments;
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
                // A failed lookup leaves the cache null, so the lookup runs again on the next read
                // until a match is found.
                if (objKindOfPayment == null)
                {
                    if (RecipientKindOfPayments != null && KindOfPaymentItem != null)
                    {
                        // The kind of payment is matched by the typical kind encoded in PTYP,
                        // within the recipient's kinds that are valid on CreationDate.
                        objKindOfPayment = RecipientKindOfPayments.FindByTypicalKindOfPaymentID(KindOfPaymentItem);
                    }
                    else
                    {
                        objKindOfPayment = null;
                    }
                }
                return objKindOfPayment;
            }
            set
            {
                objKindOfPayment = value;
                // PTYP is kept in step with the object so KindOfPaymentItem and later lookups
                // agree; null clears PTYP. This setter does not clear the cached
                // paymentParameters.
                PTYP = objKindOfPayment != null ? objKindOfPayment.TypicalKindOfPayment.StringID : String.Empty;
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
                if (paymentParameters == null)
                {
                    if (KindOfPayment != null)
                    {
                        // Parameters are built from the kind of payment, the stored ADPR string
                        // and CreationDate, and are then cached until reset.
                        paymentParameters =
                            new RProviderLegalPaymentParameterCollection(KindOfPayment, ADPR, CreationDate);

                        //Убираем лишние нули для БП
                        if (SpecialPayment.SpecialPaymentType == RSpecialPaymentTypes.BudgetPayment)
                        {
                            // Budget payments keep their parameters without extra zeros in memory;
                            // NeedToSave adds the zeros back before writing ADPR.
                            RGISPayment.RemoveZeros107NPaymentParameters(paymentParameters);
                        }
                    }
                    else
                    {
                        paymentParameters = null;
                    }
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
        /// Операционный документ, который был по отношению к данной операции в начале её выполнения
        /// </summary>
        public QUARATOR.BankOperation.ROperationDocument OperationDocumentOnCreation
        {
            get
            {
                CheckLoad();
                if (objOperationDocument == null)
                {
                    // The operation document is found through SEID; with SEID null the getter
                    // returns null and reloads nothing.
                    if (SEID != null)
                    {
                        objOperationDocument =
                            RBusinessObjectFactory.Current.GetObject(SEID, typeof(QUARATOR.BankOperation.ROperationDocument)) as
                            QUARATOR.BankOperation.ROperationDocument;
                        objOperationDocument.Load();
                    }
                }
                return objOperationDocument;
            }
            set
            {
                objOperationDocument = value;
                RaisePropertyChanged(() => OperationDocumentOnCreation);
            }
        }

        /// <summary>
        /// Плательщик
        /// </summary>
        public Core.IObject Payer
        {
            get
            {
                CheckLoad();
                if (payer == null)
                {
                    // GetPayer fills both payer and payerAgree at once.
                    GetPayer();
                }
                return payer;
            }
            set
            {
                payer = value;
                RaisePropertyChanged(() => Payer);
                // The payer is also copied into the client source document; a payer that is not an
                // RHistoricalClient, such as a legal entity, sets that client to null. This access
                // can load or create ClientSourceDoc.
                ClientSourceDoc.Client = value as RHistoricalClient;
            }
        }

        public Core.IObject PayerAgree
        {
            get
            {
                CheckLoad();
                // When the payer came from the client source document, payerAgree stays null, so
                // each read runs GetPayer again.
                if (payerAgree == null)
                {
                    GetPayer();
                }
                return payerAgree;
            }
            set
            {
                payerAgree = value;
                RaisePropertyChanged(() => PayerAgree);
            }
        }
       
        /// <summary>
        /// Специнформация
        /// </summary>
        public RDocumentSpecialPayment SpecialPayment
        {
            get
            {
                CheckLoad();
                if (specialPayment == null)
                {
                    // Created once on first access and bound to this document with the Communal
                    // source type, so it is never null after that.
                    specialPayment = new RDocumentSpecialPayment(this, RSpecialSourceDocPaymentTypes.Communal);
                }
                return specialPayment;
            }
        }

        /// <summary>
        /// Бух проводки
        /// </summary>
        public RAccountingTransactionCollection AccountingTransactions
        {
            get
            {
                CheckLoad();
                // A new collection is loaded on every read, filtered by the operation document ID;
                // without an operation document the result is null.
                RAccountingTransactionCollection accountingTransactionCollection = null;
                if (OperationDocumentOnCreation != null)
                {
                    accountingTransactionCollection = new RAccountingTransactionCollection();
                    accountingTransactionCollection.OperationDocumentID = OperationDocumentOnCreation.ID;
                    accountingTransactionCollection.Load();
                }
                return accountingTransactionCollection;
            }
        }

        /// <summary>
        /// Инн из DESC
        /// </summary>
        public string INNLoadedFromDestination
        {
            get
            {
                CheckLoad();
                // Normalizes null to an empty string, so callers can test the value without a null
                // check.
                if (string.IsNullOrEmpty(iNNFromDestination))
                {
                    iNNFromDestination = string.Empty;
                }
                return iNNFromDestination;
            }
            private set
            {
                iNNFromDestination = value;
                RaisePropertyChanged(()=>INNLoadedFromDestination);
            }
        }

        #endregion
        #region Методы
        /// <summary>
        /// Получение плательщика
        /// </summary>
        private void GetPayer()
        {
            // The payer is taken from the primary object of the operation document when that
            // object is a physical or legal agreement, or a type derived from one. A zero
            // PrimaryObjectID, or any other type, falls through to the client source document.
            if (OperationDocumentOnCreation != null)
            {
                IType physicalClientAgreeType =
                    QUARATOR.TypeManager.RTypePull.GetMetadataType(QUARATOR.Core.RObjectStandardTypes.PhysicalAgree);
                IType legalAgreeType = QUARATOR.TypeManager.RTypePull.GetMetadataType(QUARATOR.Core.RObjectStandardTypes.LegalAgree);
                if (OperationDocumentOnCreation.PrimaryObjectID != Decimal.Zero)
                {
                    IType primaryType = QUARATOR.TypeManager.RTypePull.GetTypeDeclaration(OperationDocumentOnCreation.PrimaryObjectTypeID);
                    //Если первичный источник - это договор физического лица или наследник
                    if (primaryType.IsInheritsFrom(physicalClientAgreeType))
                    {
                        // Assigning through the properties raises notifications and, for Payer,
                        // updates ClientSourceDoc.Client as well.
                        PayerAgree =
                            RBusinessObjectFactory.Current.GetObject(
                                OperationDocumentOnCreation.PrimaryObjectID, typeof(Agree.RPhysicAgree)) as
                            Agree.RPhysicAgree;
                        // The owner of a physical agreement is resolved as a historical client
                        // through the payerAgree field that was just set.
                        Payer = RHistoricalClient.GetHistoricalClient(((Agree.RPhysicAgree)payerAgree).Owner.ID);
                    }
                        //Если первичный источник - это договор юридического лица или наследник
                    else if (primaryType.IsInheritsFrom(legalAgreeType))
                    {
                        PayerAgree =
                            RBusinessObjectFactory.Current.GetObject(OperationDocumentOnCreation.PrimaryObjectID,
                                                                     typeof(Agree.LegalAgree.RLegalAgree)) as
                            Agree.LegalAgree.RLegalAgree;
                        // For a legal agreement the owner is loaded as ILegal, so the client
                        // source document receives null unless that object is also an
                        // RHistoricalClient.
                        Payer = RBusinessObjectFactory.Current.GetObject(
                            ((Agree.LegalAgree.RLegalAgree)PayerAgree).Owner.ID, typeof(Legal.ILegal)) as Legal.ILegal;
                    }
                }
            }
            // Fallback when no agreement yields a payer: the client of the source document is used
            // and the agreement is cleared.
            if (payer == null && ClientSourceDoc != null)
            {
                Payer = ClientSourceDoc.Client;
                PayerAgree = null;
            }
        }

        #endregion
        #region Read-only свойства

        static public int GetTypeID
        {
            get
            {
                // Used by Initialization as the type ID of this payment class.
                return 12;
            }
        }

        #endregion

        #region IBaseCommunalPayment Members

        /// <summary>
        /// Требуется ли сохранение документа
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                // Side effect: the current parameters are written into ADPR, or an empty string
                // when there are none, so the base record holds them before it is checked.
                ADPR = PaymentParameters != null ? PaymentParameters.GetString() : String.Empty;
                if (SpecialPayment.SpecialPaymentType == RSpecialPaymentTypes.BudgetPayment)
                {
                    // For budget payments ADPR is overwritten with the parameters after the zeros
                    // are added back, undoing the removal done in PaymentParameters.
                    ADPR = PaymentParameters != null ? RGISPayment.GetAddZeros107NPaymentParameters(PaymentParameters).GetString() : String.Empty;
                }
                // Read before the other checks so the special payment flag is ready for the final
                // fallback.
                bool nullSaveNumber = SpecialPayment.NeedToSave;
                ClientSourceDoc.Sum = PaymentSumm;
                ClientSourceDoc.OperationFeeSum = PayerFee;
                if (PayerAgree != null)
                {
                    // objClientSourceDoc is not null here, because reading ClientSourceDoc above
                    // loads it. A payment linked to an agreement clears the cash symbol code.
                    objClientSourceDoc.CashSymbolCode = String.Empty;
                }
                // True when the base record, the parameters or the source document changed. For
                // example, base false, parameters unchanged and source document unchanged gives
                // the special payment's own flag.
                if (!base.NeedToSave)
                {
                    if (PaymentParameters == null || PaymentParameters.Changed == false)
                    {
                        if (!(objClientSourceDoc != null ? objClientSourceDoc.NeedToSave : false))
                        {
                            return nullSaveNumber;
                        }
                    }
                }
                return true;
            }
        }
        #endregion
        #region Переопределенные методы



        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            base.VirtLoad(pConnection);
        }

        protected override void VirtLoad(System.Data.IDataRecord rec)
        {
            base.VirtLoad(rec);
            // Reading ClientSourceDoc here loads it from the STRF value just read from the record.
            // Only budget payments have their description checked.
            if (ClientSourceDoc != null && SpecialPayment.SpecialPaymentType == RSpecialPaymentTypes.BudgetPayment)
            {
                var perPhaseDescriptionRebuilder = new ROperPhaseDescriptionRebuilder();
                // Asks the database for the old and new forms of the stored description for this
                // operation document.
                perPhaseDescriptionRebuilder.RebuidDescription(OperationDocumentOnCreation.ID, ClientSourceDoc.Description);
                // A description that differs from the returned old description means it was
                // rewritten, so the old INN is kept for SaveInVirtualTables; otherwise
                // INNLoadedFromDestination stays empty.
                if (ClientSourceDoc.Description != perPhaseDescriptionRebuilder.OldDescription)
                {
                    INNLoadedFromDestination = perPhaseDescriptionRebuilder.OldINN;
                } 
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // SEID must come first: the client source document is saved under SEID and STRF is
            // copied from it.
            if (OperationDocumentOnCreation != null)
            {

                SEID = OperationDocumentOnCreation.ID;
            }
            else
            {
                SEID = null;
            }
            if (ClientSourceDoc != null)
            {
                // The payer's INN is saved so that it can be put back after a temporary
                // replacement.
                string clientSourceDocINN = ClientSourceDoc.Client.INN;
                // ДЛЯ БЮДЖЕТА ИНН получ

                if (SpecialPayment.SpecialPaymentType == RSpecialPaymentTypes.BudgetPayment)
                {
                    var beneficiaryClient = BeneficiaryClient;
                    // For budget payments with a beneficiary client, the source document is saved
                    // with the beneficiary's INN in place of the payer's.
                    if (!IsEmptyBeneficiaryClient())
                    {                       
                        ClientSourceDoc.Client.INN = BeneficiaryClient.INN;
                       
                    }
                }

                // Requires an operation document: when SEID is null, SEID.Value throws
                // InvalidOperationException.
                ClientSourceDoc.ID = SEID.Value;
                
                try
                {
                    ClientSourceDoc.Save(pConnection);
                }
                finally
                {
                    // The finally block puts back the payer's INN even if Save throws, so the
                    // in-memory client never keeps the beneficiary's INN.
                    ClientSourceDoc.Client.INN = clientSourceDocINN;
                }
                // STRF is set to SEID before base.VirtSave runs, so the base save sees the source
                // document reference.
                STRF = SEID;
            }
            base.VirtSave(pConnection);
            SpecialPayment.Save(pConnection);
        }

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // Dependent records are deleted before the base record.
            ClientSourceDoc.Delete(pConnection);
            SpecialPayment.Delete(pConnection);
            base.VirtDelete(pConnection);
        }
        #endregion

        #region Методы. Сохранение  и вычисление суммы в виртуальных таблицах
        /// <summary>
        /// Сохранение в виртуальные таблицы
        /// </summary>
        public void SaveInVirtualTables(IRSaveProvider pConnection)
        {
            // For a client or legal beneficiary, both historical client and legal virtual tables
            // are cleared, then the beneficiary is written and the code it returns is stored in
            // nCCOD. An empty beneficiary sets nCCOD to null; any other beneficiary type leaves
            // the tables and nCCOD as they were.
            if (BeneficiaryType == BeneficiaryTypes.Client)
            {
                RHistoricalClient clientBeneficiary = BeneficiaryClient;
                Legal.RHistoricalLegal.ClearVirtualTables(pConnection);
                RHistoricalClient.ClearVirtualTables(pConnection);
                if (!IsEmptyBeneficiaryClient()) nCCOD = BeneficiaryClient.SaveInVirtualTables(pConnection,
                                                                                               true,
                                                                                               null, null, null);
                else nCCOD = null;
            }
            else if (BeneficiaryType == BeneficiaryTypes.Legal)
            {
                Legal.RHistoricalLegal legalBeneficiary = BeneficiaryLegal;
                RHistoricalClient.ClearVirtualTables(pConnection);
                Legal.RHistoricalLegal.ClearVirtualTables(pConnection);

                if (!IsEmptyBeneficiaryLegal()) nCCOD = BeneficiaryLegal.SaveInVirtualTables(pConnection,
                                                                                               true,
                                                                                               null,
                                                                                               null);
                else nCCOD = null;
            }

            // The payment's own virtual tables are filled after the beneficiary, so nCCOD is
            // already set when the service runs.
            var pSaveVirtual = new RCommunalPaymentSaveVirtualService(this);
            pSaveVirtual.Execute(pConnection);

            //СОХР ИИН
            string clientINN = ClientSourceDoc.Client.INN;

            // For budget payments whose beneficiary INN equals the payer INN, the INN found on
            // load is written in its place. For example, beneficiary and payer both hold the same
            // INN and INNLoadedFromDestination is not empty, so the loaded INN is saved.
            if (SpecialPayment.SpecialPaymentType == RSpecialPaymentTypes.BudgetPayment)
            {
                
                if (BeneficiaryType == BeneficiaryTypes.Client)
                {
                    if (!IsEmptyBeneficiaryClient() &&
                        BeneficiaryClient.INN.Equals(ClientSourceDoc.Client.INN) &&
                        !string.IsNullOrEmpty(INNLoadedFromDestination))
                    {
                        ClientSourceDoc.Client.INN = INNLoadedFromDestination;
                    }
                }
                else if (BeneficiaryType == BeneficiaryTypes.Legal)
                {
                    if (!IsEmptyBeneficiaryLegal() &&
                        BeneficiaryLegal.INN.Equals(ClientSourceDoc.Client.INN) &&
                        !string.IsNullOrEmpty(INNLoadedFromDestination))
                    {
                        ClientSourceDoc.Client.INN = INNLoadedFromDestination;
                    }
                }
            }
            
            try
            {
                ClientSourceDoc.SaveInVirtualTables(pConnection);
            }
            finally
            {
                // The payer's INN is put back even when the save throws.
                ClientSourceDoc.Client.INN = clientINN;              
            }
        }
        /// <summary>
        /// Вычисление суммы
        /// </summary>
        public void SaveCalculatedSumm(IRSaveProvider pConnection)
        {
            // Summing is done by a separate service, so this class only hands itself over.
            RCommunalPaymentSaveCalculatedSummService pSaveVirtualSumm =
                new RCommunalPaymentSaveCalculatedSummService(this);
            pSaveVirtualSumm.Execute(pConnection);
        }
        #endregion

        #region CreatePaymentTemplate

        /// <summary>
        /// Создание шаблона кредитного поручения
        /// </summary>
        public RRetailPaymentTemplate CreatePaymentTemplate(Common.RObject owner, IDepartment department)
        {
            // Requires RecipientAgree and KindOfPayment to be non-null, since both are
            // dereferenced without checks.
            var paymentTemplate = new RRetailPaymentTemplate(true);
            paymentTemplate.Owner = owner;
            paymentTemplate.Department = department;

            paymentTemplate.RecipientID = RecipientAgree.ID;
            // A kind of payment that uses the budget template makes a budget-payment recipient;
            // any other gives a legal recipient.
            if (KindOfPayment.TemplateID == RTypicalLegalPaymentTemplate.BudgetTemplates.TemplateId)
            {
                paymentTemplate.RecipientType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PaymentTemplateRecipientTypes).FindByID((Int32)RPaymentTemplateRecipientTypes.BudgetPayment);
            }
            else
            {
                paymentTemplate.RecipientType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PaymentTemplateRecipientTypes).FindByID((Int32)RPaymentTemplateRecipientTypes.Legal);
            }
            // Departments that share a parent owner give an intra-bank direction; otherwise the
            // direction is between departments.
            if (RecipientAgree.CreateDepartment.ParentOwner == department.ParentOwner)
            {
                paymentTemplate.Direction = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PaymentTemplateDirections).FindByID((Int32)RPaymentTemplateDirectionTypes.IntraBank);
            }
            else
            {
                paymentTemplate.Direction = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PaymentTemplateDirections).FindByID((Int32)RPaymentTemplateDirectionTypes.BetweenDepartment);
            }

            paymentTemplate.RecipientName = RecipientAgree.Owner.Name;
            // Takes the first account of the recipient agreement whose type, or parent type, is
            // Transaction and whose state is Actual.
            paymentTemplate.RecipientAccount = new RAccountCollection(RecipientAgree.Accounts.Where(account => (account.AccountType.ID == (decimal)RAccountTypes.Transaction || account.AccountType.ParentAccountType.ID == (decimal)RAccountTypes.Transaction) && account.State.ApplicationStateID == (decimal)RApplicationStateTypes.Actual))[0].Name;

            // The country is set only when the owner has an address whose type value is 1;
            // otherwise it is left unset.
            var recipientAddress = RecipientAgree.Owner.Addresses.Where(a => a.AddressType.Type == (Decimal)1).FirstOrDefault();
            if (recipientAddress != null)
            {
                paymentTemplate.RecipientCountry = recipientAddress.Country;
            }

            paymentTemplate.RecipientAddress = RAddress.GetObjectFullAddressByTemplate((Decimal)RAddressTemplateTypes.Free, (RObject)RecipientAgree.Owner);
            paymentTemplate.RecipientINN = RecipientAgree.Owner.INN;
            paymentTemplate.RecipientKPP = RecipientAgree.Owner.CodeOfRegistration;

            paymentTemplate.KindOfPayment = KindOfPayment;
            paymentTemplate.PaymentParameters = PaymentParameters;
            // The new template is created in the Actual state, with the currency of the payment
            // sum.
            paymentTemplate.State =
                paymentTemplate.MetadataObject.ApplicationStates.FindByApplicationStateID(
                    (int)RApplicationStateTypes.Actual);
            paymentTemplate.Currency = PaymentSumm.Currency;

            //Подписка на автоматическое заполнение адресов филиалов
            IExternalSystemSubscribeObjectCollection pExternalSystemSubscribeObjectCollection = paymentTemplate.ExternalSystemSubscribeCollection;

            const string mnemonicExternalSystem = "3CARDR";

            RExternalSystem externalSystem = RExternalSystemCollectionPull.ExternalSystems.Find(mnemonicExternalSystem);
            // The subscription is added only when the external system exists and has the branch
            // address member selected.
            if (externalSystem != null && externalSystem.SubscribeObjectsSelected.FindByMemberId((Decimal)RExternalSystemMemberTypes.OperationDocumentBranchAdress) != null)
            {
                IExternalSystemSubscribeObject pExternalSystemSubscribeObject = pExternalSystemSubscribeObjectCollection.Create(externalSystem, paymentTemplate);
                paymentTemplate.ExternalSystemSubscribeCollection.Add(pExternalSystemSubscribeObject);
            }
            return paymentTemplate;
        }

        #endregion
    }


    /// <summary>
    /// Exception that carries only a message text.
    /// </summary>
    public class RCommunalPaymentNotFountException : RGeneralException
    {
        public RCommunalPaymentNotFountException(string text)
            : base(text)
        {
        }
    }

    #region Коллекция

    /// <summary>
    /// Collection of communal payments read by the database function for the ID of the given
    /// operation document.
    /// </summary>
    [RReadCollection("LEGAL_PAYMENT.Get_N59_BySEID_CRS", Method = RReadMethod.Function, ColID = "N59OBID", AutoAddErrorParam = false)]
    public class RRetailCommunalPaymentCollection : RObjectCollection<RRetailCommunalPayment>
    {
        private QUARATOR.Business.BankOperation.IOperationDocument operationDocument;

        public RRetailCommunalPaymentCollection()
        {
        }

        public RRetailCommunalPaymentCollection(IOperationDocument operationDocument)
        {
            this.OperationDocument = operationDocument;
        }

        [RNonServiceProperty]
        public IOperationDocument OperationDocument
        {
            get
            {
                return operationDocument;
            }
            set
            {
                operationDocument = value;
            }
        }

        /// <summary>
        /// Supplies the p_nSEID parameter from OperationDocument.ID; OperationDocument must be set,
        /// and the parameterless constructor leaves it null.
        /// </summary>
        [RServiceProperty("p_nSEID")]
        private decimal SEID
        {
            get
            {
                return operationDocument.ID;
            }
        }
    }

    #endregion
}
