/*
 * Models a retail customer's money transfer on top of RBaseValidatedRemittance, keeping two views
 * of the same data: flat stored fields inherited from the base (PayerFIO, DebitAccount,
 * BankPayerBIC, DCOD, CCOD and the like) and contractor objects (Payer, Recipient, Intermediary)
 * with nested bank data. VirtLoad builds the contractors from the flat fields through LoadPayer
 * and LoadRecipient, and PrepareToSave copies them back before NeedToSave is answered and before
 * SaveInVirtualTables runs. Assigning an agreement or a historical client to either side refills
 * that side's contractor and bank through SetClientByAgree, SetClientByClient and SetBankByAgree.
 * Saving and deleting also carry over to the client source document, the special-payment data and
 * the historical client records of both sides. For documents whose Type.ID is 9, validation adds
 * direction, bank, account and name checks.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Business.Creator;
using QUARATOR.Business.Types;
using QUARATOR.Business.Address;
using QUARATOR.Business.Financial;
using QUARATOR.Business.CardStorage;
using QUARATOR.Business.Client;

using QUARATOR.Business.Legal;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankTopology.Service;
using QUARATOR.Business.Payment.Service;
using QUARATOR.BusinessFactory.Factories;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Payment.ComplexProperties.BlagFund;
using QUARATOR.Business.PurposeOfPayment;
using QUARATOR.Business.Money;

#endregion

namespace QUARATOR.Business.Payment
{
    ///-------------------------------------------------------------------------------------------------
    /// <summary>   Класс, представляющий перевод розничного клиента. </summary>
    ///-------------------------------------------------------------------------------------------------
    public class RBaseRetailRemittance : RBaseValidatedRemittance    
    {
        /// <summary>
        /// Lazily created client source document; the ClientSourceDoc getter fills it, and VirtSave
        /// and VirtDelete save or delete it together with the remittance.
        /// </summary>
        private RClientSourceDoc objClientSourceDoc;
        /// <summary>   Информация о плательщике. </summary>
        private RCommonRemittanceContractor payer;
        /// <summary>   Договор плательщика. </summary>
        private RBaseAgree payerAgree;
        /// <summary>   A Traceable property. </summary>
        private RAccount payerAccount;
        /// <summary>   Банк-плательщик. </summary>
        private RDepartment payerBankDepartment;
        /// <summary>   Информация о получателе. </summary>
        private RCommonRemittanceContractor recipient;
        /// <summary>   Договор получателя. </summary>
        private RBaseAgree recipientAgree;
        /// <summary>   A Traceable property. </summary>
        private RAccount recipientAccount;
        /// <summary>   Банк-получатель. </summary>
        private RDepartment recipientBankDepartment;
        /// <summary>   Информация о банке-посреднике. </summary>
        private RRemittanceContractor intermediary;
        /// <summary>   Дополнительная информация в ПД. </summary>
        private RDocumentSpecialPayment specialPayment;
        /// <summary>   Филиал составления документа. </summary>
        private RDepartment creationDepartment;
        /// <summary>   Пользователь составивший документ. </summary>
        private RUser creationUser;
        /// <summary>   Пользователь проверивший документ. </summary>
        private RUser inspectorUser;
        /// <summary>   A Traceable property. </summary>
        private RHistoricalClient loadedPayerClient;
        /// <summary>   A Traceable property. </summary>
        private RHistoricalClient loadedRecipientClient;
        /// <summary>   Порядок очередности. </summary>
        private RStandardCollectionItem paymentOrder;
        /// <summary>   Список доступных порядков очередности. </summary>
        private List<IStandardCollectionItem> paymentOrderList;
        /// <summary>   Тип перевода по умолчанию. </summary>
        private static RemittanceTransferType? objDefaultTranserType;
        /// <summary>   Список доступных типов перевода. </summary>
        private static Dictionary<RemittanceTransferType, string> objTransferTypesList;
        /// <summary>   Порядок очередности по умолчанию. </summary>
        private static IStandardCollectionItem objDefaultPaymentOrder;

        /// <summary>   Конструктор. </summary>
        public RBaseRetailRemittance()
        {
            // Every constructor ends with Initialization, so TypeID is 200 regardless of the base
            // constructor used, including the (id, type) overload whose type argument is passed to
            // the base first.
            Initialization();
        }

        /// <summary>   Конструктор. </summary>
        public RBaseRetailRemittance(bool isNew, ITypicalOperationDocument type)
            : base(isNew)
        {
            // Type is assigned after Initialization, so the caller's operation document type is
            // kept alongside the TypeID of 200.
            Initialization();

            Type = type;
        }

        /// <summary>   Конструктор. </summary>
        public RBaseRetailRemittance(decimal id, long type)
            : base(id, type)
        {
            Initialization();
        }

        /// <summary>   Конструктор. </summary>
        public RBaseRetailRemittance(decimal id)
            : base(id)
        {
            Initialization();
        }

        #region IRemittance Members

        /// <summary>
        /// True only when Type.ID is 8; this flag decides which side (payer or recipient) owns the
        /// shared RecipientType and birth fields in LoadPayer, LoadRecipient, PrepareToSave and the
        /// two type helpers.
        /// </summary>
        public bool IsInputRemittance { get { CheckLoad(); return Type.ID == 8; } }

        /// <summary>
        /// Always true, so every branch guarded by it runs: the client source document is always
        /// created, checked in NeedToSave, saved in VirtSave and deleted in VirtDelete.
        /// </summary>
        public bool NeedCreateClientSourceDoc { get { return true; } }

        /// <summary>   Внесенные данные. </summary>
        ///
        /// <value>
        /// The client source document.
        /// </value>
        public RClientSourceDoc ClientSourceDoc
        {
            // The document is built once and cached; later reads return the same instance until
            // the setter replaces it.
            get
            {
                CheckLoad();
                // Nested if without braces: the else pairs with the inner ID check, so a saved
                // remittance (ID > 0) loads its source document by the same ID, and an unsaved one
                // gets a new document.
                if (objClientSourceDoc == null &&
                    NeedCreateClientSourceDoc)
                    if (ID > 0)
                    {
                        objClientSourceDoc = new RClientSourceDoc(ID);
                        // Set before Load, so a missing stored record yields a fresh document
                        // instead of a failed load.
                        objClientSourceDoc.IsCreateNewIfLoadFail = true;
                        objClientSourceDoc.Load();
                    }
                    else
                        objClientSourceDoc = new RClientSourceDoc(true);

                return objClientSourceDoc;
            }

            set
            {
                objClientSourceDoc = value;
                NotifyPropertyChanged(() => ClientSourceDoc);
            }
        }

            /// <summary>   Информация о плательщике.  </summary>
        ///
        /// <value> The payer. </value>
        public RCommonRemittanceContractor Payer
        {
            // Never returns null: when VirtLoad has not filled the field, or a PayerAgree
            // assignment has reset it, an empty contractor is created on demand.
            get
            {
                CheckLoad();
                if (payer == null)
                    payer = new RCommonRemittanceContractor();

                return payer;
            }
        }



        /// <summary>   Клиент-плательщик. </summary>
        ///
        /// <value> The payer client. </value>
        public RHistoricalClient PayerClient
        {
            // Reads the contractor's Agent, so a value set by SetClientByAgree or by LoadPayer is
            // visible here even though this property has no field of its own.
            get
            {
                return Payer.Agent as RHistoricalClient;
            }

            // Agent is set first, then SetClientByClient copies the client's name, citizenship,
            // address, INN and birth data into Payer; a null value clears those fields but leaves
            // Acc and Bank unchanged.
            set
            {
                Payer.Agent = value;
                SetClientByClient(value, Payer);
                RaisePropertyChanged(() => PayerClient);
            }
        }



        /// <summary>   Договор плательщика. </summary>
        ///
        /// <value> The payer agree. </value>
        public RBaseAgree PayerAgree
        {
            get
            {
                CheckLoad();
                // Loaded through the object factory only for a positive PayerAgreeID; a null or
                // zero ID leaves the getter returning null.
                if (payerAgree == null && PayerAgreeID.HasValue && PayerAgreeID.Value > 0)
                    payerAgree = RBusinessObjectFactory.Current.GetObject(
                        PayerAgreeID, typeof (RBaseAgree)) as RBaseAgree;
                return payerAgree;
            }

            // The order matters: the ID and payer bank department are updated first, then the
            // payer contractor is discarded so the Payer getter creates a fresh one, which
            // SetClientByAgree and SetBankByAgree fill from the new agreement. A null agreement
            // gives ID 0, no bank department and cleared contractor fields.
            set
            {
                payerAgree = value;
                PayerAgreeID = payerAgree != null ? payerAgree.ID : 0;
                // The bank department is taken as the ParentOwner of the agreement's creating
                // department, cast to RDepartment; a parent of another type gives null.
                PayerBankDepartment = payerAgree != null ? 
                    payerAgree.CreateDepartment.ParentOwner as RDepartment : null;
                RaisePropertyChanged(() => PayerAgree);
                payer = null;
                SetClientByAgree(payerAgree, Payer);
                SetBankByAgree(payerAgree, Payer);
            }
        }



        /// <summary>   Счет плательщика. </summary>
        ///
        /// <value> The payer account. </value>
        public RAccount PayerAccount
        {
            get
            {
                CheckLoad();
                // Built from DACC, the stored debit account ID, only while no account object is
                // cached.
                if (payerAccount == null && DACC != null)
                    payerAccount = new RAccount(DACC.Value);

                return payerAccount;
            }

            // Keeps three things in step: the cached account, the DACC ID (null when cleared) and
            // the account number text in Payer.Acc (empty string when cleared), which
            // PrepareToSave later copies into DebitAccount.
            set
            {
                payerAccount = value;
                DACC = payerAccount != null ? payerAccount.ID : (decimal?) null;
                Payer.Acc = payerAccount != null ? payerAccount.Name : string.Empty;
                RaisePropertyChanged(() => PayerAccount);
            }
        }



        /// <summary>   Банк плательщика. </summary>
        ///
        /// <value> The payer bank. </value>
        public RDepartment PayerBankDepartment
        {
            get
            {
                CheckLoad();
                // Resolved from BankPayerID through the factory; a null or zero ID means no
                // department.
                if (payerBankDepartment == null && BankPayerID.HasValue && BankPayerID.Value > 0)
                    payerBankDepartment = RBusinessObjectFactory.Current.GetObject(
                        BankPayerID, typeof (RDepartment)) as RDepartment;
                return payerBankDepartment;
            }

            set
            {
                // Only the department object and BankPayerID change here; the Payer.Bank details
                // are filled separately by SetBankByAgree.
                payerBankDepartment = value;
                BankPayerID = payerBankDepartment != null ? payerBankDepartment.ID : 0;
                RaisePropertyChanged(() => PayerBankDepartment);
            }
        }



        /// <summary>   Информация о получателе. </summary>
        ///
        /// <value> The recipient. </value>
        public RCommonRemittanceContractor Recipient
        {
            // Same lazy rule as Payer: never null, and reset to a new empty contractor when
            // RecipientAgree is assigned.
            get
            {
                CheckLoad();
                if (recipient == null)
                    recipient = new RCommonRemittanceContractor();

                return recipient;
            }
        }



        /// <summary>   Клиент-получатель. </summary>
        ///
        /// <value> The recipient client. </value>
        public RHistoricalClient RecipientClient
        {
            get
            {
                return Recipient.Agent as RHistoricalClient;
            }

            // Unlike PayerClient, the change notification is raised before the contractor fields
            // are refilled by SetClientByClient.
            set
            {
                Recipient.Agent = value;
                RaisePropertyChanged(() => RecipientClient);

                SetClientByClient(value, Recipient);
            }
        }


        /// <summary>   Договор получателя. </summary>
        ///
        /// <value> The recipient agree. </value>
        public RBaseAgree RecipientAgree
        {
            get
            {
                CheckLoad();
                // Loaded only for a positive RecipientAgreeID; VirtValidateBeforeSaving relies on
                // this getter to detect a missing recipient agreement for inside and
                // between-branch directions.
                if (recipientAgree == null && RecipientAgreeID.HasValue && RecipientAgreeID.Value > 0)
                    recipientAgree = RBusinessObjectFactory.Current.GetObject(
                        RecipientAgreeID, typeof (RBaseAgree)) as RBaseAgree;
                return recipientAgree;
            }

            // Mirrors the PayerAgree setter, and additionally raises a RecipientClient
            // notification because SetClientByAgree may set Recipient.Agent from the agreement's
            // owner.
            set
            {
                recipientAgree = value;
                RecipientAgreeID = recipientAgree != null ? recipientAgree.ID : 0;
                RecipientBankDepartment = recipientAgree != null
                                              ? recipientAgree.CreateDepartment.ParentOwner as RDepartment
                                              : null;
                RaisePropertyChanged(() => RecipientAgree);
                recipient = null;
                SetClientByAgree(recipientAgree, Recipient);
                RaisePropertyChanged(() => RecipientClient);
                SetBankByAgree(recipientAgree, Recipient);
            }
        }



        /// <summary>   Счет получателя. </summary>
        ///
        /// <value> The recipient account. </value>
        public RAccount RecipientAccount
        {
            get
            {
                CheckLoad();
                // Built from CACC, the stored credit account ID, only while no account object is
                // cached.
                if (recipientAccount == null && CACC != null)
                    recipientAccount = new RAccount(CACC.Value);
                return recipientAccount;
            }

            // Updates the cached account, the CACC ID and Recipient.Acc together; clearing gives a
            // null ID and an empty account number, which makes VirtValidateBeforeSaving report a
            // missing recipient account.
            set
            {
                recipientAccount = value;
                CACC = recipientAccount != null ? recipientAccount.ID : (decimal?) null;
                Recipient.Acc = recipientAccount != null ? recipientAccount.Name : string.Empty;
                RaisePropertyChanged(() => RecipientAccount);
            }
        }



        /// <summary>   Банк получателя. </summary>
        ///
        /// <value> The recipient bank. </value>
        public RDepartment RecipientBankDepartment
        {
            get
            {
                CheckLoad();
                // Resolved from BankRecipientID; CalculateDefaultCorrespondentAgree uses this
                // department's ID as the filial, or 0 when it is null.
                if (recipientBankDepartment == null && BankRecipientID.HasValue && BankRecipientID.Value > 0)
                    recipientBankDepartment = RBusinessObjectFactory.Current.GetObject(
                        BankRecipientID, typeof (RDepartment)) as RDepartment;
                return recipientBankDepartment;
            }

            set
            {
                // Only the department and BankRecipientID change; Recipient.Bank is filled by
                // SetBankByAgree.
                recipientBankDepartment = value;
                BankRecipientID = recipientBankDepartment != null ? recipientBankDepartment.ID : 0;
                RaisePropertyChanged(() => RecipientBankDepartment);
            }
        }


        /// <summary>   Информация о банке-посреднике. </summary>
        ///
        /// <value> The intermediary. </value>
        public RRemittanceContractor Intermediary
        {
            // Built once from the stored intermediary fields and then edited in place;
            // PrepareToSave writes its bank data back, turning a bank ID of 0 into a null
            // BankIntermediaryID.
            get
            {
                CheckLoad();
                if (intermediary == null)
                {
                    intermediary = new RRemittanceContractor();
                    // A null BankIntermediaryID becomes 0, and the BIK is always empty because no
                    // intermediary BIK is stored.
                    intermediary.Bank.ID = BankIntermediaryID ?? 0;
                    intermediary.Bank.BIK = string.Empty;
                    intermediary.Bank.Name = BankIntermediaryName;
                    intermediary.Bank.LoroAccount = BankRecipientLoroAccountInBankIntermediary;
                    intermediary.Bank.SWIFT = BankIntermediarySWIFT;
                    intermediary.Bank.Country = BankIntermediaryCountry;
                    // The address is rebuilt from the stored country and address text instead of
                    // being loaded.
                    intermediary.CreateBankAddress(BankIntermediaryCountry, BankIntermediaryAddress);
                }
                return intermediary;
            }
        }


        /// <summary>   Данные спец.видов платежей. </summary>
        ///
        /// <value> The Special Payment. </value>
        public RDocumentSpecialPayment SpecialPayment
        {
            // No CheckLoad here, unlike the other lazy properties; the special-payment data is
            // created on first use with this remittance as owner and the remittance payment type.
            get
            {
                if (specialPayment == null)
                    specialPayment = new RDocumentSpecialPayment(this, RSpecialSourceDocPaymentTypes.Remittance);
                return specialPayment;
            }
        }


        /// <summary>   Филиал составления документа. </summary>
        ///
        /// <value> The creation department. </value>
        public RDepartment CreationDepartment
        {
            get
            {
                CheckLoad();
                // Loaded only for a positive DepartmentID; the setter writes 0 back when cleared.
                if (creationDepartment == null && DepartmentID > 0)
                    creationDepartment = RBusinessObjectFactory.Current.GetObject(
                        DepartmentID, typeof (RDepartment)) as RDepartment;
                return creationDepartment;
            }

            set
            {
                creationDepartment = value;
                DepartmentID = creationDepartment != null ? creationDepartment.ID : 0;
                RaisePropertyChanged(() => CreationDepartment);
            }
        }



        /// <summary>   Пользователь составивший документ. </summary>
        ///
        /// <value> The creation user. </value>
        public RUser CreationUser
        {
            // Loaded only when CreatorID has a value; the setter stores null, not 0, when the user
            // is cleared.
            get
            {
                CheckLoad();
                if (creationUser == null)
                    if (CreatorID.HasValue)
                        creationUser = RBusinessObjectFactory.Current.GetObject(
                            CreatorID, typeof (RUser)) as RUser;
                return creationUser;
            }

            set
            {
                creationUser = value;
                CreatorID = creationUser != null ? creationUser.ID : (decimal?) null;
                RaisePropertyChanged(() => CreationUser);
            }
        }



        /// <summary>   Пользователь проверивший документ. </summary>
        ///
        /// <value> The inspector user. </value>
        public RUser InspectorUser
        {
            // Same pattern as CreationUser, keyed by InspectorID.
            get
            {
                CheckLoad();
                if (inspectorUser == null)
                    if (InspectorID.HasValue)
                        inspectorUser = RBusinessObjectFactory.Current.GetObject(
                            InspectorID, typeof (RUser)) as RUser;
                return inspectorUser;
            }

            set
            {
                inspectorUser = value;
                InspectorID = inspectorUser != null ? inspectorUser.ID : (decimal?) null;
                RaisePropertyChanged(() => InspectorUser);
            }
        }


        /// <summary>   Идентификатор исходного документа получателя. </summary>
        ///
        /// <value> The recipient source document. </value>
        public decimal? RecipientSourceDocID
        {
            // Plain wrapper over the stored TREC value, with a change notification on set.
            get
            {
                CheckLoad();
                return TREC;
            }

            set
            {
                TREC = value;
                RaisePropertyChanged(() => RecipientSourceDocID);
            }
        }

        /// <summary> Ссылка на запись в таблице исторических записей отправителя. </summary>
        ///
        /// <value> The Payer HT id. </value>
        internal decimal? RegisterPayerHTID
        {
            // Wrapper over DHTD, visible only inside this assembly.
            get
            {
                CheckLoad();
                return DHTD;
            }

            set
            {
                DHTD = value;
                RaisePropertyChanged(() => RegisterPayerHTID);
            }
        }

        /// <summary> Ссылка на запись в таблице исторических записей получателя. </summary>
        ///
        /// <value> The Recipient HT Id. </value>
        internal decimal? RegisterRecipientHTID
        {
            // Wrapper over CHTD, visible only inside this assembly.
            get
            {
                CheckLoad();
                return CHTD;
            }

            set
            {
                CHTD = value;
                RaisePropertyChanged(() => RegisterRecipientHTID);
            }
        }

        /// <summary>   Список доступных типов перевода. </summary>
        ///
        /// <value> The transfer types list. </value>
        public static IDictionary<RemittanceTransferType, string> TransferTypesList
        {
            // Static cache shared by all instances; it is built on first access and nothing in
            // this class resets it, so later changes to the standard collection are not picked up.
            get
            {
                if (objTransferTypesList == null)
                {
                    objTransferTypesList = new Dictionary<RemittanceTransferType, string>();
                    var allTypes = EnumUtility.GetDictionary<RemittanceTransferType>(false);
                    var collection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RemittanceTransferTypes);
                    // Keeps only enum values whose numeric value appears as an ID in the
                    // RemittanceTransferTypes standard collection. For example, if the enum had
                    // values 1, 2 and 3 and the collection held IDs 1 and 3, the list would
                    // contain only 1 and 3, each with its enum display text.
                    foreach (var kvp in allTypes)
                    {
                        // A local copy of the loop variable is captured by the lambda in the
                        // filter below.
                        var current = kvp;
                        if (collection.Where(v => v.ID == (int) current.Key).FirstOrDefault() != null)
                            objTransferTypesList.Add(current.Key, current.Value);
                    }
                }
                return objTransferTypesList;
            }
        }

        /// <summary>   Тип перевода по умолчанию. </summary>
        ///
        /// <value> The default transfer type. </value>
        public static RemittanceTransferType DefaultTranserType
        {
            // Static and cached on first use; only the first item of the user collection is read.
            get
            {
                if (!objDefaultTranserType.HasValue)
                {
                    var item = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.DefaultRemittanceTransretType).FirstOrDefault();
                    // The item's Name is parsed as an integer and cast to the enum, so a
                    // non-numeric Name makes int.Parse throw FormatException; an empty collection
                    // gives the enum's default value 0.
                    objDefaultTranserType = item != null
                                                ? (RemittanceTransferType) int.Parse(item.Name)
                                                : default(RemittanceTransferType);
                }
                return objDefaultTranserType.Value;
            }
        }

        /// <summary>   Порядок очередности. </summary>
        ///
        /// <value> The payment order. </value>
        public RStandardCollectionItem PaymentOrder
        {
            get
            {
                CheckLoad();
                // Resolved by casting the stored Order to int and looking it up by ID in the
                // PaymentOrder standard collection; a null Order leaves the property null.
                if (paymentOrder == null && Order.HasValue)
                    paymentOrder = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PaymentOrder)
                        .FindByID((int) Order.Value);
                return paymentOrder;
            }

            // Setting null clears Order to null; a non-null item stores its ID as Order.
            set
            {
                paymentOrder = value;
                Order = paymentOrder != null ? paymentOrder.ID : (decimal?) null;
                RaisePropertyChanged(() => PaymentOrder);
            }
        }

        /// <summary>   Список доступных порядков очередности. </summary>
        ///
        /// <value> The payment order list. </value>
        public List<IStandardCollectionItem> PaymentOrderList
        {
            // Cached per instance after the first read, so a later change of Order does not
            // rebuild the list.
            get
            {
                CheckLoad();
                if (paymentOrderList == null)
                {
                    paymentOrderList = new List<IStandardCollectionItem>();
                    var collection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PaymentOrder);
                    // Items with StringID "0" are left out unless the current Order is that same
                    // value; for example, with Order = 0 the "0" item is kept, with Order = 3 it
                    // is dropped. The result is sorted by ID.
                    var items = collection
                        .Where(v => v.StringID != "0" ||
                                    (Order.HasValue && v.StringID == ((int) Order.Value).ToString()))
                        .OrderBy(o => o.ID)
                        .ToList();
                    paymentOrderList.AddRange(items);
                }
                return paymentOrderList;
            }
        }

        /// <summary>   Порядок очередности по умолчанию. </summary>
        ///
        /// <value> The default payment order. </value>
        public static IStandardCollectionItem DefaultPaymentOrder
        {
            // Static cache holding the PaymentOrder item whose StringID is "2"; if none exists it
            // stays null and is looked up again on the next read.
            get
            {
                if (objDefaultPaymentOrder == null)
                {
                    var collection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PaymentOrder);
                    objDefaultPaymentOrder = collection.Where(v => v.StringID == "2").FirstOrDefault();
                }
                return objDefaultPaymentOrder;
            }
        }

        #endregion

        /// <summary>   Initializations this object. </summary>
        private void Initialization()
        {
            // Shared by all constructors; TypeID 200 is the object type every instance of this
            // class carries.
            TypeID = 200;
        }


        /// <summary>   Sets a client by client. </summary>
        ///
        /// <param name="client">   The client. </param>
        /// <param name="contactor"> The contactor. </param>
        private void SetClientByClient(RHistoricalClient client, RCommonRemittanceContractor contactor)
        {
            // The address source depends on ClientId: a positive value uses GetRClientFullAddress,
            // otherwise GetFullAddress. KPP is always cleared because a historical client supplies
            // none.
            if (client != null)
            {
                contactor.Denomination = client.FullName;
                contactor.Citizenship = client.Citizenship;
                contactor.Address = client.ClientId > 0
                                        ? client.GetRClientFullAddress()
                                        : client.GetFullAddress();
                contactor.INN = client.INN;
                contactor.KPP = string.Empty;
                contactor.Bith = client.BITH;
                contactor.BithPlace = client.BithPlace;
            }
            else
            {
                // A null client clears the personal fields; Acc, Bank and Agent are not touched
                // here.
                contactor.Denomination = string.Empty;
                contactor.Citizenship = null;
                contactor.Address = string.Empty;
                contactor.INN = string.Empty;
                contactor.KPP = string.Empty;
                contactor.Bith = null;
                contactor.BithPlace = string.Empty;
            }
        }


        /// <summary> Sets informationabout client by agree. </summary>
        ///
        /// <param name="agree">    The agree. </param>
        /// <param name="contactor"> The contactor. </param>
        private void SetClientByAgree(RBaseAgree agree, RCommonRemittanceContractor contactor)
        {
            // The owner is tested for ILegal before RClient, so an owner implementing both is
            // treated as a legal entity; an owner matching neither leaves the contractor
            // unchanged.
            if (agree != null)
            {
                var client = agree.Owner as RClient;
                var juridical = agree.Owner as ILegal;
                if (juridical != null)
                {
                    // In the legal-entity branch Agent is not set, so Recipient.Agent and
                    // Payer.Agent stay as they were on the fresh contractor created by the
                    // caller's reset.
                    contactor.Denomination = juridical.JuridicalPersonName;
                    // The account number is taken from the agreement's first main account.
                    contactor.Acc = agree.MainAccounts.FirstOrDefault().Name;
                    contactor.Citizenship = juridical.Country;
                    // The legal entity's address comes from address template 6, while KPP is
                    // filled from the registration code.
                    contactor.Address = RAddress.GetObjectFullAddressByTemplate(6, juridical as RObject);
                    contactor.INN = juridical.INN;
                    contactor.KPP = juridical.CodeOfRegistration;
                    contactor.Bith = null;
                    contactor.BithPlace = string.Empty;
                }
                else if (client != null)
                {
                    contactor.Denomination = client.FullName;
                    contactor.Acc = agree.MainAccounts.FirstOrDefault().Name;
                    contactor.Citizenship = client.Citizenship;
                    contactor.Address = client.GetFullAddress();
                    contactor.INN = client.INN;
                    contactor.KPP = string.Empty;
                    contactor.Bith = client.BITH;
                    contactor.BithPlace = client.BithPlace;
                    // For an individual owner the historical client record for the owner's ID
                    // becomes the contractor's Agent, which is what PayerClient and
                    // RecipientClient then return.
                    contactor.Agent = RHistoricalClient.GetHistoricalClient(client.ID);
                }
            }
            else
            {
                // A null agreement clears every field this method can set, including Acc and
                // Agent.
                contactor.Denomination = string.Empty;
                contactor.Acc = string.Empty;
                contactor.Citizenship = null;
                contactor.Address = string.Empty;
                contactor.INN = string.Empty;
                contactor.KPP = string.Empty;
                contactor.Bith = null;
                contactor.BithPlace = string.Empty;
                contactor.Agent = null;
            }
        }


        /// <summary> Sets informationabout bank by agree. </summary>
        ///
        /// <param name="agree">    The agree. </param>
        /// <param name="contactor"> The contactor. </param>
        private void SetBankByAgree(RBaseAgree agree, RCommonRemittanceContractor contactor)
        {
            // A new bank object replaces the contractor's bank on every call, so nothing from the
            // previous bank survives either branch.
            contactor.Bank = new RBank(true);

            if (agree != null)
            {
                // Bank data comes from the bank of the agreement's creating department.
                var bank = agree.CreateDepartment.Bank;
                contactor.Bank.BIK = bank.BIK;
                contactor.Bank.Name = bank.Name;
                contactor.Bank.LoroAccount = bank.LoroAccount;
                contactor.Bank.SWIFT = bank.SWIFT;
                contactor.Bank.Country = bank.Country as RCountry;
                contactor.Bank.Addresses.Clear();
                // Each address is cast to RAddress before being added; an address of another
                // IAddress type makes the cast throw InvalidCastException.
                foreach (IAddress ad in bank.Addresses)
                {
                    RAddress newAd = (RAddress)ad;
                    contactor.Bank.Addresses.Add(newAd);
                }

            }
            else
            {
                contactor.Bank.BIK = string.Empty;
                contactor.Bank.Name = string.Empty;
                contactor.Bank.LoroAccount = string.Empty;
                contactor.Bank.SWIFT = string.Empty;
                contactor.Bank.Country = null;
                contactor.Bank.Addresses.Clear();
            }

        }

        /// <summary> Возвращает тип плательщика. </summary>
        /// <returns> The payer type. </returns>
        private RemittanceRecipientType getPayerType()
        {
            // Defaults to a natural person. For an input remittance the stored RecipientType
            // describes the payer, because PrepareToSave writes Payer.Type into it in that case.
            var type = RemittanceRecipientType.NaturalPerson;
            if (IsInputRemittance)
                type = RecipientType;
            else
                if (PayerAgree != null)
                {
                    var legalPersonType = RTypePull.GetMetadataType(RObjectStandardTypes.LegalPerson);
                    var agreeType = RTypePull.GetTypeDeclaration(PayerAgree.TypeID);

                    if (agreeType.IsInheritsFrom(legalPersonType))
                        type = RemittanceRecipientType.LegalPerson;
                }
            return type;
        }


        /// <summary> Возвращает тип получателя. </summary>
        /// <returns> The recipient type. </returns>
        private RemittanceRecipientType getRecipientType()
        {
            // The mirror of getPayerType: for a non-input remittance the stored RecipientType
            // belongs to the recipient; for an input remittance the type is worked out from the
            // recipient agreement.
            var type = RemittanceRecipientType.NaturalPerson;
            if (!IsInputRemittance)
                type = RecipientType;
            else if (RecipientAgree != null)
            {
                var legalPersonType = RTypePull.GetMetadataType(RObjectStandardTypes.LegalPerson);
                var agreeType = RTypePull.GetTypeDeclaration(RecipientAgree.TypeID);

                if (agreeType.IsInheritsFrom(legalPersonType))
                    type = RemittanceRecipientType.LegalPerson;
            }
            return type;
        }

        #region IPersistant Members

        //-------------------------------------------------------------------------------------------------
        //--> SAVE

        /// <summary>   Сохраняет объект в временных таблицах. </summary>
        ///
        /// <param name="pConnection">  The Irsave Provider. </param>
        public void SaveInVirtualTables(IRSaveProvider pConnection)
        {
            // Copies the contractor data into the flat fields first, so the virtual-tables save
            // service writes the current values.
            PrepareToSave();

            var saveService = new RBaseRetailRemittanceSaveVirtualService(this);
            saveService.Execute(pConnection);
            // The client source document is written to the same provider after the remittance
            // itself.
            ClientSourceDoc.SaveInVirtualTables(pConnection);
        }


        /// <summary> Сохраняет расчетные суммы ПД. </summary>
        ///
        /// <param name="pConnection">  The Sqlp Connection. </param>
        public void SaveCalculatedSumm(IRSaveProvider pConnection)
        {
            // Unlike SaveInVirtualTables, PrepareToSave is not called here, so the service sees
            // the flat fields as they stand.
            var saveService = new RBaseRetailRemittanceSaveCalculatedSummService(this);
            saveService.Execute(pConnection);
        }

        #endregion

        #region --> Реквизиты внутреннего и внешнего платежа

        /// <summary>   Внутренний ли платеж. </summary>
        ///
        /// <value>
        /// True if this object is resident remittance, false if not.
        /// </value>
        private bool IsResidentRemittance
        {
            get
            {
                // Resident means the amount's currency ID equals the resident currency ID; both
                // ValidateBank and ValidateAccount run their resident-only checks only in that
                // case.
                return Sum.Currency.ID == RCurrency.ResidentCurrency.ID;
            }
        }

        #endregion

        #region --> Валидация

        /// <summary>   Выполняет валидацию банка. </summary>
        ///
        /// <param name="ec">   The error collection. </param>
        /// <param name="bank"> The bank. </param>
        /// <param name="functionality">    The functionality. </param>
        private void ValidateBank(IErrorCollection ec, RBank bank, RFunctionalityTypes functionality)
        {
            // Tracks whether a bank with the given BIK exists; only then is the
            // closed-correspondent-account check made.
            bool isFoundedByBIK = false;
            if (!String.IsNullOrEmpty(bank.BIK))
            {
                var foundedBanks = RBank.GetBankByBIK(Recipient.Bank.BIK);
                if (foundedBanks != null)
                {
                    isFoundedByBIK = true;
                    // A found bank with any non-empty LoroAccountStateCode is reported as an
                    // error, with the entered BIK in the message.
                    if (!String.IsNullOrEmpty(foundedBanks.LoroAccountStateCode))
                        ec.Add(new RError("TEXT", "Введенный БИК:" + bank.BIK +
                                                  " принадлежит банку, с закрытым коррсчетом"));
                }
            }

            // A missing or unknown BIK matters only for resident-currency payments. The configured
            // level for BIK_NOT_FOUND decides the outcome: CriticalError adds an RError, Error
            // adds an RWarning, any other level or no configuration adds nothing.
            if (!isFoundedByBIK && IsResidentRemittance)
            {
                RFunctionalityErrorLevel el =
                    RFunctionalityErrorLevelCollectionPull.Get(functionality, "BIK_NOT_FOUND");
                if (el != null)
                    if (el.ErrorLevel == RFunctionalityErrorLevels.CriticalError)
                        ec.Add(new RError("TEXT", el.GetErrorMessage(null)));
                    else if (el.ErrorLevel == RFunctionalityErrorLevels.Error)
                        ec.Add(new RWarning("TEXT", el.GetErrorMessage(null)));
            }
        }


        /// <summary>   Выполняет валидацию счета. </summary>
        ///
        /// <param name="ec">               The error collection. </param>
        /// <param name="accountNumber">    The account number. </param>
        /// <param name="bank">             The bank. </param>
        /// <param name="functionality">    The functionality. </param>
        private void ValidateAccount(IErrorCollection ec, string accountNumber, RBank bank,
            RFunctionalityTypes functionality)
        {
            // All checks here apply only to resident-currency payments; others pass without
            // messages.
            if (IsResidentRemittance)
            {
                bool correct;
                RFunctionalityErrorLevel el = RFunctionalityErrorLevelCollectionPull.Get(functionality, "ACCLENGTH_RES");
                // The length check is skipped when no resident account length is configured or
                // when ACCLENGTH_RES has no level; a mismatch is then reported at the configured
                // level.
                if (RAccount.ResidentAccountNumberLength != null &&
                    accountNumber.Length != RAccount.ResidentAccountNumberLength && el != null)
                    if (el.ErrorLevel == RFunctionalityErrorLevels.CriticalError)
                        ec.Add(new RError("TEXT", el.GetErrorMessage(null)));
                    else if (el.ErrorLevel == RFunctionalityErrorLevels.Error)
                        ec.Add(new RWarning("TEXT", el.GetErrorMessage(null)));

                if (bank != null && !string.IsNullOrEmpty(bank.BIK))
                {
                    // A BIK shorter than 9 characters counts as incorrect without calling the key
                    // check.
                    if (bank.BIK.Length < 9)
                        correct = false;
                    else
                    {
                        // The last three BIK characters pick the filial flag for the key check:
                        // "000", "001" or "002" give false, anything else true. For example, a BIK
                        // ending in "005" is checked with filial = true.
                        var tmp = bank.BIK.Substring(bank.BIK.Length - 3);
                        var filial = !tmp.Equals("000") && !tmp.Equals("001") && !tmp.Equals("002");
                        correct = RAccount.CheckAccountKey(accountNumber, bank.BIK, filial);
                    }

                    if (!correct)
                    {
                        // An incorrect key is reported at the level configured for ACC_INCORRECT,
                        // with the same CriticalError/Error mapping as above.
                        el = RFunctionalityErrorLevelCollectionPull.Get(functionality, "ACC_INCORRECT");
                        if (el != null)
                            if (el.ErrorLevel == RFunctionalityErrorLevels.CriticalError)
                                ec.Add(new RError("TEXT", el.GetErrorMessage(null)));
                            else if (el.ErrorLevel == RFunctionalityErrorLevels.Error)
                                ec.Add(new RWarning("TEXT", el.GetErrorMessage(null)));
                    }
                }
            }
        }


        /// <summary> Выполняет валидацию перед сохрнанием объекта. </summary>
        ///
        /// <param name="provider"> The provider. </param>
        ///
        /// <returns>   An IErrorCollection. </returns>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            // Base validation results come first, then this class adds its own.
            var ec = new RErrorCollection();
            ec.AddRange(base.VirtValidateBeforeSaving(provider));

            if (Type.ID == 9) // межфилиальный
            {
                // The direction is cast numerically to a functionality type, which selects the
                // configured error levels used by ValidateBank and ValidateAccount.
                RFunctionalityTypes functionality = (RFunctionalityTypes)Direction;
                // Only the first matching direction problem is reported; the bank, account and
                // name checks below run whatever the direction result is.
                if ((Direction == RemittanceDirection.NoDirection))
                    ec.Add(new RError("Не задано направление платежа"));
                else if (
                        Direction == RemittanceDirection.Inside &&
                        RecipientAgree == null)
                    ec.Add(new RError("Для внутрибанковского платежа на задан договор получателя"));
                else if ((Direction == RemittanceDirection.BetweenBranch) &&
                        RecipientAgree == null)
                    ec.Add(new RError("Для межфилиального платежа на определен договор получателя"));

                ValidateBank(ec, Recipient.Bank, functionality);
                // ValidateAccount is called only for a non-empty account, since it reads the
                // account number's Length.
                if (string.IsNullOrEmpty(Recipient.Acc))
                    ec.Add(new RGeneralException("Не указан номер счета получателя"));
                else
                    ValidateAccount(ec, Recipient.Acc, Recipient.Bank, functionality);

                if (String.IsNullOrEmpty(Recipient.Denomination))
                    ec.Add(new RGeneralException("Не указано наименование получателя"));
            }

            return ec;
        }


        /// <summary>   Gets the bank address. </summary>
        ///
        /// <param name="bank"> The bank. </param>
        ///
        /// <returns>   The bank address. </returns>
        private string GetBankAddress(RBank bank)
        {
            string bankAddress = string.Empty;

            // New or unsaved banks (ID 0) use the stored legal address text; saved banks get an
            // address built by the address manager, using template 3 when the country ID is 643
            // and template 4 otherwise, including when the country is null.
            if (bank.New || bank.ID == 0)
                bankAddress = bank.BankJurAddress.Name;
            else
            {
                bankAddress = (bank.Country != null) && (bank.Country.ID == 643)
                                  ? REnvironment.Current.SystemPreferences.AddressManager
                                        .GetObjectFullAddressByTemplate(3, bank)
                                  : REnvironment.Current.SystemPreferences.AddressManager
                                       .GetObjectFullAddressByTemplate(4, bank);
            }

            return bankAddress;
        }


        //14.11.2011 автоматическое заполнение кор. счета

        /// <summary> Вычисляет default correspondent agree. </summary>
        public void CalculateDefaultCorrespondentAgree()
        {
                // The adapter receives the direction, the amount's currency and the recipient bank
                // department ID (0 when none) and returns the correspondent account agreement ID
                // stored on the remittance.
                var ba = new RGetBankCoraccountAdapter();
                ba.DIRT = (decimal)Direction;
                ba.CURC = Sum.Currency.ID;
                ba.FilialID = RecipientBankDepartment != null ? RecipientBankDepartment.ID : 0;
                ba.Execute();
                    BankCorrespondentAgreeID = ba.CorAccountID;
        }


        /// <summary>   Подготавливает объект к сохранению. </summary>
        private void PrepareToSave()
        {

            // Copies the payer contractor into the flat fields that are persisted; the agreement
            // ID becomes null, not 0, when no agreement is set.
            PayerFIO = Payer.Denomination;
            PayerINN = Payer.INN;
            PayerKPP = Payer.KPP;
            DebitAccount = Payer.Acc;
            PayerAddress = Payer.Address;
            PayerCountry = Payer.Citizenship;
            PayerAgreeID = PayerAgree != null ? PayerAgree.ID : (decimal?) null;

            BankPayerBIC = Payer.Bank.BIK;
            BankPayerName = Payer.Bank.Name;
            BankPayerLoroAccount = Payer.Bank.LoroAccount;
            BankPayerSWIFT = Payer.Bank.SWIFT;
            BankPayerCountry = Payer.Bank.Country;
            // Bank addresses are stored as text produced by GetBankAddress, so a bank loaded later
            // gets its address rebuilt from this text by CreateBankAddress.
            BankPayerAddress = GetBankAddress(Payer.Bank);

            // Same copy for the recipient side.
            RecipientFIO = Recipient.Denomination;
            RecipientINN = Recipient.INN;
            RecipientKPP = Recipient.KPP;
            CreditAccount = Recipient.Acc;
            RecipientAddress = Recipient.Address;
            RecipientCountry = Recipient.Citizenship;
            RecipientAgreeID = RecipientAgree != null ? RecipientAgree.ID : (decimal?) null;

            BankRecipientBIC = Recipient.Bank.BIK;
            BankRecipientName = Recipient.Bank.Name;
            BankRecipientLoroAccount = Recipient.Bank.LoroAccount;
            BankRecipientSWIFT = Recipient.Bank.SWIFT;
            BankRecipientCountry = Recipient.Bank.Country;
            BankRecipientAddress = GetBankAddress(Recipient.Bank);

            // The intermediary is read through its getter, so it is built from the stored fields
            // if no one touched it, and its values round-trip unchanged.
            BankIntermediaryID = Intermediary.Bank.ID != 0 ? Intermediary.Bank.ID : (decimal?)null;
            BankIntermediaryName = Intermediary.Bank.Name;
            BankRecipientLoroAccountInBankIntermediary = Intermediary.Bank.LoroAccount;
            BankIntermediarySWIFT = Intermediary.Bank.SWIFT;
            BankIntermediaryCountry = Intermediary.Bank.Country;
            BankIntermediaryAddress = GetBankAddress(Intermediary.Bank);

            // One stored type and one pair of birth fields serve both sides: for an input
            // remittance they hold the payer's values, otherwise the recipient's. LoadPayer,
            // LoadRecipient and the two type helpers read them back with the same rule.
            RecipientType = IsInputRemittance ? Payer.Type : Recipient.Type;

            PayerBithDate = IsInputRemittance ? Payer.Bith : Recipient.Bith;
            PayerBithPlace = IsInputRemittance ? Payer.BithPlace : Recipient.BithPlace;
        }

        //------------------------------------------------------------------------------------------
        //--> Need to Save

        /// <summary>   Требуется ли сохранение. </summary>
        ///
        /// <value>
        /// True if need to save, false if not.
        /// </value>
        public override bool NeedToSave
        {
            get
            {
                // PrepareToSave runs first so that edits made through Payer, Recipient and
                // Intermediary are already in the flat fields when base.NeedToSave is evaluated.
                PrepareToSave();

                // Any of the related objects needing a save makes the whole remittance need one.
                bool needSpec = SpecialPayment.NeedToSave;
                return (base.NeedToSave || 
                    ((NeedCreateClientSourceDoc && ClientSourceDoc.NeedToSave) ||                     
                    needSpec ||                    
                    (PayerClient != null && PayerClient.NeedToSave) ||
                    (RecipientClient != null && RecipientClient.NeedToSave)));
            }
        }
        #endregion

        #region --> Загрузка, Сохранение, Удаление

        /// <summary>   Загрузка плательщика. </summary>
        private void LoadPayer()
        {
            // Always builds a new contractor from the flat fields, replacing any cached one.
            payer = new RCommonRemittanceContractor();
            payer.Denomination = PayerFIO;
            payer.Type = getPayerType();
            payer.INN = PayerINN;
            payer.KPP = PayerKPP;
            payer.Acc = DebitAccount;
            payer.Address = PayerAddress;
            payer.Citizenship = PayerCountry;

            // Birth data is the payer's only for an input remittance; otherwise those stored
            // fields belong to the recipient and the payer's are blanked.
            if (IsInputRemittance)
            {
                payer.Bith = PayerBithDate;
                payer.BithPlace = PayerBithPlace;
            }
            else
            {
                payer.Bith = null;
                payer.BithPlace = string.Empty;
            }

            payer.Bank.BIK = BankPayerBIC;
            payer.Bank.Name = BankPayerName;
            payer.Bank.LoroAccount = BankPayerLoroAccount;
            payer.Bank.SWIFT = BankPayerSWIFT;
            payer.Bank.Country = BankPayerCountry;
            payer.CreateBankAddress(BankPayerCountry, BankPayerAddress);

            // When a payer client ID is stored, a missing DBST type falls back to 613 and is
            // written back into DBST before the factory loads the agent object.
            if (DCOD.HasValue)
            {
                DBST = DBST.HasValue ? DBST : 613;
                payer.Agent = RBusinessObjectFactory.Current.GetObject(DCOD.Value, DBST.Value);
            }                  
        }

        /// <summary>   Загрузка получателя. </summary>
        private void LoadRecipient()
        {
            // Same reconstruction for the recipient, with the birth-data rule reversed.
            recipient = new RCommonRemittanceContractor();
            recipient.Denomination = RecipientFIO;
            recipient.Type = getRecipientType();
            recipient.INN = RecipientINN;
            recipient.KPP = RecipientKPP;
            recipient.Acc = CreditAccount;
            recipient.Address = RecipientAddress;
            recipient.Citizenship = RecipientCountry;

            if (!IsInputRemittance)
            {
                recipient.Bith = PayerBithDate;
                recipient.BithPlace = PayerBithPlace;
            }
            else
            {
                recipient.Bith = null;
                recipient.BithPlace = string.Empty;
            }

            recipient.Bank.BIK = BankRecipientBIC;
            recipient.Bank.Name = BankRecipientName;
            recipient.Bank.LoroAccount = BankRecipientLoroAccount;
            recipient.Bank.SWIFT = BankRecipientSWIFT;
            recipient.Bank.Country = BankRecipientCountry;
            recipient.CreateBankAddress(BankRecipientCountry, BankRecipientAddress);

            // Same client resolution as for the payer, using CCOD and CBST with the same 613
            // fallback.
            if (CCOD.HasValue)
            {
                CBST = CBST.HasValue ? CBST : 613;
                recipient.Agent = RBusinessObjectFactory.Current.GetObject(CCOD.Value, CBST.Value);
            }
        }


        /// <summary>   Загружает объект. </summary>
        ///
        /// <param name="pConnection">  The Irsave Provider. </param>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // Base load must run first, because LoadPayer and LoadRecipient read the flat fields
            // it fills.
            base.VirtLoad(pConnection);
            LoadPayer();
            LoadRecipient();

            // Snapshots the clients as loaded; VirtSave compares against these to find a client
            // that was replaced. For example, a document loaded with payer client 10 and saved
            // with client 12 deletes client 10.
            loadedPayerClient = PayerClient;
            loadedRecipientClient = RecipientClient;
        }


        /// <summary>   Сохраняет объект. </summary>
        ///
        /// <param name="pConnection">  The Irsave Provider. </param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The source document's client ID is captured before that document is saved, so the
            // comparisons below use the value it had before the save.
            decimal? docClientID = ClientSourceDoc.Client.ID;
            if (NeedCreateClientSourceDoc && ClientSourceDoc.NeedToSave)
            {
                ClientSourceDoc.ID = ID;
                ClientSourceDoc.Save(pConnection);
            }

            if (PayerClient != null)
            {
                // A payer client distinct from the source document's client is saved on its own;
                // one that matches takes its ID and type from the source document's client instead
                // of being saved twice.
                if (PayerClient.ID != docClientID)
                    PayerClient.Save(pConnection);
                else
                {
                    PayerClient.ID = ClientSourceDoc.Client.ID;
                    PayerClient.TypeID = ClientSourceDoc.Client.TypeID;
                }

                // The resulting client ID and type are stored in DCOD and DBST, which LoadPayer
                // uses to restore the agent; no client clears both.
                DCOD = PayerClient.ID;
                DBST = PayerClient.TypeID;
            }
            else
            {
                DCOD = null;
                DBST = null;
            }

            if (RecipientClient != null)
            {
                // Same rule for the recipient, stored in CCOD and CBST.
                if (docClientID != RecipientClient.ID)
                    RecipientClient.Save(pConnection);
                else
                {
                    RecipientClient.ID = ClientSourceDoc.Client.ID;
                    RecipientClient.TypeID = ClientSourceDoc.Client.TypeID;
                }

                CCOD = RecipientClient.ID;
                CBST = RecipientClient.TypeID;
            }
            else
            {
                CCOD = null;
                CBST = null;
            }

            // The base save runs after DCOD, DBST, CCOD and CBST are set so the stored client
            // references are included; the special-payment data is saved after it.
            base.VirtSave(pConnection);
            SpecialPayment.Save(pConnection);

            // Если клиент-плательщик, чужой для документа, то удаляем его.
            if (loadedPayerClient != null &&
                PayerClient != null && PayerClient.ID != loadedPayerClient.ID)
            {
                loadedPayerClient.Delete(pConnection);
            }

            // Если клиент-получатель, чужой для документа, то удаляем его.
            if (loadedRecipientClient != null &&
                RecipientClient != null && RecipientClient.ID != loadedRecipientClient.ID)
            {
                loadedRecipientClient.Delete(pConnection);
            }
        }


        /// <summary>   Удаляет объект. </summary>
        ///
        /// <param name="provider"> The provider. </param>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Related records are deleted before the remittance itself, which the base deletes
            // last.
            if (NeedCreateClientSourceDoc)
                ClientSourceDoc.Delete(provider);

            //Delete spec info
            SpecialPayment.Delete(provider);

            // Both historical clients attached to the document are deleted with it.
            if (PayerClient != null)
                PayerClient.Delete(provider);

            if (RecipientClient != null)
                RecipientClient.Delete(provider);

            base.VirtDelete(provider);
        }

        #endregion
    }
}
