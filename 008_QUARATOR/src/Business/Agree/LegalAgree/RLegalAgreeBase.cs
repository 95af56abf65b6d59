/*
 * Represents a legal-entity agreement whose responsible officers, signature documents and
 * account-operation trusts come from active entries in ObjectLinkCollection, filtered by fixed
 * typical-link member IDs. Each of these lists is built lazily on first read as a working copy
 * plus an initial snapshot. VirtSave compares the two to mark removed links deleted or, for
 * officers and documents, to add links for new members. Payment settings, external payment details
 * and kinds of payment are also created or loaded lazily and saved in VirtSave before
 * base.VirtSave. SaveVirtualTables clears and rewrites their virtual tables after the base call.
 */
using System;
using System.Linq;
using QUARATOR.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Address;
using QUARATOR.Business.Address.Services;
using QUARATOR.Agree.Services;

using QUARATOR.Collection;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Base for the concrete legal agreement classes. Instances from the parameterless and bool
    /// constructors get the JuridicalAgreementRKO type, while the loading constructors leave the
    /// type to the base or to the type_ID argument.
    /// </summary>
    public class RLegalAgreeBase : RBaseAgree
    {
        /// <summary>
        /// Инициализация нового экземпляра класса RLegalAgreeBase
        /// </summary>
        public RLegalAgreeBase() : base()
        {
            SetTypeID(RObjectStandardTypes.JuridicalAgreementRKO);
        }

        /// <summary>
        /// Инициализация нового экземпляра класса RLegalAgreeBase
        /// </summary>
        /// <param name="isNew">признак нового объекта</param>
        public RLegalAgreeBase(bool isNew)
            : base (isNew)
        {
            SetTypeID(RObjectStandardTypes.JuridicalAgreementRKO);
        }

        /// <summary>
        /// Инициализация нового экземпляра класса RLegalAgreeBase
        /// </summary>
        /// <param name="ID">идентификатор загружаемого объекта</param>
        public RLegalAgreeBase(decimal ID) : 
            base(ID)
        {
        }

        /// <summary>
        /// Инициализация нового экземпляра класса RLegalAgreeBase
        /// </summary>
        /// <param name="ID">идентификатор загружаемого объекта</param>
        /// <param name="type_ID">Тип загружаемого договора</param>
        public RLegalAgreeBase(decimal ID, long type_ID)
            : base(ID,type_ID)
        {
        }



        /// <summary>
        /// Typical-link member ID for sign-document links. It keeps its default 0 until
        /// pr_getLegalSignDocsFromLink assigns 353, and VirtSave reads it to fetch the member for
        /// new links.
        /// </summary>
        private decimal d_legalSignDocumentLinkID;

        /// <summary>
        /// Typical-link member ID for account-operation trust links. It is assigned 374 by
        /// pr_getAccOperationTrustLinks, read by VirtSave, and is 0 until that loader runs.
        /// </summary>
        private decimal d_accountOperationsTrustLinkID;


        /// <summary>
        /// Member ID that filters officer links on load and is also the member VirtSave uses to
        /// create new officer links. It is virtual so that derived agreements can use a different
        /// member.
        /// </summary>
        protected virtual decimal d_responseOfficerLinkID
        {
            get { return 393; }
        }

        /// <summary>
        /// Snapshot of the officers linked when Users was first read; VirtSave compares Users
        /// against it to tell kept, removed and added officers apart.
        /// </summary>
        private RUsers col_initialUsers;
        private RUsers col_users;
        /// <summary>
        /// Editable officer list, filled from links on first read; later reads return the same
        /// collection, including any changes callers made.
        /// </summary>
        public RUsers Users
        {
            get
            {
                if (col_users == null)
                {
                    pr_getUsersFromLink();
                }
                return col_users;
            }
        }

        /// <summary>
        /// Заполнение копии коллекции сотрудников из связей с договором 
        /// </summary>
        private void pr_getUsersFromLink()
        {
            // Both lists are recreated together, and each matching user is added to both, so the
            // snapshot starts equal to the working copy.
            col_users = new RUsers();
            col_initialUsers = new RUsers();

            // If the typical link is not found, both lists stay empty rather than null.
            ITypicalLink objOfficerTypicalLink = RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID(StandardTypicalLink.RESPONSIBLE_OFFICER_OF_CREDIT_INSTITUTE);

            if (objOfficerTypicalLink != null)
            {
                // Only active links under the responsible-officer typical link whose member is
                // d_responseOfficerLinkID are taken. With the default 393, links under other
                // members of the same typical link are ignored.
                RObjectLinkCollection objOfficerLinksCollection = new RObjectLinkCollection(ObjectLinkCollection.Where(entry => entry.TypicalLinkMember.TypicalLink.ID == objOfficerTypicalLink.ID
                     && entry.ApplicationState == RTypicalLinkMemberState.Active &&
                     entry.TypicalLinkMember.ID == d_responseOfficerLinkID));
                foreach(RObjectLink intEntry in objOfficerLinksCollection)
                {
                    RUser user = intEntry.Member as RUser;
                    // Members that are not RUser, and users whose type is not legalAccount, are
                    // skipped and never enter either list.
                    if (user != null && user.UserType == RUserType.legalAccount)
                    {
                        col_initialUsers.Add(user);
                        col_users.Add(user);
                    }
                }
            }  
        }

        /// <summary>
        /// Snapshot and working list of signature documents, built together in the same way as the
        /// officer lists.
        /// </summary>
        private RLegalSigDocumentsCollection lst_initialLegalSignDocuments;
        private RLegalSigDocumentsCollection lst_legalSignDocuments;
        public RLegalSigDocumentsCollection LegalSignDocuments
        {
            get
            {
                if(lst_legalSignDocuments == null)
                    pr_getLegalSignDocsFromLink();
                return lst_legalSignDocuments;
            }
        }

        private void pr_getLegalSignDocsFromLink()
        {
            lst_legalSignDocuments = new RLegalSigDocumentsCollection();
            lst_initialLegalSignDocuments = new RLegalSigDocumentsCollection();

            ITypicalLink objLegalSignDocumentTypicalLink = RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID(StandardTypicalLink.LEGAL_SIGN_DOCUMENT_BINDING);
            // The member ID is assigned here rather than in a field initializer, so it only holds
            // 353 once this loader has run.
            d_legalSignDocumentLinkID = 353;
            if (objLegalSignDocumentTypicalLink != null)
            {
                RObjectLinkCollection objLegalSignDocsLinksCollection = new RObjectLinkCollection( 
                    ObjectLinkCollection.Where(entry => entry.TypicalLinkMember.TypicalLink.ID == objLegalSignDocumentTypicalLink.ID
                        && entry.ApplicationState == RTypicalLinkMemberState.Active &&
                        entry.TypicalLinkMember.ID == d_legalSignDocumentLinkID));
                foreach (RObjectLink intEntry in objLegalSignDocsLinksCollection)
                {
                    RLegalSignDocument legalSignDoc = intEntry.Member as RLegalSignDocument;
                    if (legalSignDoc != null)
                    {
                        // Each document is flagged as existing and loaded before it is added, so
                        // both lists hold the loaded instance.
                        legalSignDoc.New = false;
                        legalSignDoc.Load();
                        lst_legalSignDocuments.Add(legalSignDoc);
                        lst_initialLegalSignDocuments.Add(legalSignDoc);
                    }
                }
            }
        }

        /// <summary>
        /// Snapshot and working list of trust documents for account operations. Unlike officers and
        /// documents, only removals from this list are written back in VirtSave.
        /// </summary>
        private RLegalTrustCollection lst_initialAccOperTrusts;
        private RLegalTrustCollection lst_accOperTrusts;
        public RLegalTrustCollection AccountOperationsTrusts
        {
            get
            {
                if(lst_accOperTrusts == null)
                    pr_getAccOperationTrustLinks();
                return lst_accOperTrusts;
            }
        }

        private void pr_getAccOperationTrustLinks()
        {

            lst_accOperTrusts = new RLegalTrustCollection();
            lst_initialAccOperTrusts = new RLegalTrustCollection();
            
            ITypicalLink objAccTrustTypicalLink = RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID(StandardTypicalLink.WARRANT_AGREES); //trust
            d_accountOperationsTrustLinkID = 374;
            if (objAccTrustTypicalLink != null)
            {
                RObjectLinkCollection objAccOperTrustLinksCollection = new RObjectLinkCollection(
                    ObjectLinkCollection.Where(entry => entry.TypicalLinkMember.TypicalLink.ID == objAccTrustTypicalLink.ID
                        && entry.ApplicationState == RTypicalLinkMemberState.Active &&
                        entry.TypicalLinkMember.ID == d_accountOperationsTrustLinkID));
                foreach (RObjectLink intEntry in objAccOperTrustLinksCollection)
                {
                    // A member that is already an IDocument is used as is. Otherwise it is fetched
                    // from the factory by its ID and TypeID, and skipped if that object is not an
                    // IDocument either.
                    IDocument legalTrust = intEntry.Member as IDocument;
                    if (legalTrust != null)
                    {
                        lst_accOperTrusts.Add(legalTrust);
                        lst_initialAccOperTrusts.Add(legalTrust);
                    }
                    else
                    {
                        IObject obj = REnvironment.Current.BusinessObjectFactory.GetObject(intEntry.Member.ID, intEntry.Member.TypeID);
                        legalTrust = obj as IDocument;
                        if (legalTrust != null)
                        {
                            lst_accOperTrusts.Add(legalTrust);
                            lst_initialAccOperTrusts.Add(legalTrust);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Backing field for PaymentSettings. It is public, so callers can read or replace it
        /// without going through the lazy creation in the property.
        /// </summary>
        public RPaymentSettingsLegalAgree paymentSettings;

        /// <summary>
        /// Параметры внешнего платежа
        /// </summary>
        public RPaymentSettingsLegalAgree PaymentSettings
        {
            get
            {
                if (paymentSettings == null)
                {
                    // Settings exist only when the product has special conditions whose value is
                    // neither 0 nor 3. Otherwise the field stays null and the check repeats on
                    // every read. Example: value 1 on a new agreement yields new settings, while
                    // value 3 yields null.
                    if (BankProduct.SpecialConditions != null && (decimal)BankProduct.SpecialConditions.Value != 0 &&
                        (decimal)BankProduct.SpecialConditions.Value != 3)
                    {
                        if (New)
                        {
                            paymentSettings = new RPaymentSettingsLegalAgree(true);
                        }
                        else
                        {
                            // A saved agreement loads settings keyed by its own ID. If no row
                            // exists, RDBNotFoundException is caught and a new settings object is
                            // used instead; VirtSave later gives that object the agreement ID.
                            try
                            {
                                paymentSettings = new RPaymentSettingsLegalAgree(ID);
                                paymentSettings.Load();
                            }
                            catch (RDBNotFoundException)
                            {
                                paymentSettings = new RPaymentSettingsLegalAgree(true);
                            }
                        }
                    }
                }
                return paymentSettings;
            }
            set
            {
                paymentSettings = value;
                NotifyPropertyChanged("PaymentSettings");
            }
        }

        /// <summary>
        /// Loaded template collection, which also acts as a flag: once it is set, the search below
        /// never runs again for this instance.
        /// </summary>
        private IExternalPaymentTemplateCollection objExternalPaymentDetailsCollection;
        private IExternalPaymentTemplate objExternalPaymentDetails;

        /// <summary>
        /// Параметры внешнего платежа
        /// </summary>
        public IExternalPaymentTemplate ExternalPaymentDetails
        {
            get
            {
                this.CheckLoad();
                // The lookup needs a saved agreement (ID > 0) and a non-zero special condition;
                // unlike PaymentSettings, value 3 is accepted here. If any part fails, the current
                // field value is returned, which is null unless it was set.
                if (objExternalPaymentDetailsCollection == null && ID > 0 && BankProduct.SpecialConditions != null && (decimal)BankProduct.SpecialConditions.Value != 0)
                {
                    objExternalPaymentDetailsCollection = RBusinessObjectFactory.Current.CreateObject(typeof(IExternalPaymentTemplateCollection)) as IExternalPaymentTemplateCollection;
                    objExternalPaymentDetailsCollection.Owner = this;
                    objExternalPaymentDetailsCollection.Load();
                    foreach (IExternalPaymentTemplate el in objExternalPaymentDetailsCollection)
                    {
                        // The first template in application state 1 whose destination type is
                        // AGREE_PAYMENT_PARAMETERS is chosen, and later matches are ignored.
                        if (el.State == el.MetadataObject.ApplicationStates.FindByApplicationStateID(1) && el.DestinationTypeItem.StringID == "AGREE_PAYMENT_PARAMETERS")
                        {
                            objExternalPaymentDetails = el;
                            break;
                        }
                    }
                    // When no such template exists, a new one is built from the agreement. Its ID
                    // is the agreement ID, and the recipient INN and KPP come from the owner cast
                    // to ILegal.
                    if (objExternalPaymentDetails == null)
                    {
                        objExternalPaymentDetails = RBusinessObjectFactory.Current.CreateObject(typeof(IExternalPaymentTemplate)) as IExternalPaymentTemplate;
                        objExternalPaymentDetails.New = true;
                        objExternalPaymentDetails.ID = ID;
                        objExternalPaymentDetails.Owner = this;
                        objExternalPaymentDetails.DestinationTypeItem = new RStandardCollectionItem(1, "AGREE_PAYMENT_PARAMETERS", "109H", "Настройка параметров внешнего платежа по договору");
                        objExternalPaymentDetails.RecipientType = new RStandardCollectionItem(2, "", "", "Юридическое лицо");
                        objExternalPaymentDetails.Name = "Параметры внешнего платёжа по договору " + ID;
                        objExternalPaymentDetails.RecipientINN = ((ILegal)Owner).INN;
                        objExternalPaymentDetails.RecipientKPP = ((ILegal)Owner).CodeOfRegistration;
                        var specCond = BankProduct.SpecialConditions;
                        // Since the outer check already excludes null and 0, only value 3 reaches
                        // SetEngNames(true) here. Every other value leaves the choice of English
                        // names to the currency test.
                        if (specCond == null || (decimal)specCond.Value == 0 || (decimal)specCond.Value == 3)
                        {
                            SetEngNames(true);
                        }
                        else
                        {
                            SetEngNames(false);
                        }


                    }
                }
                return objExternalPaymentDetails;
            }
            set
            {
                objExternalPaymentDetails = value;
                RaisePropertyChanged("ExternalPaymentDetails");
            }
        }


        /// <summary>
        /// Public backing field for KindOfLegalPaymentCollection, set directly by the property
        /// setter.
        /// </summary>
        public RKindOfLegalPaymentCollection kindOfLegalPaymentCollection;

        public RKindOfLegalPaymentCollection KindOfLegalPaymentCollection
        {
            get
            {

                // Created on first read with this agreement as owner. It is loaded only for a
                // saved agreement (ID > 0), so a new agreement starts with an empty collection.
                if (kindOfLegalPaymentCollection == null)
                {
                    kindOfLegalPaymentCollection = new RKindOfLegalPaymentCollection(this);
                    if (ID > 0)
                    {
                        kindOfLegalPaymentCollection.Load();
                    }
                }
                return kindOfLegalPaymentCollection;
            }
            set
            {
                kindOfLegalPaymentCollection = value;
                NotifyPropertyChanged("KindOfLegalPaymentCollection");
            }
        }



        /// <summary>
        /// Вид нетипового соглашения
        /// </summary>
        public IStandardCollectionItem NonTradeOperation
        {
            get
            {
                // The stored code is looked up in the NonTradeOperations user collection; a null,
                // empty or whitespace code yields null without a lookup.
                if (!String.IsNullOrWhiteSpace(NonTradeOperationCode))
                {
                    return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NonTradeOperations).FindByID(NonTradeOperationCode);
                }
                return null;
            }
            set
            {
                // Setting null stores an empty string, which the getter then treats as no value.
                if (value != null)
                {
                    NonTradeOperationCode = value.StringID;
                }
                else
                {
                    NonTradeOperationCode = string.Empty;
                }
                NotifyPropertyChanged("NonTradeOperation");
            }
        }


        /// <summary>
        /// Sets the recipient name and address on the external payment template, and does nothing
        /// when no template has been found or created.
        /// </summary>
        private void SetEngNames(bool EngName)
        {
            if (objExternalPaymentDetails != null)
            {
                // English names are used when the agreement currency is not the resident currency
                // or when EngName is true. Example: resident currency with EngName false gives the
                // owner's Name and address template 6. A foreign currency gives InternationalName
                // (or the transliterated Name) and the transliterated address from template 15.
                if (AgreeCurrency != RCurrency.ResidentCurrency || EngName)
                {
                    // If InternationalName is null, the legal entity's name is transliterated
                    // instead.
                    objExternalPaymentDetails.RecipientName = ((ILegal)Owner).InternationalName ??
                                                              TransliterateName(
                                                                  ((ILegal)Owner).Name);
                    objExternalPaymentDetails.RecipientAddress = TransliterateName(
                        RAddress.GetObjectFullAddressByTemplate(15, (RLegal)Owner));
                }
                else
                {
                    objExternalPaymentDetails.RecipientName = ((ILegal)Owner).Name;
                    objExternalPaymentDetails.RecipientAddress = RAddress.GetObjectFullAddressByTemplate(6, (RLegal)Owner);
                }
            }
        }

        /// <summary>
        /// Runs the transliteration adapter on the given text and returns its TextEng output.
        /// </summary>
        private string TransliterateName(string transliteratStr)
        {
            RGetTransliteratedTextAdapter transliterateAdapter = new RGetTransliteratedTextAdapter(){TextRus = transliteratStr};
            transliterateAdapter.Execute();
            return transliterateAdapter.TextEng;
        }

        /// <summary>
        /// Сохранение объекта.
        /// </summary>
        /// <param name="pConnection">текущие параметры подключения к БД</param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Fetched once for the whole officer loop and passed to every new officer link.
            var officerLink = RBusinessObjectFactory.Current.GetObject(d_responseOfficerLinkID, typeof(RTypicalLinkMember)) as RTypicalLinkMember;

            // Reading Users here also fills col_initialUsers, so the inner loop never sees a null
            // snapshot.
            foreach (IUser intEntry in Users)
            {
                bool add = false;
                // A user counts as removed if it is flagged Deleted. The add flag marks a user
                // that is already in the snapshot and not removed, which needs no change.
                bool deleted = intEntry.Deleted;
                foreach (IUser intPair in col_initialUsers)
                {
                    if (intEntry.ID == intPair.ID)
                    {
                        if (intEntry.Deleted)
                        {
                            deleted = true;
                        }
                        else
                        {
                            add = true;
                        }
                    }
                }

                if (deleted)
                {
                    decimal id = intEntry.ID;
                    // The user's own Deleted flag is cleared, and the removal is moved onto its
                    // active links under typical link 192, which are flagged Deleted instead.
                    intEntry.Deleted = false;
                    var links = ObjectLinkCollection.Where(entry => entry.TypicalLinkMember.TypicalLink.ID == 192 &&
                                                                    entry.ApplicationState == RTypicalLinkMemberState.Active  &&
                                                                    entry.Member.ID == id);

                    foreach (var entry in links)
                    {
                        entry.Deleted = true;
                    }
                }
                else if (!deleted && !add)
                {
                    RObjectLink link = new RObjectLink();
                    link.Create(officerLink, this, new RTypicalLinkRole(), intEntry, new RTypicalLinkRole(), null, null, pConnection.ScriptState.User, String.Empty,
                        RTypicalLinkMemberState.Active);
                    ObjectLinkCollection.Add(link);
                }
            }


            {
                RTypicalLinkMember mdSignDocTypicalLinkMember = RBusinessObjectFactory.Current.GetObject(d_legalSignDocumentLinkID, typeof(RTypicalLinkMember)) as RTypicalLinkMember;
            
            // Reading LegalSignDocuments fills lst_initialLegalSignDocuments when needed, so the
            // inner loop compares against the snapshot taken at load.
            foreach (RLegalSignDocument intEntry in LegalSignDocuments)
            {
                bool add = false;
                // Here deleted starts false, so a document is removed only if it is in the
                // snapshot and flagged Deleted. Its active links under typical link 186 are then
                // flagged Deleted, and its own flag is cleared.
                bool deleted = false;
                foreach (RLegalSignDocument intPair in lst_initialLegalSignDocuments)
                {
                    if (intEntry.ID == intPair.ID)
                    {
                        if (intEntry.Deleted)
                        {
                            deleted = true;
                        }
                        else
                        {
                            add = true;
                        }
                    }
                }

                if (deleted)
                {
                    intEntry.Deleted = false;
                    decimal id = intEntry.ID;
                    var links = ObjectLinkCollection.Where(entry => entry.TypicalLinkMember.TypicalLink.ID == 186 &&
                                                                      entry.ApplicationState == RTypicalLinkMemberState.Active && entry.Member.ID == id);

                    foreach (var entry in links)
                    {
                        entry.Deleted = true;
                    }
                }
                else if (!deleted && !add)
                {
                    RObjectLink link = new RObjectLink();
                    link.Create(mdSignDocTypicalLinkMember, this, new RTypicalLinkRole(), intEntry, new RTypicalLinkRole(), null, null, pConnection.ScriptState.User, String.Empty,
                        RTypicalLinkMemberState.Active);
                    ObjectLinkCollection.Add(link);
                }
            }
            }

            {
                RTypicalLinkMember accOperationsTrustTypicalLinkMember = RBusinessObjectFactory.Current.GetObject(d_accountOperationsTrustLinkID, typeof(RTypicalLinkMember)) as RTypicalLinkMember;

                // Trusts are only checked for removal. A trust in the snapshot that is flagged
                // Deleted has its active links under typical link 11 flagged Deleted and its own
                // flag cleared; new trusts get no link here.
                foreach (IDocument intEntry in AccountOperationsTrusts)
                {
                    bool deleted = false;
                    foreach (IDocument intPair in lst_initialAccOperTrusts)
                    {
                        if (intEntry.ID == intPair.ID)
                        {
                            if (intEntry.Deleted)
                            {
                                deleted = true;
                            }
                        }
                    }

                    if (deleted)
                    {
                        intEntry.Deleted = false;
                        decimal id = intEntry.ID;
                        var links = ObjectLinkCollection.Where(entry => entry.TypicalLinkMember.TypicalLink.ID == 11 &&
                                                                        entry.ApplicationState == RTypicalLinkMemberState.Active && entry.Member.ID == id);

                        foreach (var entry in links)
                        {
                            entry.Deleted = true;
                        }
                    }
                }
            }

            // Reading PaymentSettings can itself create or load the settings. An ID of 0 is
            // replaced with the agreement ID before saving, matching the ID the getter loads by.
            if (PaymentSettings != null && PaymentSettings.NeedToSave)
            {
                if (paymentSettings.ID == 0)
                {
                    paymentSettings.ID = ID;
                }
                PaymentSettings.Save(pConnection);
            }

            // Reading ExternalPaymentDetails may run the template lookup or build a new template
            // before NeedToSave is checked.
            if (ExternalPaymentDetails != null && ExternalPaymentDetails.NeedToSave)
            {
                ExternalPaymentDetails.Save(pConnection);
            }

            // The kinds-of-payment collection is saved only when its Changed flag is set.
            if (KindOfLegalPaymentCollection != null && KindOfLegalPaymentCollection.Changed)
            {
                KindOfLegalPaymentCollection.Save(pConnection);
            }

            // The base save runs last, after the link collection and the dependent objects have
            // been updated.
            base.VirtSave(pConnection);
        }

        /// <summary>
        /// Calls the base first, then rewrites the virtual tables of the same three dependent
        /// objects under the same conditions VirtSave uses.
        /// </summary>
        public override void SaveVirtualTables(IScriptState scriptState)
        {
            base.SaveVirtualTables(scriptState);
            if (PaymentSettings != null && PaymentSettings.NeedToSave)
            {
                // The N57 table is cleared before the current settings are written to it.
                var service_n57_clear = new N57ClearVirtualService();
                service_n57_clear.Execute();

                var service_n57_save = new N57SaveVirtualService(PaymentSettings);
                service_n57_save.Execute();
            }

            if (ExternalPaymentDetails != null && ExternalPaymentDetails.NeedToSave)
            {
                // The N54 table is cleared and then rewritten from the current template.
                ExternalPaymentDetails.ClearVirtualTableN54();
                ExternalPaymentDetails.SaveVirtualTableN54();
            }

            if (KindOfLegalPaymentCollection != null && KindOfLegalPaymentCollection.Changed)
            {
                // For each kind of payment, rows for this agreement ID and that entry's PTYP are
                // cleared, then the entry is written. Example: two entries with different PTYP
                // values run two clear-and-save pairs.
                foreach (var entry in KindOfLegalPaymentCollection)
                {
                    var service_N62_clear = new N62ClearByPTYPVirtualService(ID, entry.PTYP);
                    service_N62_clear.Execute();

                    var service_N62_save = new N62SaveVirtualService(entry);
                    service_N62_save.Execute();
                }
            }
        }

        /// <summary>
        /// Проверяет, что договор (настройки, документы) нужно сохранить. 
        /// </summary>
        /// <value><c>true</c> if [need to save]; otherwise, <c>false</c>.</value>
        public override bool NeedToSave
        {
            get
            {
                // Besides the base check, any agreement with at least one officer or signature
                // document returns true, whether or not those lists changed; trusts are not
                // counted. Reading Users and LegalSignDocuments here also triggers their lazy
                // loads.
                bool isNeedToSave = base.NeedToSave;
                return isNeedToSave
                       || Users.Count > 0
                       || LegalSignDocuments.Count > 0;
            }
        }

    }
}
