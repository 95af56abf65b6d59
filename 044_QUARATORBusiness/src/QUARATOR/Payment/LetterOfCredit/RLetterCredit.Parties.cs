/*
 * Maps the payer and recipient sides of a letter of credit onto its stored fields and keeps the
 * related objects in private fields once loaded. Getters load lazily through
 * RBusinessObjectFactory from the stored IDs, and setters write the IDs back and call
 * NotifyPropertyChanged for the bound screens. A side's individual and legal slots share one pair
 * of ID fields (DCOD/DBST or CCOD/CBST). The side's type decides which getter loads from that
 * pair, so the type should be set before the side is read. Banks are looked up on every read and
 * are not held in fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Payment.LetterOfCredit
{
    /// <summary>
    /// Аккредитив: the payer (D* fields) and the recipient (C* fields), the banks, the flags and
    /// the state-change marks that the letter of credit screens read and set. A side is an
    /// individual (RHistoricalClient) or a legal entity (RHistoricalLegal) by its type (DDTP,
    /// CDTP); its client snapshot is kept in DCOD/DBST (CCOD/CBST), its document in DHTD (CHTD),
    /// its agreement, account and account number in DAID, DACC, DACN (CAID, CACC, CACN).
    /// Members whose column the code does not name (the legal agents, the client flags, the
    /// letter's own flags, the trusts and the confirm and close marks) are kept on the object.
    /// </summary>
    public partial class RLetterCredit
    {
        /// <summary>
        /// Loaded side objects. A null field means "not loaded yet", so the getters try to fill it
        /// from the stored IDs again on each read while it stays null.
        /// </summary>
        private RHistoricalClient _payerIndividual;
        private RHistoricalLegal _payerLegal;
        private RBaseAgree _payerAgree;
        private RAccount _payerAccount;
        private RHistoricalClient _recipIndividual;
        private RHistoricalLegal _recipLegal;
        private RBaseAgree _recipAgree;
        private RAccount _recipAccount;
        private RHistoricalClient _payerLegalAgent;
        private RHistoricalClient _recipLegalAgent;
        /// <summary>
        /// Null means not chosen yet. PayerIsClient and RecipIsClient then fall back on TypeID.
        /// </summary>
        private bool? _payerIsClient;
        private bool? _recipIsClient;
        private bool _isIrrevocable;
        private bool _isUnCovered;
        private bool _isPartPay;
        private INamedValue _reasonClose;
        private RSum _bankRemuneration;
        private ObservableCollection<RLetterCreditTrust> _payerTrustCollection;
        private ObservableCollection<RLetterCreditTrust> _recipTrustCollection;

        /// <summary>
        /// Категории качества.
        /// </summary>
        public static RStandardCollection QcList
        {
            // Fetched from RStandardCollectionPull on every access; nothing is held on the
            // instance.
            get { return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.LoanQualityCategories); }
        }

        #region Плательщик

        public EClientType PayerType
        {
            // DDTP holds the numeric value of EClientType and is cast back through int. When DDTP
            // is empty, the payer counts as an individual.
            get { return DDTP.HasValue ? (EClientType)(int)DDTP.Value : EClientType.IndividualPerson; }
            set
            {
                // The !DDTP.HasValue test makes an explicit IndividualPerson get stored even
                // though the getter already reports it as the default. For example, with DDTP null
                // and value IndividualPerson, PayerType equals value but DDTP is still written.
                // After that, setting the same value does nothing and raises no notification.
                // Changing the type does not clear DCOD/DBST or the loaded side objects.
                if (PayerType != value || !DDTP.HasValue)
                {
                    DDTP = (int)value;
                    NotifyPropertyChanged(() => PayerType);
                }
            }
        }

        /// <summary>
        /// Плательщик - клиент банка. Until set, it follows the type: the payer of an internal or
        /// an outgoing letter is a client.
        /// </summary>
        public bool PayerIsClient
        {
            // Any assignment pins the value, even one equal to the default, so later changes of
            // TypeID no longer affect it.
            get { return _payerIsClient ?? (TypeID == (long)ETypeLeterCredit.Internal || TypeID == (long)ETypeLeterCredit.Outgoing); }
            set
            {
                _payerIsClient = value;
                NotifyPropertyChanged(() => PayerIsClient);
            }
        }

        public RHistoricalClient PayerIndividual
        {
            get
            {
                // Loads only while the type is IndividualPerson; for a legal payer, only an
                // explicitly set object is returned. LoadSide gives null when DCOD or DBST is
                // missing.
                if (_payerIndividual == null && PayerType == EClientType.IndividualPerson)
                {
                    _payerIndividual = LoadSide<RHistoricalClient>(DCOD, DBST);
                }
                return _payerIndividual;
            }
            set
            {
                _payerIndividual = value;
                // Both slots write DCOD/DBST. A null assignment clears the IDs only when the legal
                // slot is empty. For example, with _payerLegal set, PayerIndividual = null leaves
                // DCOD holding the legal entity's ID.
                if (value != null || _payerLegal == null)
                {
                    DCOD = value == null ? null : (decimal?)value.ID;
                    DBST = value == null ? null : (decimal?)value.TypeID;
                }
                NotifyPropertyChanged(() => PayerIndividual);
                // PayerIndividualClient is derived from this property, so its change is announced
                // too.
                NotifyPropertyChanged(() => PayerIndividualClient);
            }
        }

        public RHistoricalLegal PayerLegal
        {
            get
            {
                if (_payerLegal == null && PayerType == EClientType.LegalPerson)
                {
                    _payerLegal = LoadSide<RHistoricalLegal>(DCOD, DBST);
                }
                return _payerLegal;
            }
            set
            {
                _payerLegal = value;
                if (value != null || _payerIndividual == null)
                {
                    DCOD = value == null ? null : (decimal?)value.ID;
                    DBST = value == null ? null : (decimal?)value.TypeID;
                }
                NotifyPropertyChanged(() => PayerLegal);
                NotifyPropertyChanged(() => PayerLegalClient);
            }
        }

        /// <summary>
        /// The client the payer snapshot is taken from.
        /// </summary>
        public RClient PayerIndividualClient
        {
            get { return PayerIndividual == null ? null : PayerIndividual.Client; }
            // Turns the chosen client into its historical snapshot by ID, then goes through
            // PayerIndividual's setter so DCOD/DBST are written and both notifications are raised.
            set { PayerIndividual = value == null ? null : RHistoricalClient.GetHistoricalClient(value.ID); }
        }

        public RLegal PayerLegalClient
        {
            get { return PayerLegal == null ? null : PayerLegal.Legal; }
            set { PayerLegal = value == null ? null : RHistoricalLegal.GetHistoricalLegal(value.ID); }
        }

        public RHistoricalClient PayerLegalAgent
        {
            get { return _payerLegalAgent; }
            set
            {
                _payerLegalAgent = value;
                NotifyPropertyChanged(() => PayerLegalAgent);
            }
        }

        /// <summary>
        /// Документ плательщика (DHTD), one of the payer's documents.
        /// </summary>
        public RHistoricalClientIdentDoc PayerIndividualSelectedIdentDoc
        {
            // Looks up DHTD among the current payer individual's documents. If DHTD names a
            // document the current payer lacks, the result is null while DHTD keeps its value.
            get { return FindIdentDoc(PayerIndividual, DHTD); }
            set
            {
                // Writes only DHTD. It does not check that the document belongs to
                // PayerIndividual.
                DHTD = value == null ? null : (decimal?)value.ID;
                NotifyPropertyChanged(() => PayerIndividualSelectedIdentDoc);
            }
        }

        public RBaseAgree PayerAgree
        {
            get
            {
                // Loaded once from DAID and then kept. Setting null clears both the field and
                // DAID, so the getter does not reload the old agreement.
                if (_payerAgree == null && DAID.HasValue)
                {
                    _payerAgree = RBusinessObjectFactory.Current.GetObject<RBaseAgree>(DAID.Value);
                }
                return _payerAgree;
            }
            set
            {
                _payerAgree = value;
                DAID = value == null ? null : (decimal?)value.ID;
                NotifyPropertyChanged(() => PayerAgree);
            }
        }

        public RAccount PayerAccount
        {
            get
            {
                if (_payerAccount == null && DACC.HasValue)
                {
                    _payerAccount = RBusinessObjectFactory.Current.GetObject<RAccount>(DACC.Value);
                }
                return _payerAccount;
            }
            set
            {
                _payerAccount = value;
                DACC = value == null ? null : (decimal?)value.ID;
                NotifyPropertyChanged(() => PayerAccount);
            }
        }

        public string PayerAccNum
        {
            // DACN is free text, separate from PayerAccount. Setting PayerAccount does not change
            // it.
            get { return DACN; }
            set
            {
                DACN = value;
                NotifyPropertyChanged(() => PayerAccNum);
            }
        }

        /// <summary>
        /// Доверенности плательщика.
        /// </summary>
        public ObservableCollection<RLetterCreditTrust> PayerTrustCollection
        {
            // Created empty on first read and never filled from stored data here. With no setter,
            // the same instance is kept for the object's lifetime, so bindings to it stay valid.
            get { return _payerTrustCollection ?? (_payerTrustCollection = new ObservableCollection<RLetterCreditTrust>()); }
        }

        #endregion

        #region Получатель

        public EClientType RecipType
        {
            // Mirrors PayerType over CDTP. An empty CDTP again means an individual.
            get { return CDTP.HasValue ? (EClientType)(int)CDTP.Value : EClientType.IndividualPerson; }
            set
            {
                if (RecipType != value || !CDTP.HasValue)
                {
                    CDTP = (int)value;
                    NotifyPropertyChanged(() => RecipType);
                }
            }
        }

        /// <summary>
        /// Получатель - клиент банка. Until set, it follows the type: the recipient of an
        /// internal or an incoming letter is a client.
        /// </summary>
        public bool RecipIsClient
        {
            // Differs from the payer default by Incoming in place of Outgoing. For example, for an
            // Outgoing letter the payer defaults to a client and the recipient does not.
            get { return _recipIsClient ?? (TypeID == (long)ETypeLeterCredit.Internal || TypeID == (long)ETypeLeterCredit.Incoming); }
            set
            {
                _recipIsClient = value;
                NotifyPropertyChanged(() => RecipIsClient);
            }
        }

        public RHistoricalClient RecipIndividual
        {
            get
            {
                // Loads only for an individual recipient. LoadSide returns null when CCOD or CBST
                // is missing.
                if (_recipIndividual == null && RecipType == EClientType.IndividualPerson)
                {
                    _recipIndividual = LoadSide<RHistoricalClient>(CCOD, CBST);
                }
                return _recipIndividual;
            }
            set
            {
                _recipIndividual = value;
                // Shares CCOD/CBST with RecipLegal. A null assignment leaves the legal recipient's
                // IDs in place when one is set.
                if (value != null || _recipLegal == null)
                {
                    CCOD = value == null ? null : (decimal?)value.ID;
                    CBST = value == null ? null : (decimal?)value.TypeID;
                }
                NotifyPropertyChanged(() => RecipIndividual);
                NotifyPropertyChanged(() => RecipIndividualClient);
            }
        }

        public RHistoricalLegal RecipLegal
        {
            get
            {
                if (_recipLegal == null && RecipType == EClientType.LegalPerson)
                {
                    _recipLegal = LoadSide<RHistoricalLegal>(CCOD, CBST);
                }
                return _recipLegal;
            }
            set
            {
                _recipLegal = value;
                // Same sharing rule from the legal side: clearing the legal recipient keeps
                // CCOD/CBST while an individual recipient is set.
                if (value != null || _recipIndividual == null)
                {
                    CCOD = value == null ? null : (decimal?)value.ID;
                    CBST = value == null ? null : (decimal?)value.TypeID;
                }
                NotifyPropertyChanged(() => RecipLegal);
                NotifyPropertyChanged(() => RecipLegalClient);
            }
        }

        public RClient RecipIndividualClient
        {
            get { return RecipIndividual == null ? null : RecipIndividual.Client; }
            // Goes through RecipIndividual's setter, so CCOD/CBST and both notifications follow.
            set { RecipIndividual = value == null ? null : RHistoricalClient.GetHistoricalClient(value.ID); }
        }

        public RLegal RecipLegalClient
        {
            get { return RecipLegal == null ? null : RecipLegal.Legal; }
            set { RecipLegal = value == null ? null : RHistoricalLegal.GetHistoricalLegal(value.ID); }
        }

        public RHistoricalClient RecipLegalAgent
        {
            get { return _recipLegalAgent; }
            set
            {
                _recipLegalAgent = value;
                NotifyPropertyChanged(() => RecipLegalAgent);
            }
        }

        public RHistoricalClientIdentDoc RecipIndividualSelectedIdentDoc
        {
            // Null when there is no recipient individual, no CHTD, or no matching document.
            get { return FindIdentDoc(RecipIndividual, CHTD); }
            set
            {
                CHTD = value == null ? null : (decimal?)value.ID;
                NotifyPropertyChanged(() => RecipIndividualSelectedIdentDoc);
            }
        }

        public RBaseAgree RecipAgree
        {
            get
            {
                // Loaded once from CAID and then kept. Assigning null clears CAID as well, so the
                // getter does not reload it.
                if (_recipAgree == null && CAID.HasValue)
                {
                    _recipAgree = RBusinessObjectFactory.Current.GetObject<RBaseAgree>(CAID.Value);
                }
                return _recipAgree;
            }
            set
            {
                _recipAgree = value;
                CAID = value == null ? null : (decimal?)value.ID;
                NotifyPropertyChanged(() => RecipAgree);
            }
        }

        public RAccount RecipAccount
        {
            get
            {
                if (_recipAccount == null && CACC.HasValue)
                {
                    // Loaded once from CACC and then kept. It is unrelated to RecipAccNum, which
                    // reads CACN.
                    _recipAccount = RBusinessObjectFactory.Current.GetObject<RAccount>(CACC.Value);
                }
                return _recipAccount;
            }
            set
            {
                _recipAccount = value;
                CACC = value == null ? null : (decimal?)value.ID;
                NotifyPropertyChanged(() => RecipAccount);
            }
        }

        public string RecipAccNum
        {
            get { return CACN; }
            set
            {
                CACN = value;
                NotifyPropertyChanged(() => RecipAccNum);
            }
        }

        public ObservableCollection<RLetterCreditTrust> RecipTrustCollection
        {
            // Created empty on first access, like PayerTrustCollection.
            get { return _recipTrustCollection ?? (_recipTrustCollection = new ObservableCollection<RLetterCreditTrust>()); }
        }

        #endregion

        #region Банки

        /// <summary>
        /// Банк-эмитент (банк плательщика).
        /// </summary>
        public IBank EmitBank
        {
            // Asks the factory on every read. The setter writes only DBID and raises no change
            // notification, unlike the side properties.
            get { return DBID.HasValue ? RBusinessObjectFactory.Current.GetObject<IBank>(DBID.Value) : null; }
            set { DBID = value == null ? null : (decimal?)value.ID; }
        }

        /// <summary>
        /// Исполняющий банк.
        /// </summary>
        public IBank ExecBank
        {
            get { return PBID.HasValue ? RBusinessObjectFactory.Current.GetObject<IBank>(PBID.Value) : null; }
            set { PBID = value == null ? null : (decimal?)value.ID; }
        }

        /// <summary>
        /// Банк получателя.
        /// </summary>
        public IBank BeneBank
        {
            get { return CBID.HasValue ? RBusinessObjectFactory.Current.GetObject<IBank>(CBID.Value) : null; }
            set { CBID = value == null ? null : (decimal?)value.ID; }
        }

        /// <summary>
        /// Подразделение регистрации.
        /// </summary>
        public decimal? DepartRegID
        {
            // Another name for OWID, with no notification.
            get { return OWID; }
            set { OWID = value; }
        }

        #endregion

        #region Признаки и отметки

        /// <summary>
        /// Безотзывный.
        /// </summary>
        public bool IsIrrevocable
        {
            get { return _isIrrevocable; }
            set
            {
                _isIrrevocable = value;
                NotifyPropertyChanged(() => IsIrrevocable);
            }
        }

        /// <summary>
        /// Непокрытый.
        /// </summary>
        public bool IsUnCovered
        {
            get { return _isUnCovered; }
            set
            {
                _isUnCovered = value;
                NotifyPropertyChanged(() => IsUnCovered);
            }
        }

        /// <summary>
        /// Частичная оплата.
        /// </summary>
        public bool IsPartPay
        {
            get { return _isPartPay; }
            set
            {
                _isPartPay = value;
                NotifyPropertyChanged(() => IsPartPay);
            }
        }

        /// <summary>
        /// Plain auto-properties. Assigning them raises no change notification.
        /// </summary>
        public DateTime? DateConfirm { get; set; }

        public decimal? OperConfirmID { get; set; }

        public DateTime? DateExecClose { get; set; }

        public decimal? OperExecCloseID { get; set; }

        /// <summary>
        /// Причины закрытия: the possible values of the type's "ReasonClose" attribute.
        /// </summary>
        public INamedValue[] ReasonCloseList
        {
            get
            {
                // Read from the type's metadata on each call. A missing attribute, or one without
                // possible values, yields an empty array rather than null.
                IAttribute attr = MetadataObject.Attributes.FindByAnyName("ReasonClose");
                return attr != null && attr.HasPossibleValues ? attr.PossibleValues.ToArray() : new INamedValue[0];
            }
        }

        public INamedValue ReasonClose
        {
            get { return _reasonClose; }
            set
            {
                _reasonClose = value;
                NotifyPropertyChanged(() => ReasonClose);
            }
        }

        /// <summary>
        /// Вознаграждение банка (BNRM), in the currency of the letter.
        /// </summary>
        public RSum BankRemuneration
        {
            get
            {
                // Built once from CURC and BNRM, with an empty BNRM taken as 0. For example, CURC
                // set and BNRM null give a zero sum in that currency. Without CURC the result is
                // null and building is retried on the next read. Later changes to BNRM or CURC do
                // not reach an already built sum.
                if (_bankRemuneration == null && CURC.HasValue)
                {
                    _bankRemuneration = new RSum(RBusinessObjectFactory.Current.GetObject<ICurrency>(CURC.Value), BNRM ?? 0);
                }
                return _bankRemuneration;
            }
        }

        /// <summary>
        /// Сумма вознаграждения по тарифу, calculated by LC.LC_CalcRemSumm for the operation and
        /// phase of the script.
        /// </summary>
        public decimal CalcTarifSum(IScriptState scriptState)
        {
            // The service gets the script's OPID and PHID, then TypeID, ID and TypeID again. The
            // provider comes from SaveProviderPool and is disposed by the using block. The result
            // is read from the service after the connection is closed.
            RCalcRemSumm service = new RCalcRemSumm(scriptState.OPID, scriptState.PHID, TypeID, ID, TypeID);
            using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                service.Execute(connection);
            }
            return service.RemunerationSumm;
        }

        #endregion

        private static T LoadSide<T>(decimal? id, decimal? typeID) where T : class
        {
            // Both the object ID and its type ID are needed for the factory lookup.
            if (!id.HasValue || !typeID.HasValue)
                return null;
            // The as-cast returns null when the loaded object is not a T. For example, this
            // happens when DBST names a legal type but T is RHistoricalClient.
            return RBusinessObjectFactory.Current.GetObject(id.Value, typeID.Value) as T;
        }

        private static RHistoricalClientIdentDoc FindIdentDoc(RHistoricalClient owner, decimal? docID)
        {
            // A missing owner, document ID or document list yields null.
            if (owner == null || !docID.HasValue || owner.IdentDocs == null)
                return null;
            // Takes the first document whose ID equals docID; duplicates beyond it are ignored.
            return owner.IdentDocs.FirstOrDefault(doc => doc.ID == docID.Value);
        }
    }
}
