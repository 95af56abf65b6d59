/*
 * A payment operation on top of the validated-remittance base, exposing its payer, department,
 * bank, debit and credit accounts, creator, inspector and transactions as objects. Most of these
 * are loaded on first read from IDs kept in the base class and cached in private fields. Object
 * setters write IDs or names back to the base, while the ID setters clear the matching cache so
 * the next read reloads. Reads of Payer, Inspector and Transactions call CheckLoad before using
 * their cache.
 */
using QUARATOR.Business.BankTopology;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Financial;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment
{
    public class RLegalConversionOperation : RBaseValidatedRemittance
    {
        /// <summary>
        /// Cached payer; filled by StdGet on the first read that finds it empty.
        /// </summary>
        private RBaseRemittanceContractor m_Payer = null;
        private IDepartment m_Department;
        private IUser m_Creator;
        private IUser m_Inspector;
        private IBank m_Bank;
        private IAccount m_DebitAccount;
        private IAccount m_CreditAccount;
        private RExternalPaymentTransactions m_Transactions = null;

        public RLegalConversionOperation(decimal id, long type)
            : base(id, type)
        {
            Initialization();
        }

        public RLegalConversionOperation(decimal id) : base(id) 
        {
            Initialization();
        }

        public RLegalConversionOperation() : base()
        {
            Initialization();
        }

        private void Initialization()
        {
        }

        public RBaseRemittanceContractor Payer
        {
            get
            {
                CheckLoad();
                if (m_Payer == null)
                {
                    m_Payer = (RBaseRemittanceContractor)StdGet(m_Payer, "Payer");
                }
                return m_Payer;
            }
            // A set value is returned by later reads without StdGet being called.
            set
            {
                m_Payer = value;
                NotifyPropertyChanged("Payer");
            }
        }

        /// <summary>
        /// Getting or setting this goes through the Payer getter, so it triggers CheckLoad and the
        /// payer load.
        /// </summary>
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

        /// <summary>
        /// When DACC is empty or zero this is the Name of the new, unsaved placeholder account from
        /// the DebitAccount getter.
        /// </summary>
        protected string DebitAccountNumber
        {
            get
            {
                return DebitAccount.Name;
            }
        }

        protected string CreditAccountNumber
        {
            get
            {
                return CreditAccount.Name;
            }
        }

        public IBank Bank
        {
            get
            {
                // With no bank set, it is taken from the department and cached; a Department
                // assignment does not refresh it, a DepartmentID change does.
                if (m_Bank == null)
                {
                    m_Bank = Department.Bank;
                }
                return m_Bank;
            }
            // The one bank fills both the payer and recipient bank fields. The value must not be
            // null, since its ID is read.
            set
            {
                m_Bank = value;
                BankPayerID = m_Bank.ID;
                BankRecipientID = m_Bank.ID;
                BankPayerBIC = m_Bank.BIK;
                BankRecipientBIC = m_Bank.BIK;
                BankPayerName = m_Bank.Name;
                BankRecipientName = m_Bank.Name;
            }
        }

        public IAccount DebitAccount
        {
            get
            {
                if (m_DebitAccount == null)
                {
                    // DACC null or 0 means no linked account. For example, DACC = 0 caches a new
                    // RAccount marked New, so this path never yields null. A loaded object that is
                    // not an IAccount becomes null through the as-cast.
                    if (DACC.HasValue && DACC.Value != 0)
                        m_DebitAccount = RBusinessObjectFactory.Current.GetObject(DACC.Value, 105) as IAccount;
                    else
                    {
                        m_DebitAccount = new RAccount();
                        m_DebitAccount.New = true;
                    }
                }
                return m_DebitAccount;
            }
            // Null resets DACC to 0 and the base account text to empty. Otherwise both mirror the
            // given account's ID and Name.
            set
            {
                m_DebitAccount = value;
                DACC = value == null ? 0 : m_DebitAccount.ID;
                base.DebitAccount = value == null ? string.Empty : m_DebitAccount.Name;
            }
        }

        /// <summary>
        /// Virtual, but built like DebitAccount, with CACC in place of DACC.
        /// </summary>
        public virtual IAccount CreditAccount
        {
            get
            {
                if (m_CreditAccount == null)
                {
                    if (CACC.HasValue && CACC.Value != 0)
                        m_CreditAccount = RBusinessObjectFactory.Current.GetObject(CACC.Value, 105) as IAccount;
                    else
                    {
                        m_CreditAccount = new RAccount();
                        m_CreditAccount.New = true;
                    }
                }
                return m_CreditAccount;
            }
            set
            {
                m_CreditAccount = value;
                CACC = value == null ? 0 : m_CreditAccount.ID;
                base.CreditAccount = value == null ? string.Empty : m_CreditAccount.Name;
            }
        }

        public IDepartment Department
        {
            get
            {
                if (m_Department == null)
                {
                    // Stays cached until the DepartmentID setter clears it.
                    m_Department = RBusinessObjectFactory.Current.GetObject(base.DepartmentID, typeof(IDepartment)) as IDepartment;
                }
                return m_Department;
            }
            set
            {
                m_Department = value;
                // Writes the base property directly rather than the overridden DepartmentID. The
                // override clears m_Department and would drop the object just assigned.
                base.DepartmentID = m_Department.ID;
                NotifyPropertyChanged("Department");
            }
        }

        protected override decimal DepartmentID
        {
            get
            {
                // Reports the loaded department's ID rather than the stored base value, and
                // triggers the load if nothing is cached.
                return Department.ID;
            }
            set
            {
                // Links the department with the given ID; dropping the caches makes the next
                // Department and Bank reads load them for the new ID.
                base.DepartmentID = value;
                m_Department = null;
                m_Bank = null;
                NotifyPropertyChanged("DepartmentID");
            }
        }

        public IUser Creator
        {
            get
            {
                // Unlike Inspector, there is no CheckLoad here.
                if (m_Creator == null)
                {
                    if (base.CreatorID.HasValue)
                    {
                        m_Creator = RBusinessObjectFactory.Current.GetObject(base.CreatorID.Value, typeof(IUser)) as IUser;
                    }
                    else
                    {
                        // With no CreatorID, the factory supplies a fresh user marked New, which
                        // stays cached.
                        m_Creator = RBusinessObjectFactory.Current.CreateObject(typeof(IUser)) as IUser;
                        m_Creator.New = true;
                    }
                }
                return m_Creator;
            }
            set
            {
                // Does not write base.CreatorID, but the CreatorID getter reads through Creator,
                // so it reports this user's ID.
                m_Creator = value;
                NotifyPropertyChanged("Creator");
            }
        }

        protected override decimal? CreatorID
        {
            get
            {
                // Creator builds a new user when no ID is stored, so this is null only if the
                // factory returns null.
                if (Creator == null)
                    return null;
                else
                    return Creator.ID;
            }
            set
            {
                // Links the user with the given ID; the next Creator read loads it.
                base.CreatorID = value;
                m_Creator = null;
                NotifyPropertyChanged("CreatorID");
            }
        }

        public IUser Inspector
        {
            get
            {
                CheckLoad();
                // With no InspectorID nothing is created, so Inspector and InspectorID stay null.
                if (m_Inspector == null)
                {
                    if (base.InspectorID.HasValue)
                    {
                        m_Inspector = RBusinessObjectFactory.Current.GetObject(base.InspectorID.Value, typeof(IUser)) as IUser;
                    }
                }
                return m_Inspector;
            }
            set
            {
                m_Inspector = value;
                NotifyPropertyChanged("Inspector");
            }
        }

        protected override decimal? InspectorID
        {
            get
            {
                if (Inspector == null)
                    return null;
                return Inspector.ID;
            }
            set
            {
                // Clearing the cache makes the next Inspector read load the user with the new ID.
                base.InspectorID = value;
                m_Inspector = null;
                NotifyPropertyChanged("InspectorID");
            }
        }

        #region Transactions
        /// <summary>
        /// The attribute pairs PaymentDocumentID with ID for this collection.
        /// </summary>
        [RLinkCollectionProperty("PaymentDocumentID", "ID")]
        public RExternalPaymentTransactions Transactions
        {
            get
            {
                if (m_Transactions == null)
                {
                    CheckLoad();
                    // An unsaved operation (ID ≤ 0) gets an empty collection instead of a StdGet
                    // load. Either result is cached until replaced through the setter, which
                    // raises no change notification.
                    m_Transactions = ID > 0 ? (RExternalPaymentTransactions)StdGet(m_Transactions, "Transactions") : new RExternalPaymentTransactions();
                }
                return m_Transactions;
            }
            set
            {
                m_Transactions = value;
            }
        }
        #endregion
    }
}
