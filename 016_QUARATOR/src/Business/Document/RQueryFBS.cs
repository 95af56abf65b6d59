/*
 * Represents a query to the FBS about a subject's accounts. Scalar fields are mapped to columns
 * through saved-property attributes, and two child lists are loaded on demand. The subject type
 * and query kind are stored as decimal codes behind private properties and exposed as enums.
 * Identity documents and accounts are read only when their list is first accessed, and only for a
 * saved request, so a new request starts with empty lists. NeedToSave and VirtSave look only at
 * lists that have been created, saving the request first and then its rows.
 */
using System.Collections.ObjectModel;
using System.Linq;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Запрос о наличии счетов в финансирующей структуре (ФБС): the subject asked about (its name
    /// parts, identity documents and accounts), the kind of the request and the answer received.
    /// </summary>
    public class RQueryFBS : RDocument<RQueryFBSStates>
    {
        private IUser m_CreationUser;
        private decimal m_SubType;
        private decimal m_DebtorType;
        private string m_Answer;
        private string m_Surname;
        private string m_FirstName;
        private string m_Patronymic;
        private string m_FullName;
        private ObservableCollection<RIdentDocFBS> m_IdentDocListFBS;
        private ObservableCollection<RAccountFBS> m_AccountListFBS;

        public RQueryFBS()
        {
        }

        public RQueryFBS(decimal id)
            : base(id)
        {
        }

        protected override void Initialize()
        {
            // Sets the standard type only if none is set yet, and does so before base
            // initialization runs, so a type ID already assigned is kept.
            if (TypeID == 0)
            {
                TypeID = (long)RObjectStandardTypes.QueryFBS;
            }
            base.Initialize();
        }

        /// <summary>
        /// Вид запроса
        /// </summary>
        public RAvailableFBSQueryTypes SubType
        {
            // The code is converted from decimal to int to enum; a code with no matching member
            // still converts and yields an unnamed enum value.
            get { return (RAvailableFBSQueryTypes)(int)SubTypeCode; }
            set { SubTypeCode = (int)value; NotifyPropertyChanged(() => SubType); }
        }

        [RSavedProperty("N42FBST", "p_N42FBST")]
        private decimal SubTypeCode
        {
            // Reads trigger loading, but the setter does not; only the public SubType setter
            // raises a notification.
            get { CheckLoad(); return m_SubType; }
            set { m_SubType = value; }
        }

        /// <summary>
        /// Тип субъекта запроса
        /// </summary>
        public RFBSDebtorTypes DebtorType
        {
            get { return (RFBSDebtorTypes)(int)DebtorTypeCode; }
            set { DebtorTypeCode = (int)value; NotifyPropertyChanged(() => DebtorType); }
        }

        [RSavedProperty("N42FBSD", "p_N42FBSD")]
        private decimal DebtorTypeCode
        {
            get { CheckLoad(); return m_DebtorType; }
            set { m_DebtorType = value; }
        }

        /// <summary>
        /// Ответ на запрос (XML)
        /// </summary>
        [RSavedProperty("N42FBSA", "p_N42FBSA")]
        public string Answer
        {
            // Holds the answer XML as plain text; nothing here parses it.
            get { CheckLoad(); return m_Answer; }
            set { m_Answer = value; NotifyPropertyChanged(() => Answer); }
        }

        [RSavedProperty("N42FBSS", "p_N42FBSS")]
        public string Surname
        {
            get { CheckLoad(); return m_Surname; }
            set { m_Surname = value; NotifyPropertyChanged(() => Surname); }
        }

        [RSavedProperty("N42FBSF", "p_N42FBSF")]
        public string FirstName
        {
            get { CheckLoad(); return m_FirstName; }
            set { m_FirstName = value; NotifyPropertyChanged(() => FirstName); }
        }

        [RSavedProperty("N42FBSP", "p_N42FBSP")]
        public string Patronymic
        {
            get { CheckLoad(); return m_Patronymic; }
            set { m_Patronymic = value; NotifyPropertyChanged(() => Patronymic); }
        }

        [RSavedProperty("N42FBSN", "p_N42FBSN")]
        public string FullName
        {
            get { CheckLoad(); return m_FullName; }
            set { m_FullName = value; NotifyPropertyChanged(() => FullName); }
        }

        /// <summary>
        /// Сотрудник, создавший запрос
        /// </summary>
        public IUser CreationUser
        {
            get
            {
                CheckLoad();
                // Resolved from OIDS on first read, and a null OIDS means no creator; the setter
                // keeps OIDS in step with the user.
                if (m_CreationUser == null && OIDS != null)
                {
                    m_CreationUser = RBusinessObjectFactory.Current.CreateObject<RUser>(OIDS.Value);
                }
                return m_CreationUser;
            }
            set
            {
                m_CreationUser = value;
                OIDS = m_CreationUser != null ? m_CreationUser.ID : (decimal?)null;
                NotifyPropertyChanged(() => CreationUser);
            }
        }

        /// <summary>
        /// Документы, удостоверяющие личность субъекта запроса
        /// </summary>
        public ObservableCollection<RIdentDocFBS> IdentDocListFBS
        {
            get
            {
                if (m_IdentDocListFBS == null)
                {
                    // Created once. For a new request it stays empty, because nothing is stored
                    // under its ID yet.
                    m_IdentDocListFBS = new ObservableCollection<RIdentDocFBS>();
                    if (!New)
                    {
                        // The collection passes this request's ID to the list procedure and
                        // attaches each row back to this instance.
                        var docs = new RIdentDocFBSCollection(this);
                        docs.Load();
                        foreach (RIdentDocFBS doc in docs)
                        {
                            m_IdentDocListFBS.Add(doc);
                        }
                    }
                }
                return m_IdentDocListFBS;
            }
        }

        /// <summary>
        /// Счета субъекта запроса
        /// </summary>
        public ObservableCollection<RAccountFBS> AccountListFBS
        {
            get
            {
                if (m_AccountListFBS == null)
                {
                    // Same lazy pattern as the documents, using RAccountFBSCollection.
                    m_AccountListFBS = new ObservableCollection<RAccountFBS>();
                    if (!New)
                    {
                        var accounts = new RAccountFBSCollection(this);
                        accounts.Load();
                        foreach (RAccountFBS account in accounts)
                        {
                            m_AccountListFBS.Add(account);
                        }
                    }
                }
                return m_AccountListFBS;
            }
        }

        /// <summary>
        /// The request needs saving when it or any of its documents or accounts changed.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                // Lists that were never opened are not checked, since their rows cannot have been
                // edited.
                return base.NeedToSave
                    || (m_IdentDocListFBS != null && m_IdentDocListFBS.Any(doc => doc.NeedToSave))
                    || (m_AccountListFBS != null && m_AccountListFBS.Any(account => account.NeedToSave));
            }
        }

        /// <summary>
        /// The documents and accounts are saved after the request, so new ones get its ID; a
        /// new row marked deleted is never written.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // All rows are written through the same provider as the request.
            base.VirtSave(pConnection);
            if (m_IdentDocListFBS != null)
            {
                // Existing rows marked deleted are still passed to Save, while rows taken out of
                // the collection are not saved at all.
                foreach (RIdentDocFBS doc in m_IdentDocListFBS.Where(doc => !(doc.New && doc.Deleted)))
                {
                    doc.Save(pConnection);
                }
            }
            if (m_AccountListFBS != null)
            {
                foreach (RAccountFBS account in m_AccountListFBS.Where(account => !(account.New && account.Deleted)))
                {
                    account.Save(pConnection);
                }
            }
        }
    }
}
