/*
 * Models an international remittance paid from a client card. Payer and recipient are
 * RRemittanceContractor objects, and most base party and bank fields are routed onto them. Create
 * fills a new remittance from a client, card and bank operation, then builds an original credit
 * transaction for the card and one typed link joining the remittance to it. VirtSave, VirtDelete
 * and VirtLoad handle the remittance, the transaction and the link collection together. VirtLoad
 * finds the transaction again through the first loaded link. In save and delete, warning-only
 * errors from each step are gathered and rethrown as one exception at the end.
 */
namespace QUARATOR.Business.Payment
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QUARATOR.Business.Address;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Card;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Financial;
    using QUARATOR.Business.Money;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Common;
    using QUARATOR.Core;

    public class RVisaRemittance : RBaseValidatedRemittance
    {
        /// <summary>
        /// Payer, Recipient and Creator are loaded lazily through StdGet on first read, after
        /// CheckLoad.
        /// </summary>
        private RRemittanceContractor objPayer;
        private RRemittanceContractor objRecipient;
        /// <summary>
        /// Created once in Initialize with auto-loading off; only its name and SWIFT are routed to
        /// it here.
        /// </summary>
        private RBank objBankIntermediary;
        /// <summary>
        /// Starts as an empty object so the getter never returns null before Create replaces it or
        /// VirtLoad sets its ID.
        /// </summary>
        private ROriginalCreditTransaction objTransactionOC;
        /// <summary>
        /// Starts empty so LinkCollection can be read before Create or VirtLoad fills it.
        /// </summary>
        private RObjectLinkCollection objLinkCollection;
        private RUser objCreator;

        public RVisaRemittance()
        {
            Initialize();
        }

        private void Initialize()
        {
            // This type code is the owner type of the link collection and the source type of the
            // link that Create builds.
            TypeID = 0x26aL;
            objBankIntermediary = new RBank();
            objBankIntermediary.DisableAutoLoad = true;
            objLinkCollection = new RObjectLinkCollection();
            objTransactionOC = new ROriginalCreditTransaction();
        }

        /// <summary>
        /// Marks the object New, so VirtSave inserts the base record, and overwrites the ID, the
        /// transaction and the links of whatever was there before.
        /// </summary>
        public void Create(RClient p_objPayer, QUARATOR.Card.Model.Implementation.RCardBase p_objPayerCard, QUARATOR.Business.BankOperation.IBankOperation p_objBankOperation, RBank p_objBankPayer, RSum p_objRemitSumm, RSum p_objPayerFeeSumm, RWorkstation p_objWorkPlace, RUser p_objUser)
        {
            RTypicalLink link = new RTypicalLink();
            base.New = true;
            // Payer data is copied from the client. Acc becomes the card PAN, which the
            // DebitAccount override then reads.
            Payer.Bith = p_objPayer.BITH;
            Payer.AgreeID = new decimal?(p_objPayerCard.Agree.ID);
            Payer.BithPlace = p_objPayer.BithPlace;
            Payer.Citizenship = p_objPayer.Citizenship;
            Payer.LastName = p_objPayer.NAMF;
            Payer.FirstName = p_objPayer.NAMI;
            Payer.MiddleName = p_objPayer.NAMO;
            Payer.INN = p_objPayer.INN;
            Payer.Acc = p_objPayerCard.PAN;
            Payer.Bank = p_objBankPayer;
            Sum = p_objRemitSumm;
            PayerFeeSum = p_objPayerFeeSumm;
            // Type is taken only when the operation has exactly one document and is null
            // otherwise. The description, number and ID below always use the first document.
            Type = (p_objBankOperation.OperationDocuments.Count == 1) ? p_objBankOperation.OperationDocuments[0].TypicalOperationDocument : null;
            ApplicationStateID = 0;
            Direction = RemittanceDirection.International;
            // Date is set before SetAssignment runs, because SetAssignment casts this.Date to
            // DateTime when a default template exists.
            Date = p_objBankOperation.OperDate;
            CreateDate = p_objBankOperation.CreateDate;
            AccountingTransactionDate = new DateTime?(p_objBankOperation.OperDate);
            PhaseID = new decimal?((decimal) p_objBankOperation.CurrentPhaseNumber);
            Description = SetAssignment(p_objBankOperation.OperationDocuments[0].TypicalOperationDocument);
            Number = GenerateNumber(p_objBankOperation.OperationDocuments[0].TypicalOperationDocument);
            Creator = p_objUser;
            // The remittance takes the first operation document's ID, and the link below is built
            // from that ID.
            base.ID = p_objBankOperation.OperationDocuments[0].ID;
            // The transaction is created before the link because the link needs its TypeID and ID.
            objTransactionOC = new ROriginalCreditTransaction(true);
            objTransactionOC.Create(p_objWorkPlace, p_objPayerCard.PAN, p_objRemitSumm);
            // Loads the typical link with ID 149M, whose GetLink supplies the link added below.
            link.ID = 149M;
            link.Load();
            objLinkCollection = new RObjectLinkCollection();
            // Both IDs and the user ID are cast to int. Fractional parts are dropped, and a
            // decimal outside int range throws OverflowException.
            LinkCollection.Add(link.GetLink((int) TypeID, (decimal) ((int) base.ID), (int) objTransactionOC.TypeID, (decimal) ((int) objTransactionOC.ID), null, null, (decimal) ((int) p_objUser.ID), string.Empty, 1));
            // The owner is set to this remittance's ID and TypeID, which is the same owner
            // VirtLoad sets before loading the links.
            LinkCollection.Owner = new RObject(base.ID, TypeID);
        }

        public RRemittanceContractor Payer
        {
            get
            {
                // Once a contractor is cached, later reads return it without calling StdGet again.
                CheckLoad();
                if (objPayer == null)
                {
                    objPayer = (RRemittanceContractor) base.StdGet(objPayer, "Payer");
                }
                return this.objPayer;
            }
            set
            {
                objPayer = value;
                NotifyPropertyChanged("Payer");
            }
        }

        /// <summary>
        /// This and the following protected overrides route the base remittance's payer data to the
        /// Payer contractor and its bank. A write through either path therefore reaches the same
        /// object.
        /// </summary>
        protected override DateTime? PayerBithDate
        {
            get
            {
                return this.Payer.Bith;
            }
            set
            {
                this.Payer.Bith = value;
            }
        }

        protected override decimal? PayerAgreeID
        {
            get
            {
                return this.Payer.AgreeID;
            }
            set
            {
                this.Payer.AgreeID = value;
            }
        }

        protected override string PayerBithPlace
        {
            get
            {
                return this.Payer.BithPlace;
            }
            set
            {
                this.Payer.BithPlace = value;
            }
        }

        protected override QUARATOR.Business.Address.ICountry PayerCountry
        {
            get
            {
                return this.Payer.Citizenship;
            }
            set
            {
                this.Payer.Citizenship = value;
            }
        }

        /// <summary>
        /// The getter joins the name parts with '^' and the setter parses them. Setting "A^B^C"
        /// reads back as "A^B^C", while setting "A" changes only the last name.
        /// </summary>
        public override string PayerFIO
        {
            get
            {
                return this.Payer.GetDenomination();
            }
            set
            {
                this.Payer.ParseFIO(value);
            }
        }

        public override string PayerINN
        {
            get
            {
                return this.Payer.INN;
            }
            set
            {
                this.Payer.INN = value;
            }
        }

        protected override string PayerAddress
        {
            get
            {
                return this.Payer.Address;
            }
            set
            {
                this.Payer.Address = value;
            }
        }

        protected override string DebitAccount
        {
            get
            {
                return this.Payer.Acc;
            }
            set
            {
                this.Payer.Acc = value;
            }
        }

        /// <summary>
        /// Replaces the whole bank object on the payer, so the BankPayer overrides below then read
        /// the new bank.
        /// </summary>
        public RBank BankPayer
        {
            get
            {
                return this.Payer.Bank;
            }
            set
            {
                this.Payer.Bank = value;
                NotifyPropertyChanged("Recipient");
            }
        }

        protected override string BankPayerBIC
        {
            get
            {
                return this.Payer.Bank.BIK;
            }
            set
            {
                this.Payer.Bank.BIK = value;
            }
        }

        protected override string BankPayerLoroAccount
        {
            get
            {
                return this.Payer.Bank.LoroAccount;
            }
            set
            {
                this.Payer.Bank.LoroAccount = value;
            }
        }

        protected override string BankPayerName
        {
            get
            {
                return this.Payer.Bank.Name;
            }
            set
            {
                this.Payer.Bank.Name = value;
            }
        }

        protected override string BankPayerSWIFT
        {
            get
            {
                return this.Payer.Bank.SWIFT;
            }
            set
            {
                this.Payer.Bank.SWIFT = value;
            }
        }

        protected override string BankPayerAddress
        {
            // Unlike the other bank fields, the address stays in base storage rather than on the
            // bank object, and a null value reads as the empty string.
            get
            {
                if (base.BankPayerAddress == null)
                {
                    return string.Empty;
                }
                return base.BankPayerAddress;
            }
            set
            {
                base.BankPayerAddress = value;
            }
        }

        public RRemittanceContractor Recipient
        {
            get
            {
                CheckLoad();
                // Loaded lazily in the same way as Payer.
                if (objRecipient == null)
                {
                    objRecipient = (RRemittanceContractor) base.StdGet(objRecipient, "Recipient");
                }
                return this.objRecipient;
            }
            set
            {
                objRecipient = value;
                NotifyPropertyChanged("Recipient");
            }
        }

        protected override QUARATOR.Business.Address.ICountry RecipientCountry
        {
            get
            {
                return this.Recipient.Citizenship;
            }
            set
            {
                this.Recipient.Citizenship = value;
            }
        }

        /// <summary>
        /// Uses the same '^' form as PayerFIO, applied to the recipient's name parts.
        /// </summary>
        public override string RecipientFIO
        {
            get
            {
                return this.Recipient.GetDenomination();
            }
            set
            {
                this.Recipient.ParseFIO(value);
            }
        }

        public override string RecipientINN
        {
            get
            {
                return this.Recipient.INN;
            }
            set
            {
                this.Recipient.INN = value;
            }
        }

        protected override string RecipientAddress
        {
            get
            {
                return this.Recipient.Address;
            }
            set
            {
                this.Recipient.Address = value;
            }
        }

        protected override RemittanceRecipientType RecipientType
        {
            get
            {
                return this.Recipient.Type;
            }
            set
            {
                this.Recipient.Type = value;
            }
        }

        /// <summary>
        /// This is the recipient's Acc, which VirtSave requires to be something other than the
        /// empty string.
        /// </summary>
        protected override string CreditAccount
        {
            get
            {
                return this.Recipient.Acc;
            }
            set
            {
                this.Recipient.Acc = value;
            }
        }

        protected override string BankRecipientBIC
        {
            get
            {
                return this.Recipient.Bank.BIK;
            }
            set
            {
                this.Recipient.Bank.BIK = value;
            }
        }

        protected override string BankRecipientLoroAccount
        {
            get
            {
                return this.Recipient.Bank.LoroAccount;
            }
            set
            {
                this.Recipient.Bank.LoroAccount = value;
            }
        }

        protected override string BankRecipientName
        {
            get
            {
                return this.Recipient.Bank.Name;
            }
            set
            {
                this.Recipient.Bank.Name = value;
            }
        }

        protected override string BankRecipientSWIFT
        {
            get
            {
                return this.Recipient.Bank.SWIFT;
            }
            set
            {
                this.Recipient.Bank.SWIFT = value;
            }
        }

        protected override string BankRecipientAddress
        {
            get
            {
                if (base.BankRecipientAddress == null)
                {
                    return string.Empty;
                }
                return base.BankRecipientAddress;
            }
            set
            {
                base.BankRecipientAddress = value;
            }
        }

        /// <summary>
        /// Name and SWIFT go to the intermediary bank from Initialize; its address stays in base
        /// storage like the other bank addresses.
        /// </summary>
        protected override string BankIntermediaryName
        {
            get
            {
                return this.objBankIntermediary.Name;
            }
            set
            {
                this.objBankIntermediary.Name = value;
            }
        }

        protected override string BankIntermediarySWIFT
        {
            get
            {
                return this.objBankIntermediary.SWIFT;
            }
            set
            {
                this.objBankIntermediary.SWIFT = value;
            }
        }

        protected override string BankIntermediaryAddress
        {
            get
            {
                if (base.BankIntermediaryAddress == null)
                {
                    return string.Empty;
                }
                return base.BankIntermediaryAddress;
            }
            set
            {
                base.BankIntermediaryAddress = value;
            }
        }

        /// <summary>
        /// Read-only. Create replaces the object, and VirtLoad sets its ID from the first link.
        /// </summary>
        public ROriginalCreditTransaction TransactionOriginalCredit
        {
            get
            {
                return this.objTransactionOC;
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            RErrorCollection c = new RErrorCollection();
            // This check runs before anything is written: an Acc equal to the empty string aborts
            // the save with RRecipientCardNotSetRGeneralException.
            if (Recipient.Acc == string.Empty)
            {
                throw new RRecipientCardNotSetRGeneralException();
            }
            // The base record is written only for new or changed remittances, while the
            // transaction and the links are saved on every call.
            if (base.New || base.Changed)
            {
                try
                {
                    base.VirtSave(pConnection);
                }
                catch (RGeneralException exception)
                {
                    // Warning-only errors are kept and the next step runs. Any other error
                    // rethrows at once, and the steps after it do not run.
                    if (!exception.ErrorCollection.ContainsOnlyWarnings)
                    {
                        throw exception;
                    }
                    c.AddRange(exception.ErrorCollection);
                }
            }
            // The transaction is saved after the base record and before the links that refer to
            // it.
            try
            {
                TransactionOriginalCredit.Save(pConnection);
            }
            catch (RGeneralException exception)
            {
                if (!exception.ErrorCollection.ContainsOnlyWarnings)
                {
                    throw exception;
                }
                c.AddRange(exception.ErrorCollection);
            }
            try
            {
                LinkCollection.Save(pConnection);
            }
            catch (RGeneralException exception)
            {
                if (!exception.ErrorCollection.ContainsOnlyWarnings)
                {
                    throw exception;
                }
                c.AddRange(exception.ErrorCollection);
            }
            // A save that produced only warnings still ends in an RGeneralException carrying all
            // of them. Callers check ContainsOnlyWarnings to tell that apart from a failure.
            if (c.Count > 0)
            {
                throw new RGeneralException(c);
            }
        }

        /// <summary>
        /// Runs in the reverse order of save: transaction first, then links, then the base record,
        /// collecting warnings the same way.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            RErrorCollection c = new RErrorCollection();
            try
            {
                TransactionOriginalCredit.Delete(pConnection);
            }
            catch (RGeneralException exception)
            {
                if (!exception.ErrorCollection.ContainsOnlyWarnings)
                {
                    throw exception;
                }
                c.AddRange(exception.ErrorCollection);
            }
            try
            {
                RemoveLinks(pConnection);
            }
            catch (RGeneralException exception)
            {
                if (!exception.ErrorCollection.ContainsOnlyWarnings)
                {
                    throw exception;
                }
                c.AddRange(exception.ErrorCollection);
            }
            try
            {
                base.VirtDelete(pConnection);
            }
            catch (RGeneralException exception)
            {
                if (!exception.ErrorCollection.ContainsOnlyWarnings)
                {
                    throw exception;
                }
                c.AddRange(exception.ErrorCollection);
            }
            if (c.Count > 0)
            {
                throw new RGeneralException(c);
            }
        }

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            RErrorCollection c = new RErrorCollection();
            // The base load runs outside any try, so any error from it, warnings included,
            // propagates before the links are touched.
            base.VirtLoad(pConnection);
            try
            {
                // The owner is set before Load, matching what Create set, so the collection loads
                // this remittance's links.
                LinkCollection.Owner = new RObject(base.ID, TypeID);
                LinkCollection.Load();
            }
            catch (RGeneralException exception)
            {
                if (!exception.ErrorCollection.ContainsOnlyWarnings)
                {
                    throw exception;
                }
                c.AddRange(exception.ErrorCollection);
            }
            try
            {
                // Create added a single link pointing at the transaction, so the first link's
                // member gives the transaction's ID. Only the ID is set here.
                TransactionOriginalCredit.ID = LinkCollection[0].Member.ID;
            }
            catch (RGeneralException exception)
            {
                if (!exception.ErrorCollection.ContainsOnlyWarnings)
                {
                    throw exception;
                }
                c.AddRange(exception.ErrorCollection);
            }
        }

        /// <summary>
        /// Returns the interpreted value of the first assignment template when the document is not
        /// Empty, has templates, and its first template is marked default; otherwise it returns the
        /// empty string. The &amp;&amp; order checks the count before indexing. The template is
        /// interpreted at this.Date with an empty dictionary.
        /// </summary>
        private string SetAssignment(ITypicalOperationDocument p_objTypicalOperDoc)
        {
            if (((p_objTypicalOperDoc != RTypicalOperationDocument.Empty) && (p_objTypicalOperDoc.AssignmentCollection.Count<QUARATOR.Business.Financial.IAssignmentTemplate>() > 0)) && p_objTypicalOperDoc.AssignmentCollection[0].IsDefault)
            {
                return p_objTypicalOperDoc.AssignmentCollection[0].Interpret((DateTime) this.Date, new Dictionary<string, string>()).Value;
            }
            return string.Empty;
        }

        public RObjectLinkCollection LinkCollection
        {
            get
            {
                return this.objLinkCollection;
            }
        }

        /// <summary>
        /// Deletes each link in index order through the given provider. The first exception stops
        /// the loop, and VirtDelete catches it.
        /// </summary>
        public void RemoveLinks(IRSaveProvider pConnection)
        {
            for (int i = 0; i < LinkCollection.Count; i++)
            {
                LinkCollection[i].Delete(pConnection);
            }
        }

        public RUser Creator
        {
            get
            {
                CheckLoad();
                if (objCreator == null)
                {
                    objCreator = (RUser) base.StdGet(objCreator, "Creator");
                }
                return this.objCreator;
            }
            set
            {
                objCreator = value;
            }
        }

        /// <summary>
        /// The getter reads Creator.ID. The setter writes into the existing Creator's ID instead of
        /// replacing Creator, and a null value throws InvalidOperationException from
        /// Nullable.Value.
        /// </summary>
        protected override decimal? CreatorID
        {
            get
            {
                return new decimal?(Creator.ID);
            }
            set
            {
                Creator.ID = value.Value;
            }
        }
    }
}
