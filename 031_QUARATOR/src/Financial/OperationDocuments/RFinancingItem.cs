/*
 * Maps one row of table T59, found by its own ID and the owning operation document's ID, onto an
 * item that belongs to an RTypicalOperationDocument and takes its edit mode, variables, account
 * list and cash-symbol collections from that owner. Most settings are plain string, number and
 * flag properties whose setters raise a notification for the property and for "Changed". Seven of
 * the strings hold the numeric ID of a condition tree, and matching RTreeProvider properties build
 * those trees lazily from that ID. Loading fills the properties from a data row or from XML.
 * Saving first saves each tree that exists, writes its new ID back into the matching string, and
 * only then runs SaveWireAdapter on the item.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using System.Xml;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Statement.AccountingTransactions;
using QUARATOR.Business.Statement.AnaliticalAccounts;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Money;
using QUARATOR.Money.Execution;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.ConditionTree;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// One posting line of an operation document, kept inside the owner's FinItemCollection; most
    /// members read data through _baseDocument, so they expect it to be set.
    /// </summary>
    public class RFinancingItem : RBaseViewObject
    {
        #region Const и поля - RFinancingItem

        /// <summary>
        /// Selects the item by its own ID (t59asid) and by the owning document's ID (t59idtp), so
        /// the same item ID under another owner is not matched; the parameters are filled in
        /// VirtLoad(IRSaveProvider).
        /// </summary>
        private static string sSQL = "Select * from T59 where t59asid=:ID and t59idtp=:BaseID";

        /// <summary>
        /// Owning document, set by the one-argument constructor; TestName, the seven trees,
        /// DebAccount, CrAccount, VirtLoad(IRSaveProvider) and VirtSave all dereference it.
        /// </summary>
        internal RTypicalOperationDocument _baseDocument;

        #endregion Const и поля - RFinancingItem

        #region Поля ввода - RFinancingItem

        #region Name

        /// <summary>
        /// Stored in the base class rather than in a field of this class; the Comment setter and
        /// VirtLoad also write base.Name directly, which skips the validation done here.
        /// </summary>
        [RSavedProperty("", "Name")]
        public string Name
        {
            get
            {
                // Runs the base class's load check before the stored name is returned, so reading
                // Name is not a plain field read.
                CheckLoad();
                return base.Name;
            }
            set
            {
                // The value is stored before TestName runs, because TestName reads it back through
                // base.Name and Name.
                base.Name = value;
                TestName();
                NotifyPropertyChanged("Name");
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Validates Name in two steps: a generic field check against the owner's collection,
        /// skipped while that collection is loading, and a rule in edit mode that a name must not
        /// be purely numeric.
        /// </summary>
        private void TestName()
        {
            // Skipped during a bulk load of the owner's collection, so items are not checked
            // against a collection that is still being filled.
            if (!_baseDocument.FinItemCollection.IsLoading)
                TestField("Name", _baseDocument.FinItemCollection, true, 30, false);

            // The digits-only rule applies only in edit mode and only to a non-empty name; an
            // empty name leaves any earlier "only d" error in place.
            if (ForEdit && !string.IsNullOrEmpty(base.Name))
            {
                var nameError = base["Name"];
                decimal parsedName;
                // decimal.TryParse uses the current culture with number style Number, so for
                // example "123", " 42 " and "-4.5" (with '.' as the separator) count as numeric
                // and get the error, while "12a" clears it.
                if (decimal.TryParse(Name, out parsedName))
                {
                    // The error is registered under the key "only d" so that the else branch can
                    // remove exactly this error when the name becomes valid again; the message
                    // says that an account name cannot consist only of digits.
                    AddError("Name", "only d", true, "Имя счета не может состоять только из цифр");
                }
                else
                {
                    RemoveError("Name", "only d");
                }
            }
        }

        #endregion Name

        #region AcciuntngDocumentID

        /// <summary>
        /// ID of the accounting transaction document this item uses; a value above zero is needed
        /// before AccountingTransactionDocument and the three string-domain trees can be built.
        /// </summary>
        private decimal _acciuntngDocumentId;

        [RSavedProperty("", "AcciuntngDocumentID")]
        public decimal AcciuntngDocumentID
        {
            get { return _acciuntngDocumentId; }
            set
            {
                _acciuntngDocumentId = value;
                // Drops the cached document so that the next read of AccountingTransactionDocument
                // fetches the one for the new ID.
                _accountingTransactionDocument = null;

                NotifyPropertyChanged("AccountingTransactionDocument");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion AcciuntngDocumentID

        #region AccountingTransactionDocument

        private RTypicalAccountingTransactionDocument _accountingTransactionDocument;

        [RSavedProperty("", "AccountingTransactionDocument")]
        public RTypicalAccountingTransactionDocument AccountingTransactionDocument
        {
            // Fetches the document once through the business object factory and caches it; with an
            // ID of zero or less it returns null and nothing is fetched.
            get
            {
                if (_accountingTransactionDocument == null && AcciuntngDocumentID > 0)
                {
                    _accountingTransactionDocument = RBusinessObjectFactory.Current.GetObject(AcciuntngDocumentID, RObjectStandardTypes.TypicalAccountingTransactionDocument) as RTypicalAccountingTransactionDocument;
                    // A load failure is only written to the debug protocol, so the getter still
                    // returns the object, unloaded, instead of throwing.
                    if (!_accountingTransactionDocument.IsLoaded)
                        try
                        {
                            _accountingTransactionDocument.Load();
                        }
                        catch (Exception ex)
                        {
                            REnvironment.Current.Protocol.PutDebugMessage(ex.ToString());
                        }
                }
                return _accountingTransactionDocument;
            }
        }

        #endregion AccountingTransactionDocument

        #region CreditAccount

        private string _creditAccount;

        [RSavedProperty("", "CreditAccount")]
        public string CreditAccount
        {
            get { return _creditAccount; }
            set
            {
                _creditAccount = value;
                // Clears the cached CrAccount lookup so that it is searched again by the new name.
                _crAcc = null;
                NotifyPropertyChanged("CreditAccount");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion CreditAccount

        #region CreditSummType

        private string creditSummType;

        [RSavedProperty("", "CreditSummType")]
        public string CreditSummType
        {
            get { return creditSummType; }
            set
            {
                creditSummType = value;
                NotifyPropertyChanged("CreditSummType");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion CreditSummType

        #region DebitAccount

        private string debitAccount;

        [RSavedProperty("", "DebitAccount")]
        public string DebitAccount
        {
            get { return debitAccount; }
            set
            {
                debitAccount = value;
                // Clears the cached DebAccount lookup so that it is searched again by the new
                // name.
                _debAcc = null;
                NotifyPropertyChanged("DebitAccount");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion DebitAccount

        #region DebitSummType

        private string debitSummType;

        [RSavedProperty("", "DebitSummType")]
        public string DebitSummType
        {
            get { return debitSummType; }
            set
            {
                debitSummType = value;
                NotifyPropertyChanged("DebitSummType");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion DebitSummType

        #region Assignment

        private string _assignment;

        [RSavedProperty("", "Assignment")]
        public string Assignment
        {
            get { return _assignment; }
            set
            {
                _assignment = value;
                // Parses the new value into the tree ID that AssignmentTree uses; an
                // AssignmentTree that already exists is not rebuilt with it.
                setAssigment();
                NotifyPropertyChanged("Assignment");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion Assignment

        #region SvodAssignment

        private string _svodAssignment;

        [RSavedProperty("", "SvodAssignment")]
        public string SvodAssignment
        {
            get { return _svodAssignment; }
            set
            {
                _svodAssignment = value;
                // Keeps _svodAssigmentTreeId in step with the string; it has effect only before
                // SvodAssignmentTree is first built.
                setSvodAssigment();

                NotifyPropertyChanged("SvodAssignment");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion SvodAssignment

        #region EconomicContent

        private string economicContent;

        [RSavedProperty("", "EconomicContent")]
        public string EconomicContent
        {
            get { return economicContent; }
            set
            {
                economicContent = value;
                // Keeps _econAssigmentTreeId in step with the string; it has effect only before
                // EconAssignmentTree is first built.
                setEconAssigment();

                NotifyPropertyChanged("EconomicContent");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion EconomicContent

        #region ValueDate

        private string valueDate;

        [RSavedProperty("", "ValueDate")]
        public string ValueDate
        {
            get { return valueDate; }
            set
            {
                valueDate = value;
                NotifyPropertyChanged("ValueDate");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion ValueDate

        #region ConversionRateSummaType

        private string conversionRateSummaType;

        [RSavedProperty("", "ConversionRateSummaType")]
        public string ConversionRateSummaType
        {
            get { return conversionRateSummaType; }
            set
            {
                conversionRateSummaType = value;
                NotifyPropertyChanged("ConversionRateSummaType");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion ConversionRateSummaType

        #region DocumentFlags

        /// <summary>
        /// The next five fields are the parts of the DocumentFlags string and are read and written
        /// only through madeFlag and setFlag or through their own properties.
        /// </summary>
        private bool _needUnloading;

        private bool _needConvolution;

        private bool _needPrint;

        private RSettlementAgentMetod _settlementAgentMetod;

        private bool _formOnTheLastPass;

        /// <summary>
        /// A compact persisted form of the five flag fields, built on every read and split back
        /// into the fields on every write, so no separate string is stored.
        /// </summary>
        [RSavedProperty("", "DocumentFlags")]
        public string DocumentFlags
        {
            get { return madeFlag(); }
            set
            {
                setFlag(value);
                NotifyPropertyChanged("DocumentFlags");
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Builds one character per part, in this order: unloading, convolution, print, settlement
        /// method as its integer value, last-pass flag. For example, unloading and print true,
        /// method value 2 and last-pass false give "10120".
        /// </summary>
        private string madeFlag()
        {
            // The settlement method is appended as a number, so the string keeps its
            // five-character layout only while that value is a single digit, which setFlag relies
            // on when it reads position 3.
            return (_needUnloading ? 1 : 0).ToString() + (_needConvolution ? 1 : 0).ToString()
                   + (_needPrint ? 1 : 0).ToString() + (int)SettlementAgentMetod + (_formOnTheLastPass ? 1 : 0);

        }
        /// <summary>
        /// Reverses madeFlag, with each position read only when the string is long enough: "101"
        /// sets only the first three flags and leaves the method and last-pass flag as they were,
        /// and an empty string changes nothing.
        /// </summary>
        private void setFlag(string flags)
        {
            if (flags.Length > 2)
            {
                // Assigns through the properties rather than the fields, so each part raises its
                // own notifications; only the character '1' means true.
                NeedUnloading = flags[0] == '1';
                NeedConvolution = flags[1] == '1';
                NeedPrint = flags[2] == '1';
            }
            if (flags.Length > 3)
            {
                // Enum.Parse takes a digit as the numeric value of the enum, so "3" yields value 3
                // even if no member has that value; a character that is neither a digit nor a
                // member name throws.
                SettlementAgentMetod = (RSettlementAgentMetod)Enum.Parse(typeof(RSettlementAgentMetod), flags[3].ToString());
            }
            if (flags.Length > 4)
            {
                FormOnTheLastPass = flags[4] == '1';
            }
        }

        public bool NeedUnloading
        {
            get { return _needUnloading; }
            set
            {
                _needUnloading = value;
                NotifyPropertyChanged("DocumentFlags");
                NotifyPropertyChanged("NeedUnloading");
                NotifyPropertyChanged("Changed");
            }
        }

        public bool NeedConvolution
        {
            get { return _needConvolution; }
            set
            {
                _needConvolution = value;
                NotifyPropertyChanged("DocumentFlags");
                NotifyPropertyChanged("NeedConvolution");
                NotifyPropertyChanged("Changed");
            }
        }

        public bool NeedPrint
        {
            get { return _needPrint; }
            set
            {
                _needPrint = value;
                NotifyPropertyChanged("DocumentFlags");
                NotifyPropertyChanged("NeedPrint");
                NotifyPropertyChanged("Changed");
            }
        }

        public RSettlementAgentMetod SettlementAgentMetod
        {
            get { return _settlementAgentMetod; }
            set
            {
                _settlementAgentMetod = value;
                // Derives OwnerFlag from the method by writing the field directly; the OwnerFlag
                // setter would instead force the method to No or MainObject.
                ownerFlag = (_settlementAgentMetod != RSettlementAgentMetod.No);

                NotifyPropertyChanged("OwnerFlag");
                NotifyPropertyChanged("DocumentFlags");
                NotifyPropertyChanged("SettlementAgentMetod");
                NotifyPropertyChanged("Changed");
            }
        }

        public bool FormOnTheLastPass
        {
            get { return _formOnTheLastPass; }
            set
            {
                _formOnTheLastPass = value;
                NotifyPropertyChanged("DocumentFlags");
                NotifyPropertyChanged("FormOnTheLastPass");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion DocumentFlags

        #region SummFlag

        private RSummFlag _summFlag;

        /// <summary>
        /// Read from the database in VirtLoad straight into the field, so loading does not raise
        /// these notifications.
        /// </summary>
        [RSavedProperty("", "SummFlag")]
        public RSummFlag SummFlag
        {
            get { return _summFlag; }
            set
            {
                _summFlag = value;
                NotifyPropertyChanged("SummFlag");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion SummFlag

        #region Comment

        private string _comment;

        [RSavedProperty("", "Comment")]
        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                // Also replaces the base name, so the comment text becomes the item's Name without
                // going through TestName.
                base.Name = value;
                NotifyPropertyChanged("Comment");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion Comment

        #region DocumentNumber

        private int documentNumber;

        /// <summary>
        /// In VirtLoad the number is read with Convert.ToInt32, so the stored value must fit an
        /// int.
        /// </summary>
        [RSavedProperty("", "DocumentNumber")]
        public int DocumentNumber
        {
            get { return documentNumber; }
            set
            {
                documentNumber = value;
                NotifyPropertyChanged("DocumentNumber");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion DocumentNumber

        #region OwnerFlag

        private bool ownerFlag;

        [RSavedProperty("", "OwnerFlag")]
        public bool OwnerFlag
        {
            // Kept in step with SettlementAgentMetod: the method setter recomputes this flag and
            // this setter resets the method.
            get { return ownerFlag; }
            set
            {
                ownerFlag = value;
                // Writes the method field directly to avoid re-entering the SettlementAgentMetod
                // setter, which would recompute ownerFlag. Any method other than No and MainObject
                // is lost here: false gives No and true gives MainObject.
                if (!ownerFlag)
                {
                    _settlementAgentMetod = RSettlementAgentMetod.No;
                }
                else
                {
                    _settlementAgentMetod = RSettlementAgentMetod.MainObject;
                }

                NotifyPropertyChanged("SettlementAgentMetod");
                NotifyPropertyChanged("OwnerFlag");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion OwnerFlag

        #region UniqueNumber

        private decimal uniqueNumber;

        [RSavedProperty("", "UniqueNumber")]
        public decimal UniqueNumber
        {
            get { return uniqueNumber; }
            set
            {
                uniqueNumber = value;
                NotifyPropertyChanged("UniqueNumber");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion UniqueNumber

        #region KNFType

        private string kNFType;

        [RSavedProperty("", "KNFType")]
        public string KNFType
        {
            get { return kNFType; }
            set
            {
                kNFType = value;
                NotifyPropertyChanged("KNFType");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion KNFType

        #region PrintReportName

        private string documentFormCode;

        /// <summary>
        /// The C# name is DocumentFormCode, but the value is saved under the key "PrintReportName"
        /// and that is also the name its change notification uses.
        /// </summary>
        [RSavedProperty("", "PrintReportName")]
        public string DocumentFormCode
        {
            get { return documentFormCode; }
            set
            {
                documentFormCode = value;
                NotifyPropertyChanged("PrintReportName");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion PrintReportName

        #region DebitSymbolNationalCurrency

        private string _debitSymbolNationalCurrency;

        [RSavedProperty("", "DebitSymbolNationalCurrency")]
        public string DebitSymbolNationalCurrency
        {
            get { return _debitSymbolNationalCurrency; }
            set
            {
                _debitSymbolNationalCurrency = value;
                NotifyPropertyChanged("DebitSymbolNationalCurrency");
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Built on first use and then cached; later changes to DebitSymbolNationalCurrency or Name
        /// do not rebuild it.
        /// </summary>
        private RTreeProvider _debitSymbolNationalTree;

        public RTreeProvider DebitNationalTree
        {

            get
            {
                // The stored string is parsed as the tree ID, and a non-numeric or empty value
                // gives 0, because TryParse sets its output to zero on failure.
                if (_debitSymbolNationalTree == null)
                {
                    decimal n = 0;
                    decimal.TryParse(DebitSymbolNationalCurrency, out n);
                    // Uses the owner's national cash-symbol collection and the object domain; the
                    // caption includes the current Name, taken once at creation.
                    _debitSymbolNationalTree = new RTreeProvider("Дерево выбора  кассового  символа по дебету для проводки " + Name,
                        n, _baseDocument.AvailableVariables,
                        _baseDocument.CashSymbolCollection2,
                        RBaseFunction.AllFunctionList,
                        RDomainPull.ObjectDomain, true);
                    _debitSymbolNationalTree.AvailableFunctions = RBaseFunction.AllFunctionList;
                }

                return _debitSymbolNationalTree;
            }

        }
        #endregion

        #region CreditSymbolNationalCurrency

        private string _creditSymbolNationalCurrency;

        [RSavedProperty("", "CreditSymbolNationalCurrency")]
        public string CreditSymbolNationalCurrency
        {
            get { return _creditSymbolNationalCurrency; }
            set
            {
                _creditSymbolNationalCurrency = value;
                NotifyPropertyChanged("CreditSymbolNationalCurrency");
                NotifyPropertyChanged("Changed");
            }
        }


        private RTreeProvider _creditSymbolNationalTree;

        public RTreeProvider CreditNationalTree
        {

            get
            {
                // Same lazy build as DebitNationalTree, from CreditSymbolNationalCurrency; an
                // unparsable string again gives tree ID 0.
                if (_creditSymbolNationalTree == null)
                {
                    decimal n;
                    decimal.TryParse(CreditSymbolNationalCurrency, out n);
                    _creditSymbolNationalTree = new RTreeProvider("Дерево выбора  кассового  символа по кредиту для проводки " + Name,
                        n, _baseDocument.AvailableVariables,
                        _baseDocument.CashSymbolCollection2,
                        RBaseFunction.AllFunctionList,
                        RDomainPull.ObjectDomain, true);
                    _creditSymbolNationalTree.AvailableFunctions = RBaseFunction.AllFunctionList;
                }
                return _creditSymbolNationalTree;
            }
        }
        #endregion

        #region DebitSymbolForeignCurrency

        private string _debitSymbolForeignCurrency;

        [RSavedProperty("", "DebitSymbolForeignCurrency")]
        public string DebitSymbolForeignCurrency
        {
            get { return _debitSymbolForeignCurrency; }
            set
            {
                _debitSymbolForeignCurrency = value;
                NotifyPropertyChanged("DebitSymbolForeignCurrency");
                NotifyPropertyChanged("Changed");
            }
        }


        private RTreeProvider _debitSymbolValutTree;

        public RTreeProvider DebitValutTree
        {

            get
            {
                // Foreign-currency version of DebitNationalTree: the same lazy build, but it takes
                // its choices from the owner's ValutCashSymbolCollection.
                if (_debitSymbolValutTree == null)
                {
                    decimal n = 0;
                    decimal.TryParse(DebitSymbolForeignCurrency, out n);
                    _debitSymbolValutTree = new RTreeProvider("Дерево выбора валютного кассового  символа по дебету для проводки " + Name,
                        n, _baseDocument.AvailableVariables,
                        _baseDocument.ValutCashSymbolCollection,
                        RBaseFunction.AllFunctionList,
                        RDomainPull.ObjectDomain, true);
                    _debitSymbolValutTree.AvailableFunctions = RBaseFunction.AllFunctionList;
                }

                return _debitSymbolValutTree;

            }
        }

        #endregion

        #region CreditSymbolForeignCurrency

        private string _creditSymbolForeignCurrency;

        [RSavedProperty("", "CreditSymbolForeignCurrency")]
        public string CreditSymbolForeignCurrency
        {
            get { return _creditSymbolForeignCurrency; }
            set
            {
                _creditSymbolForeignCurrency = value;
                NotifyPropertyChanged("CreditSymbolForeignCurrency");
                NotifyPropertyChanged("Changed");
            }
        }

        private RTreeProvider _creditSymbolValutTree;

        public RTreeProvider CreditValutTree
        {

            get
            {
                // Same lazy build as DebitValutTree, from CreditSymbolForeignCurrency and the
                // owner's ValutCashSymbolCollection.
                if (_creditSymbolValutTree == null)
                {
                    decimal n = 0;
                    decimal.TryParse(CreditSymbolForeignCurrency, out n);
                    _creditSymbolValutTree = new RTreeProvider("Дерево выбора валютного кассового  символа по кредиту для проводки " + Name,
                        n, _baseDocument.AvailableVariables,
                        _baseDocument.ValutCashSymbolCollection,
                        RBaseFunction.AllFunctionList,
                        RDomainPull.ObjectDomain, true);
                    _creditSymbolValutTree.AvailableFunctions = RBaseFunction.AllFunctionList;
                }

                return _creditSymbolValutTree;

            }
        }
        #endregion

        #region RateMinusAccountGroupName

        private string rateMinusAccountGroupName;

        [RSavedProperty("", "RateMinusAccountGroupName")]
        public string RateMinusAccountGroupName
        {
            get { return rateMinusAccountGroupName; }
            set
            {
                rateMinusAccountGroupName = value;
                NotifyPropertyChanged("RateMinusAccountGroupName");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion RateMinusAccountGroupName

        #region CriterionSwitch

        private string criterionSwitch;

        [RSavedProperty("", "CriterionSwitch")]
        public string CriterionSwitch
        {
            get { return criterionSwitch; }
            set
            {
                criterionSwitch = value;
                NotifyPropertyChanged("CriterionSwitch");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion CriterionSwitch

        #region DifferenceSummType

        private string differenceSummType;

        [RSavedProperty("", "DifferenceSummType")]
        public string DifferenceSummType
        {
            get { return differenceSummType; }
            set
            {
                differenceSummType = value;
                NotifyPropertyChanged("DifferenceSummType");
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion DifferenceSummType

        #region RateAccountGroupName

        private string rateAccountGroupName;

        [RSavedProperty("", "RateAccountGroupName")]
        public string RateAccountGroupName
        {
            get { return rateAccountGroupName; }
            set
            {
                rateAccountGroupName = value;
                NotifyPropertyChanged("RateAccountGroupName");
                NotifyPropertyChanged("Changed");
            }
        }
        #endregion
        #endregion Поля ввода - RFinancingItem

        #region RBaseObject

        #region NeedToSave

        /// <summary>
        /// Last value reported by NeedToSave, kept so that its change notification fires only when
        /// the answer flips.
        /// </summary>
        private bool _oldNeedToSave;

        /// <summary>
        /// True when the base object or any of the seven trees has unsaved changes.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                // Reading the tree properties creates any tree that is still missing, and the
                // three string-domain trees may trigger a load of the accounting transaction
                // document; so the first call to this getter has side effects.
                bool fas = AssignmentTree != null ? AssignmentTree.NeedToSave : false;
                bool svod = SvodAssignmentTree != null ? SvodAssignmentTree.NeedToSave : false;
                bool econ = EconAssignmentTree != null ? EconAssignmentTree.NeedToSave : false;
                bool debn = DebitNationalTree != null ? DebitNationalTree.NeedToSave : false;
                bool cren = CreditNationalTree != null ? CreditNationalTree.NeedToSave : false;
                bool deb = DebitValutTree != null ? DebitValutTree.NeedToSave : false;
                bool cre = CreditValutTree != null ? CreditValutTree.NeedToSave : false;

                bool ans = base.NeedToSave || svod || fas || econ || debn || cren || deb || cre;
                // The getter raises its own notification only on a transition, for example false
                // to true after a tree is edited, so repeated reads with the same result stay
                // silent.
                if (_oldNeedToSave != ans)
                {
                    _oldNeedToSave = ans;
                    RaisePropertyChanged(() => NeedToSave);
                }

                return ans;
            }
        }

        #endregion NeedToSave

        #endregion RBaseObject

        #region get объекты - RFinancingItem

        #region DebAccount

        /// <summary>
        /// Cache for the account found by DebitAccount; DebitAccount's setter resets it.
        /// </summary>
        private RFinAccount _debAcc;

        public RFinAccount DebAccount
        {
            get
            {
                // A failed search leaves the cache null, so every later read searches the owner's
                // AccountCollection again until a name matches.
                if (_debAcc == null)
                {
                    foreach (RFinAccount n in _baseDocument.AccountCollection)
                    {
                        // Compares names exactly, with ordinal case-sensitive string equality; the
                        // first account with that name wins when names repeat.
                        if (n.Name == DebitAccount)
                        {
                            _debAcc = n;
                            break;
                        }
                    }
                }
                return _debAcc;
            }
        }

        #endregion DebAccount

        #region CrAccount

        private RFinAccount _crAcc;

        public RFinAccount CrAccount
        {
            get
            {
                // Same search as DebAccount, keyed by CreditAccount and cached in _crAcc.
                if (_crAcc == null)
                {
                    foreach (RFinAccount n in _baseDocument.AccountCollection)
                    {
                        if (n.Name == CreditAccount)
                        {
                            _crAcc = n;
                            break;
                        }
                    }
                }
                return _crAcc;
            }
        }

        #endregion CrAccount

        #region AssignmentTree

        /// <summary>
        /// Tree ID parsed from Assignment; it is 0 when Assignment is not a number.
        /// </summary>
        private decimal _assigmentTreeId;

        private RTreeProvider _assignmentTree;

        /// <summary>
        /// On failure TryParse already leaves 0 in the field; the explicit assignment makes that
        /// reset visible.
        /// </summary>
        private void setAssigment()
        {
            if (!decimal.TryParse(_assignment, out _assigmentTreeId))
                _assigmentTreeId = 0;
        }

        public RTreeProvider AssignmentTree
        {
            get
            {
                // Built only once an accounting transaction document is available, so with
                // AcciuntngDocumentID at 0 this stays null, and NeedToSave, VirtSave and
                // LoadFromXmlNode then skip it. It has no choice collection and uses the string
                // domain.
                if (_assignmentTree == null && AccountingTransactionDocument != null)
                    _assignmentTree = new RTreeProvider("Назначение проводки '" + Name + "'", _assigmentTreeId, _baseDocument.AvailableVariables, null, RBaseFunction.AllFunctionList, RDomainPull.StringDomain, true);
                return _assignmentTree;
            }
        }

        #endregion AssignmentTree

        #region SvodAssignmentTree

        private decimal _svodAssigmentTreeId;

        private RTreeProvider _svodAssignmentTree;
        
        private void setSvodAssigment()
        {
            if (!decimal.TryParse(_svodAssignment, out _svodAssigmentTreeId))
                _svodAssigmentTreeId = 0;
        }

        public RTreeProvider SvodAssignmentTree
        {
            get
            {
                // Same rule as AssignmentTree: it is created only when an accounting transaction
                // document exists, and it is built from _svodAssigmentTreeId.
                if (_svodAssignmentTree == null && AccountingTransactionDocument != null)
                    _svodAssignmentTree = new RTreeProvider("Назначение сводного учета " + Name, _svodAssigmentTreeId, _baseDocument.AvailableVariables, null, RBaseFunction.AllFunctionList, RDomainPull.StringDomain, true);
                return _svodAssignmentTree;
            }
        }

        #endregion SvodAssignmentTree

        #region EconAssignmentTree

        private decimal _econAssigmentTreeId;

        private RTreeProvider _econAssignmentTree;

        /// <summary>
        /// Parses through the EconomicContent property; a non-numeric value gives ID 0.
        /// </summary>
        private void setEconAssigment()
        {
            if (!decimal.TryParse(EconomicContent, out _econAssigmentTreeId))
                _econAssigmentTreeId = 0;
        }

        public RTreeProvider EconAssignmentTree
        {
            get
            {
                // Same rule as AssignmentTree, built from _econAssigmentTreeId; the caption joins
                // the text and Name without a separating space.
                if (_econAssignmentTree == null && AccountingTransactionDocument != null)
                    _econAssignmentTree = new RTreeProvider("Экономическое содержание проводки" + Name, _econAssigmentTreeId, _baseDocument.AvailableVariables, null, RBaseFunction.AllFunctionList, RDomainPull.StringDomain, true);
                return _econAssignmentTree;
            }
        }

        #endregion EconAssignmentTree

        #endregion get объекты - RFinancingItem

        #region Ctors - RFinancingItem

        /// <summary>
        /// The usual way to create an item inside a document: it links the owner and copies its
        /// edit mode, so that validation in TestName follows the owner.
        /// </summary>
        public RFinancingItem(RTypicalOperationDocument baseDocument)
        {
            TypeID = 696;
            _baseDocument = baseDocument;
            ForEdit = _baseDocument.ForEdit;
        }

        /// <summary>
        /// Leaves _baseDocument unset, so members that read the owner cannot be used until it is
        /// assigned.
        /// </summary>
        public RFinancingItem()
        {
            TypeID = 696;
            _IsLoad = false;
        }

        #endregion Ctors - RFinancingItem

        #region Virt - RFinancingItem

        /// <summary>
        /// Copies each T59 column into its property; a NULL column leaves the current value
        /// untouched. Setters run, so notifications fire, tree IDs are parsed and cached account
        /// lookups are reset.
        /// </summary>
        protected override void VirtLoad(IDataRecord row)
        {
            try
            {
                object val = row["T59ASID"];
                if (val != DBNull.Value)
                    ID = Convert.ToDecimal(val);
                val = row["T59FHTP"];
                // Setting this clears any cached accounting transaction document, so the trees
                // built later use the loaded ID.
                if (val != DBNull.Value)
                    AcciuntngDocumentID = Convert.ToDecimal(val);
                val = row["T59ASST"];
                if (val != DBNull.Value)
                    Assignment = val.ToString();
                val = row["T59ECCT"];
                if (val != DBNull.Value)
                    EconomicContent = val.ToString();
                val = row["T59VALD"];
                if (val != DBNull.Value)
                    ValueDate = val.ToString();
                val = row["T59CNRT"];
                if (val != DBNull.Value)
                    ConversionRateSummaType = val.ToString();
                val = row["T59DFLG"];
                // Flags are read before T59OWNF, so when both columns are present, OwnerFlag below
                // overrides the settlement method taken from the flags.
                if (val != DBNull.Value)
                    DocumentFlags = val.ToString();
                val = row["T59SIGN"];
                // Goes to the field without notifications; if parsing fails, TryParse sets the
                // field to the enum's default value.
                if (val != DBNull.Value)
                    Enum.TryParse<RSummFlag>(val.ToString(), out _summFlag);
                val = row["T59COMM"];
                // Setting Comment also overwrites base.Name with it.
                if (val != DBNull.Value)
                    Comment = val.ToString();
                val = row["T59DNUM"];
                if (val != DBNull.Value)
                    DocumentNumber = Convert.ToInt32(val);
                val = row["T59OWNF"];
                // Convert.ToBoolean treats any non-zero number as true and accepts only "True" or
                // "False" (case-insensitive) as strings.
                if (val != DBNull.Value)
                    OwnerFlag = Convert.ToBoolean(val);
                val = row["T59UNUM"];
                if (val != DBNull.Value)
                    UniqueNumber = Convert.ToDecimal(val);
                val = row["T59DCFC"];
                if (val != DBNull.Value)
                    DocumentFormCode = val.ToString();
                val = row["T59SASS"];
                if (val != DBNull.Value)
                    SvodAssignment = val.ToString();
                val = row["T59DSYM"];
                if (val != DBNull.Value)
                    DebitSymbolNationalCurrency = val.ToString();
                val = row["T59CSYM"];
                if (val != DBNull.Value)
                    CreditSymbolNationalCurrency = val.ToString();
                val = row["T59DSYF"];
                if (val != DBNull.Value)
                    DebitSymbolForeignCurrency = val.ToString();
                val = row["T59CSYF"];
                if (val != DBNull.Value)
                    CreditSymbolForeignCurrency = val.ToString();
                val = row["T59DAGN"];
                if (val != DBNull.Value)
                    DebitAccount = val.ToString();
                val = row["T59RAGM"];
                if (val != DBNull.Value)
                    RateMinusAccountGroupName = val.ToString();
                val = row["T59CSMT"];
                if (val != DBNull.Value)
                    CreditSummType = val.ToString();
                val = row["T59CRSW"];
                if (val != DBNull.Value)
                    CriterionSwitch = val.ToString();
                val = row["T59DIFF"];
                if (val != DBNull.Value)
                    DifferenceSummType = val.ToString();
                val = row["T59DSMT"];
                if (val != DBNull.Value)
                    DebitSummType = val.ToString();
                val = row["T59CAGN"];
                if (val != DBNull.Value)
                    CreditAccount = val.ToString();
                val = row["T59RAGN"];
                if (val != DBNull.Value)
                    RateAccountGroupName = val.ToString();

                // Fallback so that an item whose name is still empty shows its comment as the
                // name.
                if (string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Comment))
                {
                    base.Name = Comment;
                }

                // Done only in edit mode and only after all columns are applied, so it sees the
                // final values.
                if (ForEdit)
                    SavedPropColl.SetDinProp(this);
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user and swallowed, so the item keeps the columns
                // read before the error.
                REnvironment.Current.ShowExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Reads this item's row by ID and owner ID and passes it to Load; the reader is disposed
        /// when the block ends.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            var SQL = new RBaseCommand(sSQL);
            SQL.Parameters.Add("ID", ID);
            SQL.Parameters.Add("BaseID", _baseDocument.ID);

            using (var row = pConnection.ExecuteReader(SQL.SQL,SQL.Parameters))
            {
                // Only the first row is used; if no row matches, a not-found exception carrying
                // the item ID is thrown.
                if (row.Read())
                {

                    Load(row);
                }
                else
                {
                    throw new RReportNotFoundException(ID);
                }
            }
        }

        /// <summary>
        /// Saves the trees before the item itself: each tree gets its ID only from its own save,
        /// and that ID must be in the string property before SaveWireAdapter writes the row.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Saving the tree and then writing its ID back through Assignment also re-parses
            // _assigmentTreeId, so the ID field and the string stay in step.
            if (AssignmentTree != null)
            {
                AssignmentTree.Save(pConnection);
                Assignment = AssignmentTree.ConditionTree.ID.ToString();
            }

            if (SvodAssignmentTree != null)
            {
                SvodAssignmentTree.Save(pConnection);
                SvodAssignment = SvodAssignmentTree.ConditionTree.ID.ToString();
            }

            if (EconAssignmentTree != null)
            {
                EconAssignmentTree.Save(pConnection);
                EconomicContent = EconAssignmentTree.ConditionTree.ID.ToString();
            }

            // The four symbol tree getters always build a tree, so these branches always run and
            // always replace the symbol strings with the saved tree IDs.
            if (DebitNationalTree != null)
            {
                DebitNationalTree.Save(pConnection);
                DebitSymbolNationalCurrency = DebitNationalTree.ConditionTree.ID.ToString();
            }

            if (CreditNationalTree != null)
            {
                CreditNationalTree.Save(pConnection);
                CreditSymbolNationalCurrency = CreditNationalTree.ConditionTree.ID.ToString();
            }

            if (DebitValutTree != null)
            {
                DebitValutTree.Save(pConnection);
                DebitSymbolForeignCurrency = DebitValutTree.ConditionTree.ID.ToString();
            }

            if (CreditValutTree != null)
            {
                CreditValutTree.Save(pConnection);
                CreditSymbolForeignCurrency = CreditValutTree.ConditionTree.ID.ToString();
            }

            // A new item, marked by ID 0, gets the next ID from the owner's collection just before
            // the row is written.
            if (ID == 0)
            {
                ID = _baseDocument.FinItemCollection.GetNextID();
            }

            // Writes the item's values through the adapter on the same connection that saved the
            // trees.
            SaveWireAdapter a = new SaveWireAdapter(this);

            a.Execute(pConnection);
        }

        /// <summary>
        /// Sets Deleted first and then runs the same adapter as VirtSave, so the adapter sees the
        /// item marked as deleted.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            Deleted = true;
            SaveWireAdapter a = new SaveWireAdapter(this);

            a.Execute(pConnection);
        }

        /// <summary>
        /// The base call restores the saved properties first, so tree IDs and the accounting
        /// document ID are set before the tree getters run; each existing tree then takes its
        /// condition tree from the XML.
        /// </summary>
        public override void LoadFromXmlNode(XmlNode root)
        {
            base.LoadFromXmlNode(root);
            setTree(root, AssignmentTree, "//AssignmentTree");
            // The XML element name differs from the property name here: EconAssignmentTree is read
            // from an EconomicContentTree element.
            setTree(root, EconAssignmentTree, "//EconomicContentTree");
            setTree(root, SvodAssignmentTree, "//SvodAssignmentTree");
            setTree(root, DebitNationalTree, "//DebitSymbolNationalCurrencyTree");
            setTree(root, CreditNationalTree, "//CreditSymbolNationalCurrencyTree");
            setTree(root, DebitValutTree, "//DebitSymbolForeignCurrencyTree");
            setTree(root, CreditValutTree, "//CreditSymbolForeignCurrencyTree");
        }

        /// <summary>
        /// Replaces the provider's condition tree with one built from the XML. With path
        /// "//AssignmentTree" the query becomes ".//AssignmentTree/ConditionTree".
        /// </summary>
        private void setTree(XmlNode root, RTreeProvider prov, string path)
        {
            // A tree that could not be built, such as an assignment tree with no accounting
            // document, is skipped.
            if (prov == null)
                return;
            // The path is searched relative to root, so only the nodes under root are looked at.
            // The first match there is taken.
            var l = root.SelectSingleNode("." + path + "/ConditionTree");
            // If no ConditionTree node is found, the provider keeps the tree it was built with
            // from the stored ID.
            if (l != null)
            {
                prov.ConditionTree = new RConditionTree(l, true);
            }
        }
        #endregion Virt - RFinancingItem
    }
}
