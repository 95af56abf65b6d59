/*
 * Models a tax event loaded through the TAX_DATA_EXCHANGE procedures on the class. It also defines
 * the collection of messages linked to one event and a collection of events read for a date range.
 * Stored columns are read through getters that call CheckLoad first. Derived properties resolve
 * the linked account, its owner and that owner's name, the employee and the department, and map
 * the one-letter TypeSymbol to an event kind. The message collection is fetched on first access
 * through the TaxEventID link and cached.
 */
#define DEBUG

using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RLoadProcedureAttribute("TAX_DATA_EXCHANGE.GetTaxMesEvent", ThisOnly = true)]
    [RSavedProcedureAttribute("TAX_DATA_EXCHANGE.GetTaxMes", ThisOnly = true)]
    [RSavedClassProperty("p_ID", "p_nID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
    public class RTaxMessageEvent : RObject
    {
        #region constructors
        public RTaxMessageEvent()
            : base()
        {
            
        }
        
        /// <summary>
        /// Only passes the id to the base; the constructor itself loads nothing.
        /// </summary>
        public RTaxMessageEvent(decimal id)
            : base(id)
        {
            
        }
        #endregion
        
        #region properties
        
        protected DateTime m_CreateDate;
        [RSavedProperty("B98P012", "p_B98P012")]
        public DateTime CreateDate
        {
            get
            {
                CheckLoad();
                return m_CreateDate;
            }
            set
            {
                m_CreateDate = value;
            }
        }

        protected decimal m_DecState;
        [RSavedProperty("B98SCDE", "p_B98SCDE")]
        public decimal DecState
        {
            get
            {
                CheckLoad();
                return m_DecState;
            }
            set
            {
                m_DecState = value;
            }
        }
        public TaxEventsStates State
        {
            get
            {
                // A typed view of DecState; the setter writes through DecState.
                return (TaxEventsStates)DecState;
            }
            set
            {
                DecState = (Decimal)value;
            }
        }

        protected String m_TypeSymbol;
        [RSavedProperty("B98FLTP", "p_B98FLTP")]
        public String TypeSymbol
        {
            get
            {
                CheckLoad();
                return m_TypeSymbol;
            }
            set
            {
                m_TypeSymbol = value;
            }
        }

        private decimal m_IdAgree;
        /// <summary>
        /// Column B98RNID, which RTaxMessage maps as ExcerptionPartInAccountFileNumber.
        /// </summary>
        [RSavedProperty("B98RNID", "")]
        public decimal IdAgree
        {
            get
            {
                CheckLoad();
                return m_IdAgree;
            }
            set
            {
                m_IdAgree = value;
            }
        }

        private decimal? m_IdAccount;
        [RSavedProperty("IdAccount", "")]
        public decimal? IdAccount
        {
            get
            {
                CheckLoad();
                return m_IdAccount;
            }
            set
            {
                m_IdAccount = value;
            }
        }

        private IAccount m_MainAccount;
        /// <summary>
        /// Looked up through the factory by IdAccount and cached. A null result is not cached, so a
        /// missing account is looked up again on every read.
        /// </summary>
        public IAccount MainAccount
        {
            get
            {
                if (m_MainAccount == null)
                {
                    m_MainAccount = RBusinessObjectFactory.Current.GetObject(IdAccount, typeof(RAccount)) as RAccount;
                }
                return m_MainAccount;
            }
        }

        public String MainAccountName
        {
            get
            {
                // Empty when no account resolves or its ID is 0.
                if (MainAccount != null && MainAccount.ID != 0)
                {
                    return MainAccount.Name;
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Returns null when there is no main account, its ID is 0 or below, it has no owner, or
        /// the result is not an RObject.
        /// </summary>
        public RObject Owner
        {
            get
            {
                RAccount mainAcc = MainAccount as RAccount;
                IObject owner = null;
                if ((mainAcc != null) && (mainAcc.ID > 0) && (mainAcc.Owner != null))
                {
                    RBaseAgree agree = mainAcc.Owner as RBaseAgree;
                    // When the account owner's TypeID is 109, the owner is reloaded through the
                    // factory as RLegalAgree and that agreement's Owner is returned. Otherwise the
                    // account owner is cast to RBaseAgree and its Owner is returned.
                    if ((decimal)mainAcc.Owner.TypeID == 109)
                    {
                        RLegalAgree legal = RBusinessObjectFactory.Current
                                                  .GetObject(mainAcc.Owner.ID, typeof(RLegalAgree)) as RLegalAgree;
                        owner = legal.Owner;
                    }
                    else
                    {
                        owner = agree.Owner;
                    }
                }
                return owner as RObject;
            }
        }
        /// <summary>
        /// Owner is not cached, so each reference here resolves the account-to-agreement chain
        /// again.
        /// </summary>
        public string OwnerName
        {
            get
            {
                String retVal = String.Empty;
                if ((this.Owner != null) && (this.Owner.ID != 0))
                {
                    // Uses the owner's Name by default. For an RClient it is NAMF, NAMI and NAMO
                    // joined by single spaces. Empty without an owner or when its ID is 0.
                    retVal = this.Owner.Name;
                    if(this.Owner is RClient)
                    {
                        retVal = (this.Owner as RClient).NAMF + " " + (this.Owner as RClient).NAMI + " " + (this.Owner as RClient).NAMO;
                    }
                }
                return retVal;
            }
        }
        public Decimal DecOwnerType
        {
            get
            {
                // The owner's TypeID as a Decimal, or 0 when there is no owner.
                Decimal retVal = 0;
                if (this.Owner != null)
                {
                    retVal = (Decimal)this.Owner.TypeID;
                }
                return retVal;
            }
        }

        public TaxEventsTypes Type
        {
            get
            {
                TaxEventsTypes retVal = TaxEventsTypes.None;
                // Only C, D, E and H through M are mapped. F, G, null and any other symbol leave
                // TaxEventsTypes.None.
                switch (TypeSymbol)
                {
                    case "C":
                        retVal = TaxEventsTypes.NewAccountOpened;
                        break;
                    case "D":
                        retVal = TaxEventsTypes.AccountClosed;
                        break;
                    case "E":
                        retVal = TaxEventsTypes.AccountChanged;
                        break;
                    case "H":
                        retVal = TaxEventsTypes.PauseOperationsForAccount;
                        break;
                    case "I":
                        retVal = TaxEventsTypes.CancelPauseOperationForAccount;
                        break;
                    case "J":
                        retVal = TaxEventsTypes.Transfer;
                        break;
                    case "K":
                        retVal = TaxEventsTypes.AccountsInfoQuery;
                        break;
                    case "L":
                        retVal = TaxEventsTypes.Requirement;
                        break;
                    case "M":
                        retVal = TaxEventsTypes.BankGarantyRequirement;
                        break;
                }
                return retVal;
            }
        }

        #endregion

        #region funcs

        #endregion

        #region refs
        private RTaxEventMessagesCollection m_Messages;

        /// <summary>
        /// Filled on first read: CheckLoad runs, then StdGet is asked for the collection through
        /// the TaxEventID-to-ID link. A non-null value given to the setter is returned as is,
        /// without that fetch.
        /// </summary>
        [RLinkCollectionProperty("TaxEventID", "ID")]
        public RTaxEventMessagesCollection Messages
        {
            get
            {
                if (m_Messages == null)
                {
                    CheckLoad();
                    m_Messages = (RTaxEventMessagesCollection)StdGet(m_Messages, "Messages");
                }
                return m_Messages;
            }
            set
            {
                m_Messages = value;
            }
        }
        #endregion

        #region new props

        private decimal m_EMID;
        [RSavedProperty("EMID", "")]
        public decimal EMID
        {
            get
            {
                CheckLoad();
                return m_EMID;
            }
            set { m_EMID = value; }
        }

        private decimal m_OWID;
        [RSavedProperty("OWID", "")]
        public decimal OWID
        {
            get
            {
                CheckLoad();
                return m_OWID;
            }
            set { m_OWID = value; }
        }

        private DateTime? m_EventDate;
        [RSavedProperty("EventDate", "")]
        public DateTime? EventDate
        {
            get
            {
                CheckLoad();
                return m_EventDate;
            }
            set
            {
                m_EventDate = value;
            }
        }

        private decimal m_FirstMessageCreateNumber;
        /// <summary>
        /// Column B98P011, which RTaxMessage maps as TransactionIDInDate.
        /// </summary>
        [RSavedProperty("B98P011")]
        public decimal FirstMessageCreateNumber
        {
            get
            {
                CheckLoad();
                return m_FirstMessageCreateNumber;
            }
            set { m_FirstMessageCreateNumber = value; }
        }

        public RUser User
        {
            get
            {
                // Looked up through the factory by EMID on every read, not cached; Department
                // works the same way with OWID.
                return RBusinessObjectFactory.Current.GetObject(EMID, RObjectStandardTypes.Employee) as RUser;
            }
        }

        public RDepartment Department
        {
            get
            {
                return RBusinessObjectFactory.Current.GetObject(OWID, RObjectStandardTypes.Department) as RDepartment;
            }
        }

        #endregion
    }

    /// <summary>
    /// Messages of one event, read with TaxEventID passed as the input Number parameter p_ID.
    /// Constructors without an id leave it at 0.
    /// </summary>
    [RReadCollectionAttribute("TAX_DATA_EXCHANGE.GetTaxMesEventMessages", ThisOnly = true)]
    public class RTaxEventMessagesCollection : RBaseObjectCollection<RTaxMessage>
    {
        public RTaxEventMessagesCollection()
            : base()
        {
            m_TaxEventID = 0;
        }

        public RTaxEventMessagesCollection(QUARATOR.Business.TypeManager.Report.IReport rep)
            : base(rep)
        {
            m_TaxEventID = 0;
        }

        public RTaxEventMessagesCollection(decimal taxEventId)
            : this()
        {
            m_TaxEventID = taxEventId;
        }

        /// <summary>
        /// The report overload calls the base with the report directly instead of chaining the
        /// default constructor, then sets the id itself.
        /// </summary>
        public RTaxEventMessagesCollection(decimal taxEventId, QUARATOR.Business.TypeManager.Report.IReport rep)
            : base(rep)
        {
            m_TaxEventID = taxEventId;
        }

        private decimal m_TaxEventID;

        [RServiceProperty("p_ID", OutDbType = DbParameterType.Number, Direction = ParameterDirection.Input)]
        public decimal TaxEventID
        {
            get { return m_TaxEventID; }
            set { m_TaxEventID = value; }
        }
    }

    /// <summary>
    /// Events read for the range given by BeginDate and EndDate, both passed as input Date
    /// parameters.
    /// </summary>
    [RReadCollection("TAX_DATA_EXCHANGE.GetTaxEvents", ColID = "p_ID", ThisOnly = true )]
    public class RTaxEventsCollection : RObjectCollection<RTaxMessageEvent>
    {
        public RTaxEventsCollection()
            : base()
        {
            // The default range runs from DateTime's minimum value up to the current local time.
            m_BeginDate = new DateTime();
            m_EndDate = DateTime.Now;
        }

        public RTaxEventsCollection(DateTime beginDate, DateTime endDate)
            : this()
        {
            m_BeginDate = beginDate;
            m_EndDate = endDate;
        }

        public RTaxEventsCollection(DateTime beginDate, DateTime endDate, QUARATOR.Business.TypeManager.Report.IReport rep)
            : base(rep)
        {
            m_BeginDate = beginDate;
            m_EndDate = endDate;
            // With a report, the same range is also written into the report parameters
            // B98P012_from and B98P012_to. Each is cleared and then given its new date, so old
            // values do not remain.
            Parameters["B98P012_from"].Values.Clear();
            Parameters["B98P012_to"].Values.Clear();
            Parameters["B98P012_from"].Values.Add(beginDate);
            Parameters["B98P012_to"].Values.Add(endDate);
        }

        private DateTime m_BeginDate;

        [RServiceProperty("p_BeginDate", OutDbType = DbParameterType.Date, Direction = ParameterDirection.Input)]
        public DateTime BeginDate
        {
            get { return m_BeginDate; }
            set { m_BeginDate = value; }
        }

        private DateTime m_EndDate;

        [RServiceProperty("p_EndDate", OutDbType = DbParameterType.Date, Direction = ParameterDirection.Input)]
        public DateTime EndDate
        {
            get { return m_EndDate; }
            set { m_EndDate = value; }
        }
    }
}
