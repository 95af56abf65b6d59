/*
 * Represents one account node of an accounting plan as a persisted hierarchical object, and maps
 * its properties to columns and parameters of the ACCOUNT_PLAN_CORE load, save and delete
 * procedures through attributes. Many boolean and enum properties are packed as single characters,
 * or in one case two digits, into the NodeFlags string. They read and write it through
 * _getValueFlag and _setValueFlag, and the NodeFlags setter raises change notifications for the
 * properties derived from it. Related lookups are fetched lazily: the parent account by
 * ParentAccountId, the elements collection, and the static standard collections for levels and
 * groups, which all instances share. Static helpers find an account by its number in a plan chosen
 * by a database function and return null on any failure. Equality is decided by the runtime type
 * and ID alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using QUARATOR.ABS.Interfaces;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interfaces;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.AccountPlan.Models
{
    /// <summary>
    /// The attributes tie the class to the GetAccountingPlanAccount, SaveAccountingPlanAccount and
    /// DeleteAccountEntity procedures. They declare the hierarchy through the Accounts children,
    /// ParentAccountId as the parent key and AccountingPlanId as the plan key. They also map column
    /// F13ANID and the in/out parameter p_F13ANID to ID, so a save can return the ID the database
    /// assigns.
    /// </summary>
    [RLoadProcedure("ACCOUNT_PLAN_CORE.GetAccountingPlanAccount", ThisOnly = true)]
    [RSavedProcedure("ACCOUNT_PLAN_CORE.SaveAccountingPlanAccount", ThisOnly = true)]
    [RDeleteProcedure("ACCOUNT_PLAN_CORE.DeleteAccountEntity", ThisOnly = true)]
    [RHierarchicalItemProperties("Accounts", "", "ParentAccountId", "AccountingPlanId")]
    [RSavedClassPropertyAttribute("F13ANID", "", "ID")]
    [RSavedClassPropertyAttribute("p_F13ANID", "p_nANID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassPropertyAttribute("F13ANNM", "p_nANNM", "Name")]
    [RSavedClassPropertyAttribute("F13TYPE", "p_nTYPE", "TypeID")]
    public class RAccountingPlanAccount : RHierarchicalObject, IAccountingPlanAccount, IEquatable<RAccountingPlanAccount>
    {
        #region Field

        /// <summary>
        /// Backing fields for the persisted scalar properties below. Their getters call CheckLoad
        /// before returning them.
        /// </summary>
        private decimal m_AccountingPlanId;
        private decimal m_IntAccountStatus;
        private decimal m_ParentAccountId;
        private decimal m_AccountRestUnitId;
        private decimal m_DocumentAppearenceSourceID;
        private decimal m_DocumentAppearenceSourceTypeID;
        private decimal m_ExternalSystemID;
        private decimal m_IDInExternalSystem;

        /// <summary>
        /// Text copied into ParentAccountMetric.Value each time that metric is read.
        /// </summary>
        private string m_ParentMetricValue;

        /// <summary>
        /// Packed flag string. Each character position, counted from 1, holds one setting, and
        /// positions 8 and 9 together hold the two-digit weight.
        /// </summary>
        private string m_NodeFlags;
        private string m_AccountNodeNumberPattern;
        private string m_AccountNodeNumberMask;
        private DateTime m_AccountNodeBeginDate;
        private DateTime m_AccountNodeEndDate;
        /// <summary>
        /// Only read and written through IsSaveCopyMode; the constructor and Initialize both reset
        /// it to false.
        /// </summary>
        private bool m_IsSaveCopyMode;
        /// <summary>
        /// Starts as an empty string rather than null, so AccountNumberAndName formats cleanly
        /// before anything is loaded.
        /// </summary>
        private string _fullName = string.Empty;

        /// <summary>
        /// Cached parent instance; ParentAccount replaces it when its ID no longer matches
        /// m_ParentAccountId.
        /// </summary>
        private RAccountingPlanAccount m_ParentAccount;
        private ObservableCollection<RAccountingPlanAccount> m_SetOfParentAccounts;

        private decimal m_IdBalanceSection;

        private ObservableCollection<RAccountingPlanAccount> m_SetOfAccountWithMetric;
        private RMetric m_AccountMetric;
        private RMetric m_ParentAccountMetric;  
        #endregion

        #region Constructors

        /// <summary>
        /// The subscription to its own PropertyChanged is made last, so the assignments in
        /// Initialize raise no derived notifications through the handler.
        /// </summary>
        public RAccountingPlanAccount()
            : base()
        {
            IsSaveCopyMode = false;
            // Passes the type identifier to the base class before Initialize resets the fields.
            SetTypeID(940);
            Initialize();
            this.PropertyChanged +=new System.ComponentModel.PropertyChangedEventHandler(RAccountingPlanAccount_PropertyChanged);
        }

        /// <summary>
        /// Chains to the default constructor, so every default is in place before ID is assigned.
        /// ParentAccount and Empty create placeholder instances this way.
        /// </summary>
        public RAccountingPlanAccount(decimal id)
            : this()
        {
            ID = id;
        }
        #endregion


        /// <summary>
        /// Calls base.Initialize first, then resets this class's own state: an empty name, zero
        /// plan, parent and rest-unit IDs, empty pattern and mask, and the default flag string.
        /// </summary>
        protected void Initialize()
        {
            base.Initialize();


            base.Name = string.Empty;
            m_AccountingPlanId = 0;
            m_ParentAccountId = 0;
            m_AccountRestUnitId = 0;

            m_ParentMetricValue = string.Empty;

            // Default flags: every position reads as '0' except positions 8 and 9, which hold
            // "50". So WeightOfAccount starts at 50, ManagedTimeMode at InRealTime,
            // ActivePassiveState at None and every boolean flag at false.
            m_NodeFlags = "000000050";
            m_AccountNodeNumberPattern = string.Empty;
            m_AccountNodeNumberMask = string.Empty;
            IsSaveCopyMode = false;
        }

        /// <summary>
        /// AccountNumberAndName and ElementGroups are both computed from Name, so a Name change
        /// must re-announce them.
        /// </summary>
        void RAccountingPlanAccount_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                NotifyPropertyChanged(() => this.AccountNumberAndName);
                NotifyPropertyChanged(() => this.ElementGroups);
            }
        }

        #region Properties

        /// <summary>
        /// Plan key. Elements uses it to build its collection, and the class attribute names it as
        /// the plan key of the hierarchy.
        /// </summary>
        [RSavedProperty("F13APID", "p_nAPID")]
        public decimal AccountingPlanId
        {
            get
            {
                CheckLoad();
                return m_AccountingPlanId;
            }
            set
            {
                m_AccountingPlanId = value;
            }
        }

        /// <summary>
        /// The value is bound through the metric's ID. The saved direction is Input and the loaded
        /// direction is Output.
        /// </summary>
        [RSavedProperty("F13ANMI", "p_nANMI", "ID", SavedDirection = ParameterDirection.Input, LoadDirection = ParameterDirection.Output)]
        public RMetric AccountMetric
        {
            get
            {
                // Any exception while loading or reading the metric is swallowed, so the getter
                // never throws.
                try
                {
                    CheckLoad();
                    m_AccountMetric = (RMetric)StdGet(m_AccountMetric, "AccountMetric");
                }
                catch (Exception)
                {
                    // The fallback is a new metric marked New = true, and it stays cached in the
                    // field for later reads.
                    m_AccountMetric = new RMetric();
                    m_AccountMetric.New = true;
                }
                return m_AccountMetric;
            }
            set
            {

                if (m_AccountMetric != value)
                {
                    m_AccountMetric = value;
                    RaisePropertyChanged(() => this.AccountMetric);
                }
            }
        }

        /// <summary>
        /// Same binding as AccountMetric. The getter also stamps ParentMetricValue onto the metric
        /// it returns.
        /// </summary>
        [RSavedProperty("F13PAMI", "p_nPAMI", "ID", SavedDirection = ParameterDirection.Input, LoadDirection = ParameterDirection.Output)]
        public RMetric ParentAccountMetric
        {
            get
            {
                try
                {
                    CheckLoad();
                    m_ParentAccountMetric = (RMetric)StdGet(m_ParentAccountMetric, "ParentAccountMetric");
                    // Overwrites the metric's Value with the separately persisted F13PAMV text on
                    // every read, so this column is what a caller sees.
                    if (m_ParentAccountMetric != null)
                    {
                        m_ParentAccountMetric.Value = m_ParentMetricValue;
                    }
                }
                catch (Exception)
                {
                    m_ParentAccountMetric = new RMetric();
                    m_ParentAccountMetric.New = true;
                }
                return m_ParentAccountMetric;
            }
            set
            {
                m_ParentAccountMetric = value;
            }
        }

        [RSavedProperty("F13ARUC", "p_nARUC")]
        public decimal AccountRestUnitId
        {
            get
            {
                CheckLoad();
                return m_AccountRestUnitId;
            }
            set
            {
                m_AccountRestUnitId = value;
            }
        }

        [RSavedProperty("F13PAMV", "p_nPAMV")]
        public string ParentMetricValue
        {
            get
            {
                CheckLoad();
                return m_ParentMetricValue;
            }
            set
            {
                if (m_ParentMetricValue != value)
                {
                    m_ParentMetricValue = value;
                    NotifyPropertyChanged(() => this.ParentMetricValue);
                }
            }
        }

        /// <summary>
        /// The setter also re-announces AccountNumberAndName, because that text includes FullName.
        /// </summary>
        [RSavedProperty("F13ANDS", "p_nANDS")]
        public string FullName
        {
            get
            {
                CheckLoad();
                return _fullName;
            }
            set
            {
                if (_fullName != value)
                {
                    _fullName = value;
                    NotifyPropertyChanged(() => this.FullName); 
                    NotifyPropertyChanged(() => this.AccountNumberAndName);
                }
            }
        }

        /// <summary>
        /// An alias for FullName. Reads and writes go through FullName, with its CheckLoad and
        /// notifications.
        /// </summary>
        public string Description
        {
            get
            {
                return FullName;
            }
            set
            {
                FullName = value;
            }
        }

        /// <summary>
        /// Name and FullName joined by one space. An empty FullName leaves a trailing space, for
        /// example "100 " when Name is "100".
        /// </summary>
        public string AccountNumberAndName
        {
            get
            {
                return string.Format("{0} {1}", this.Name, this.FullName);
            }
        }
        [RSavedProperty("F13ANNP", "p_nANNP")]
        public string AccountNodeNumberPattern
        {
            get
            {
                CheckLoad();
                return m_AccountNodeNumberPattern;
            }
            set
            {
                if (m_AccountNodeNumberPattern != value)
                {
                    m_AccountNodeNumberPattern = value;
                    NotifyPropertyChanged(() => this.AccountNodeNumberPattern);
                }
            }
        }

        [RSavedProperty("F13ANMS", "p_nANMS")]
        public string AccountNodeMask
        {
            get
            {
                CheckLoad();
                return m_AccountNodeNumberMask;
            }
            set
            {
                if (m_AccountNodeNumberMask != value)
                {
                    m_AccountNodeNumberMask = value;
                    NotifyPropertyChanged(() => this.AccountNodeMask);
                }
            }
        }
        /// <summary>
        /// The setter stores any string without a change check, then re-announces the derived
        /// properties that have no notification of their own or depend on several positions. Flag
        /// positions: 1 IsBalance, 2 ManagedTimeMode, 4 IsInventoryDisabled, 5 IsDefaultAccount, 6
        /// ActivePassiveState, 7 IsRevaluation, 8 to 9 WeightOfAccount, 10 IsPhisical, 11
        /// IsJuridical, 12 RezidentStatus, 13 IsOnlyRub, 14 IntElementLevel.
        /// </summary>
        [RSavedProperty("F13ANFL", "p_nANFL")]
        public string NodeFlags
        {
            get
            {
                CheckLoad();
                return m_NodeFlags;
            }
            set
            {
                // Because the derived properties are announced here, setters such as IsJuridical,
                // IsOnlyRub and RezidentStatus need not raise anything themselves.
                m_NodeFlags = value;
                NotifyPropertyChanged(() => this.ActivePassiveState);
                NotifyPropertyChanged(() => this.IsNoneState);
                NotifyPropertyChanged(() => this.IsActiveState);
                NotifyPropertyChanged(() => this.IsPassiveState);
                NotifyPropertyChanged(() => this.IsPhisical);
                NotifyPropertyChanged(() => this.IsJuridical);

                NotifyPropertyChanged(() => this.RezidentStatus);
                NotifyPropertyChanged(() => this.IsRezidentOnly);
                NotifyPropertyChanged(() => this.IsNotRezidentOnly);
                NotifyPropertyChanged(() => this.IsOnlyRub);
            }
        }

        /// <summary>
        /// Position 5 of NodeFlags. Only the character "1" counts as true, so a missing position
        /// reads as false.
        /// </summary>
        public bool IsDefaultAccount
        {
            get
            {
                return _getValueFlag(this.NodeFlags, 5) == "1";
            }
            set
            {
                if (IsDefaultAccount != value)
                {
                    this.NodeFlags = _setValueFlag(this.NodeFlags, 5, value ? "1" : "0");
                    NotifyPropertyChanged(() => this.IsDefaultAccount);
                }

            }
        }

        /// <summary>
        /// Position 1 of NodeFlags. Only "1" counts as true.
        /// </summary>
        public bool IsBalance
        {
            get
            {
                return _getValueFlag(this.NodeFlags, 1) == "1";
            }
            set
            {
                if (IsBalance != value)
                {
                    // A change here announces IsInventoryDisabled rather than IsBalance itself.
                    this.NodeFlags = _setValueFlag(this.NodeFlags, 1, value ? "1" : "0");
                    NotifyPropertyChanged(() => this.IsInventoryDisabled);
                }
            }
        }

        /// <summary>
        /// Position 2 of NodeFlags. The getter maps "1", "2" and "3" to InEndOperDay,
        /// InSpecifiedDay and Manual, and any other character, or none, to InRealTime. The setter
        /// writes "0" for InRealTime.
        /// </summary>
        public ManagedTimeModes ManagedTimeMode
        {
            get
            {
                string timeMode = _getValueFlag(this.NodeFlags, 2);
                switch (timeMode)
                {
                    case "1":
                        return ManagedTimeModes.InEndOperDay;
                    case "2":
                        return ManagedTimeModes.InSpecifiedDay;
                    case "3":
                        return ManagedTimeModes.Manual;
                    default:
                        return ManagedTimeModes.InRealTime;
                }
            }
            set
            {
                if (ManagedTimeMode != value)
                {
                    string timeMode;
                    switch (value)
                    {
                        case ManagedTimeModes.InEndOperDay:
                            timeMode = "1";
                            break;
                        case ManagedTimeModes.InSpecifiedDay:
                            timeMode = "2";
                            break;
                        case ManagedTimeModes.Manual:
                            timeMode = "3";
                            break;
                        default:
                            timeMode = "0";
                            break;
                    }
                    this.NodeFlags = _setValueFlag(this.NodeFlags, 2, timeMode);
                }

            }
        }
        public bool IsInventoryDisabled
        {
            get
            {
                return _getValueFlag(this.NodeFlags, 4) == "1";
            }
            set
            {
                if (IsInventoryDisabled != value)
                {
                    this.NodeFlags = _setValueFlag(this.NodeFlags, 4, value ? "1" : "0");
                    NotifyPropertyChanged(() => this.IsInventoryDisabled);
                }
            }
        }

        /// <summary>
        /// Position 6 of NodeFlags. "1" means Active, "2" means Passive, and anything else,
        /// including a string too short to have position 6, means None. The setter writes "0" for
        /// None.
        /// </summary>
        public ActivePassiveStates ActivePassiveState
        {
            get
            {
                string activePassive = _getValueFlag(this.NodeFlags, 6);
                switch (activePassive)
                {
                    case "1":
                        return ActivePassiveStates.Active;
                    case "2":
                        return ActivePassiveStates.Passive;
                    default:
                        return ActivePassiveStates.None;
                }
            }
            set
            {
                if (ActivePassiveState != value)
                {
                    string activePassive;
                    switch (value)
                    {
                        case ActivePassiveStates.Active:
                            activePassive = "1";
                            break;
                        case ActivePassiveStates.Passive:
                            activePassive = "2";
                            break;
                        default:
                            activePassive = "0";
                            break;
                    }
                    this.NodeFlags = _setValueFlag(this.NodeFlags, 6, activePassive);
                }
            }
        }

        /// <summary>
        /// Setting true makes the state Active. Setting false moves it to None only when it is
        /// currently Active.
        /// </summary>
        public bool IsActiveState
        {
            get
            {
                return ActivePassiveState == ActivePassiveStates.Active;
            }
            set
            {
                if (IsActiveState != value)
                {
                    if (value && ActivePassiveState != ActivePassiveStates.Active)
                    {
                        this.ActivePassiveState = ActivePassiveStates.Active;
                        return;
                    }
                    // Reached only when value is false, so an Active state is cleared to None and
                    // Passive is left alone.
                    if (ActivePassiveState == ActivePassiveStates.Active)
                        this.ActivePassiveState = ActivePassiveStates.None;
                }
            }
        }

        public bool IsPassiveState
        {
            get
            {
                return ActivePassiveState == ActivePassiveStates.Passive;
            }
            set
            {
                if (IsPassiveState != value)
                {
                    if (value && ActivePassiveState != ActivePassiveStates.Passive)
                    {
                        this.ActivePassiveState = ActivePassiveStates.Passive;
                        return;
                    }
                    if (ActivePassiveState == ActivePassiveStates.Passive)
                        this.ActivePassiveState = ActivePassiveStates.None;
                }
            }
        }

        /// <summary>
        /// Only setting true has an effect: it moves an Active or Passive state to None. Setting
        /// false leaves the state unchanged, because no other state is implied.
        /// </summary>
        public bool IsNoneState
        {
            get
            {
                return ActivePassiveState == ActivePassiveStates.None;
            }
            set
            {
                if (IsNoneState != value)
                {
                    if (value && ActivePassiveState != ActivePassiveStates.None)
                    {
                        this.ActivePassiveState = ActivePassiveStates.None;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Position 7 of NodeFlags. Only "1" counts as true.
        /// </summary>
        public bool IsRevaluation
        {
            get
            {
                return _getValueFlag(NodeFlags, 7) == "1";
            }
            set
            {
                if (IsRevaluation != value)
                {
                    string bval = value ? "1" : "0";
                    NodeFlags = _setValueFlag(this.NodeFlags, 7, bval);
                    NotifyPropertyChanged(() => this.IsRevaluation);
                }
            }
        }

        /// <summary>
        /// A two-digit number at positions 8 and 9 of NodeFlags. With the default flags "000000050"
        /// the read gives "50". Text that does not parse, such as an empty string from a short flag
        /// string, also gives 50.
        /// </summary>
        public decimal WeightOfAccount
        {
            get
            {
                string weight = _getValueFlag(NodeFlags, 8, 2);
                decimal numWeight;
                if (!decimal.TryParse(weight, out numWeight))
                    numWeight = 50;
                return numWeight;
            }
            set
            {
                // The value is clamped to 0 to 99 and truncated, so 150 becomes 99, -4 becomes 0
                // and 7.8 becomes 7. It then always fits the two-character slot.
                if (value < 0)
                    value = 0;
                if (value > 99)
                    value = 99;
                value = decimal.Truncate(value);
                if (WeightOfAccount != value)
                {
                    string weight = ((int)value).ToString();
                    // Values below 10 get a leading zero, so 7 is written as "07" and "000000050"
                    // becomes "000000007". Without it a single digit would replace only position 8
                    // and leave the old position 9.
                    if (value < 10)
                        weight = string.Format("0{0}", weight);
                    this.NodeFlags = _setValueFlag(this.NodeFlags, 8, weight);
                    NotifyPropertyChanged(() => this.WeightOfAccount);
                }

            }
        }

        /// <summary>
        /// Position 10 of NodeFlags. The first write pads the default nine-character string with
        /// '0' up to this position.
        /// </summary>
        public bool IsPhisical
        {
            get
            {
                return _getValueFlag(NodeFlags, 10) == "1";
            }
            set
            {
                if (IsPhisical != value)
                {
                    NodeFlags = _setValueFlag(NodeFlags, 10, value ? "1" : "0");
                    NotifyPropertyChanged(() => this.IsPhisical);
                }
            }
        }

        /// <summary>
        /// Position 11 of NodeFlags. The NodeFlags setter raises the notification for this
        /// property.
        /// </summary>
        public bool IsJuridical
        {
            get
            {
                return _getValueFlag(NodeFlags, 11) == "1";
            }
            set
            {
                if (IsJuridical != value)
                {
                    NodeFlags = _setValueFlag(NodeFlags, 11, value ? "1" : "0");
                }
            }
        }

        /// <summary>
        /// Position 12 of NodeFlags. "1" is RezidentOnly, "2" is NotRezidentOnly, and anything
        /// else, including the empty result for the default nine-character flags, is None.
        /// </summary>
        public RRezidentStatusCoaAccount RezidentStatus
        {
            get
            {
                switch (_getValueFlag(NodeFlags, 12))
                {
                    case "1":
                        return RRezidentStatusCoaAccount.RezidentOnly;
                    case "2":
                        return RRezidentStatusCoaAccount.NotRezidentOnly;
                    default:       
                        return RRezidentStatusCoaAccount.None;
                }
            }
            set 
            {
                string cValue = _getValueFlag(NodeFlags, 12);
                string newValue;
                switch (value)
                {
                    case RRezidentStatusCoaAccount.RezidentOnly:
                        newValue = "1";
                        break;
                    case RRezidentStatusCoaAccount.NotRezidentOnly:
                        newValue = "2";
                        break;
                    default:    
                        newValue = "0"; 
                        break;
                }
                // Writes only when the encoded character differs from the stored one. For the
                // default flags the stored value is "", so even setting None writes "0" and pads
                // the flags to 12 characters.
                if (newValue != cValue)
                {
                    NodeFlags = _setValueFlag(NodeFlags, 12, newValue);
                }
            }
        }

        /// <summary>
        /// Setting true selects RezidentOnly. Setting false falls back to None only when
        /// RezidentOnly is current, so NotRezidentOnly is left alone.
        /// </summary>
        public bool IsRezidentOnly
        {
            get
            {
                return RezidentStatus == RRezidentStatusCoaAccount.RezidentOnly;
            }
            set 
            {
                if (IsRezidentOnly != value)
                {
                    if (value)
                    {
                        RezidentStatus = RRezidentStatusCoaAccount.RezidentOnly;
                        return;
                    }
                    if (IsRezidentOnly)
                        RezidentStatus = RRezidentStatusCoaAccount.None;
                }
            }
        }

        /// <summary>
        /// The same pattern as IsRezidentOnly, for the NotRezidentOnly value.
        /// </summary>
        public bool IsNotRezidentOnly
        {
            get
            {
                return RezidentStatus == RRezidentStatusCoaAccount.NotRezidentOnly;
            }
                set
                {
                    if (IsNotRezidentOnly != value)
                    {
                        if (value)
                        {
                            RezidentStatus = RRezidentStatusCoaAccount.NotRezidentOnly;
                            return;
                        }
                        if (IsNotRezidentOnly)
                            RezidentStatus = RRezidentStatusCoaAccount.None;
                    }
            
            }
        }

        /// <summary>
        /// Position 13 of NodeFlags. Only "1" counts as true.
        /// </summary>
        public bool IsOnlyRub
        {
            get
            {
                return _getValueFlag(NodeFlags, 13) == "1";
            }
            set
            {
                if (IsOnlyRub != value)
                {
                    string bval = value ? "1" : "0";
                    NodeFlags = _setValueFlag(this.NodeFlags, 13, bval);
                }
            }
        }
        
        /// <summary>
        /// One digit at position 14 of NodeFlags. Text that does not parse reads as 0, and so does
        /// a string too short to reach position 14.
        /// </summary>
        public int IntElementLevel
        {
            get
            {
                string strIntElementLevel = _getValueFlag(NodeFlags, 14);
                int iIntElementLevel;
                if(!int.TryParse( strIntElementLevel, out iIntElementLevel))
                    iIntElementLevel=0;
                // Not reachable for a single parsed character; it keeps the 0 to 9 range explicit.
                if (iIntElementLevel < 0 || iIntElementLevel > 9)
                    iIntElementLevel = 0;
                return iIntElementLevel;
            }
            set
            {
                // An out-of-range value is replaced by 0, not clamped, so 12 and -3 both store
                // "0".
                if (value < 0 || value > 9)
                    value = 0;
                if (IntElementLevel != value)
                {
                    string sValue = value.ToString();
                    NodeFlags = _setValueFlag(NodeFlags, 14, sValue);
                }
            }
        }

        /// <summary>
        /// Cache shared by all instances, filled on the first read of ElementLevels.
        /// </summary>
        static private RStandardCollection _elementLevels = null;

        /// <summary>
        /// Finds the level item whose ID equals IntElementLevel. If there is none, it returns the
        /// item with ID 0.
        /// </summary>
        public RStandardCollectionItem ElementLevel
        {
            get
            {
                return ElementLevels.FindByID(IntElementLevel) ?? ElementLevels.FindByID(0);
            }
        }

        public string StrElementLevel
        {
            get
            { return ElementLevel.Name; }
        }

        /// <summary>
        /// A nullable view over a non-nullable field. The date that
        /// Convert.ToDateTime("01.01.0001") yields marks "no date", so a field never assigned reads
        /// as null.
        /// </summary>
        [RSavedProperty("F13ANBD", "p_nANBD", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Date)]
        public DateTime? AccountNodeBeginDate
        {
            get
            {
                CheckLoad();
                // That parsed date equals the default value of an unassigned DateTime field, which
                // is why a new object reports null here.
                if (m_AccountNodeBeginDate == System.Convert.ToDateTime("01.01.0001"))
                    return null;
                else
                    return m_AccountNodeBeginDate;
            }
            set
            {
                // Assigning null stores the marker date instead of clearing the field, and the
                // getter turns it back into null.
                if (value.HasValue)
                    m_AccountNodeBeginDate = value.Value;
                else
                    m_AccountNodeBeginDate = System.Convert.ToDateTime("01.01.0001");
            }
        }



        [RSavedProperty("F13ANED", "p_nANED", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Date)]
        public DateTime? AccountNodeEndDate
        {
            get
            {
                CheckLoad();
                if (m_AccountNodeEndDate == System.Convert.ToDateTime("01.01.0001"))
                    return null;
                else
                    return m_AccountNodeEndDate;
            }
            set
            {
                if (value.HasValue)
                    m_AccountNodeEndDate = value.Value;
                else
                    m_AccountNodeEndDate = System.Convert.ToDateTime("01.01.0001");
            }
        }

        /// <summary>
        /// A plain in-memory switch with no saved-property attribute, so it is not persisted.
        /// </summary>
        public Boolean IsSaveCopyMode
        {
            get
            {
                return m_IsSaveCopyMode;
            }
            set
            {
                m_IsSaveCopyMode = value;
            }
        }

        /// <summary>
        /// Parent key of the hierarchy. ParentAccount compares it with the cached parent's ID to
        /// decide whether to rebuild that instance.
        /// </summary>
        [RSavedProperty("F13PANI", "p_nPANI")]
        public decimal ParentAccountId
        {
            get
            {
                CheckLoad();
                return m_ParentAccountId;
            }
            set
            {
                m_ParentAccountId = value;
            }
        }

        [RSavedProperty("F13FRID", "p_nFRID")]
        public decimal DocumentAppearenceSourceID
        {
            get
            {
                CheckLoad();
                return m_DocumentAppearenceSourceID;
            }
            set
            {
                m_DocumentAppearenceSourceID = value;
            }
        }

        [RSavedProperty("F13SOID", "p_nSOID")]
        public decimal DocumentAppearenceSourceTypeID
        {
            get
            {
                CheckLoad();
                return m_DocumentAppearenceSourceTypeID;
            }
            set
            {
                m_DocumentAppearenceSourceTypeID = value;
            }
        }

        [RSavedProperty("F13MAID", "p_nMAID")]
        public decimal ExternalSystemID
        {
            get
            {
                CheckLoad();
                return m_ExternalSystemID;
            }
            set
            {
                m_ExternalSystemID = value;
            }
        }

        [RSavedProperty("F13ACID", "p_nACID")]
        public decimal IDInExternalSystem
        {
            get
            {
                CheckLoad();
                return m_IDInExternalSystem;
            }
            set
            {
                m_IDInExternalSystem = value;
            }
        }
        /// <summary>
        /// Resolves the parent lazily. A new instance is created from m_ParentAccountId only when
        /// none is cached or the cached ID differs, and only when the ID is neither 0 nor -1.
        /// </summary>
        public RAccountingPlanAccount ParentAccount
        {
            get
            {
                CheckLoad();
                // When the ID is 0 or -1, no instance is created and the field is returned as it
                // is: null, or whatever the setter stored.
                if (m_ParentAccount == null || (m_ParentAccount != null && m_ParentAccount.ID != m_ParentAccountId))
                if (m_ParentAccountId != 0 && m_ParentAccountId != -1)
                    {
                        // Only the ID is set here. The new instance's other properties are
                        // whatever its own getters produce after CheckLoad.
                        m_ParentAccount = new RAccountingPlanAccount(m_ParentAccountId);
                    }
                return m_ParentAccount;
            }
            set
            {
                m_ParentAccount = value;
            }
        }

        /// <summary>
        /// Cache shared by all instances, holding every element group. TermsGroup and ElementGroups
        /// filter it.
        /// </summary>
        static private RStandardCollection _elementGroupsAll = null;

        /// <summary>
        /// Setting the key re-announces TermsGroup, whose value is looked up by this key.
        /// </summary>
        [RSavedProperty("F14GRGR", "p_sGRGR")]
        public string TermsGroupKey { get { CheckLoad(); return _termsGroupKey; } set { _termsGroupKey = value; RaisePropertyChanged(() => TermsGroup); RaisePropertyChanged(() => TermsGroupKey); } }
        string _termsGroupKey;


        /// <summary>
        /// Resolves TermsGroupKey against ElementGroupsAll by StringID. It falls back to the item
        /// with ID 0 when the key is empty or matches nothing.
        /// </summary>
        public RStandardCollectionItem TermsGroup
        {
            get
            {
                // The fallback is looked up before the key check, so an empty key returns it
                // directly.
                RStandardCollectionItem defItem = ElementGroupsAll.FindByID(0);

                if (string.IsNullOrEmpty(TermsGroupKey))
                    return defItem;

                // Compares the key with each item's StringID and takes the first match. Duplicate
                // StringIDs resolve to the earliest item.
                IStandardCollectionItem item = ElementGroupsAll.Where(itm => itm.StringID == TermsGroupKey).FirstOrDefault();

                return (item as RStandardCollectionItem) ?? defItem;
            }
            // Switching group swaps the four period values. The current ones are stored under the
            // old key, and those last stored under the new group's StringID are put back. The
            // setter reads value.ID, so it expects a non-null item.
            set
            {
                if (TermsGroup != value)
                {
                    // Nothing is stored while no group is selected, so period values entered under
                    // the default group are overwritten by the restore.
                    if(!string.IsNullOrEmpty(TermsGroupKey))
                        _rememberPeriodValues(TermsGroupKey);

                    // The item with ID 0 is stored as an empty key, so choosing it reads back as
                    // the default group.
                    if (value.ID == 0)
                        TermsGroupKey = "";
                    else TermsGroupKey = value.StringID;

                    // Restores under value.StringID even for the ID 0 item. A group never visited
                    // gets a fresh PeriodValue, which clears both periods and both measure codes
                    // to null.
                    _restorePeriodValues(value.StringID);
                }
            }
        }


        /// <summary>
        /// Snapshots the two period numbers and their two measure codes into a PeriodValue under
        /// groupKey. A repeated key overwrites the earlier snapshot.
        /// </summary>
        private void _rememberPeriodValues(string groupKey)
        {
            PeriodValue pv = new PeriodValue();

            pv._oldPeriodBegin = PeriodBegin;
            pv._oldPeriodEnd = PeriodEnd;
            pv._oldPeriodBeginMeasureCode = PeriodBeginMeasureCode;
            pv._oldPeriodEnMeasureCode = PeriodEndMeasureCode;

            // Index assignment alone would also cover both cases; the explicit check keeps a
            // single snapshot per group key.
            if (PeriodValuesDictionary.ContainsKey(groupKey))
                PeriodValuesDictionary[groupKey] = pv;
            else
                PeriodValuesDictionary.Add(groupKey, pv);
        }

        /// <summary>
        /// Writes the stored snapshot back through the public setters, so each restored value
        /// raises its change notification.
        /// </summary>
        private void _restorePeriodValues(string groupKey)
        {
            PeriodValue pv;
            if (PeriodValuesDictionary.ContainsKey(groupKey))
                pv = PeriodValuesDictionary[groupKey];
            else
                pv = new PeriodValue();

            PeriodBegin = pv._oldPeriodBegin;
            PeriodEnd = pv._oldPeriodEnd;
            PeriodBeginMeasureCode = pv._oldPeriodBeginMeasureCode;
            PeriodEndMeasureCode = pv._oldPeriodEnMeasureCode;
        }

        /// <summary>
        /// Lives only with this instance and has no saved-property attribute, so remembered period
        /// values are lost when the object is reloaded or recreated.
        /// </summary>
        private Dictionary<string, PeriodValue> PeriodValuesDictionary = new Dictionary<string, PeriodValue>();

        /// <summary>
        /// A holder for one group's period numbers and measure codes. The numbers start as null and
        /// the codes are null until assigned.
        /// </summary>
        private class PeriodValue
        {
            public decimal? _oldPeriodBegin = null;
            public decimal? _oldPeriodEnd = null;
            public string _oldPeriodBeginMeasureCode;
            public string _oldPeriodEnMeasureCode;
        }

        [RSavedProperty("F14ANPG", "p_dANPG")]
        public decimal? PeriodBegin { get { CheckLoad(); return _periodBegin; } set { _periodBegin = value; NotifyPropertyChanged(() => PeriodBegin); } }
        decimal? _periodBegin = null;

        [RSavedProperty("F14PBMS", "p_sPBMS")]
        public string PeriodBeginMeasureCode { get { CheckLoad(); return _periodBeginMeasureCode; } set { _periodBeginMeasureCode = value; NotifyPropertyChanged(() => PeriodBeginMeasureCode); NotifyPropertyChanged(() => PeriodBeginMeasure); } }
        string _periodBeginMeasureCode;

        /// <summary>
        /// Maps period measure codes to the enum: "D" for Day and "Y" for Year. PeriodBeginMeasure
        /// uses it in both directions.
        /// </summary>
        private Dictionary<string, RPeriodMeasure> PeriodMeasureDictionary = new Dictionary<string, RPeriodMeasure>() { { "D", RPeriodMeasure.Day }, { "Y", RPeriodMeasure.Year } };

        /// <summary>
        /// An enum view over PeriodBeginMeasureCode. A null code, or one not in the dictionary,
        /// reads as Unknwon.
        /// </summary>
        public RPeriodMeasure PeriodBeginMeasure
        {
            get 
            {
                if (PeriodBeginMeasureCode == null || !PeriodMeasureDictionary.ContainsKey(PeriodBeginMeasureCode))
                    return RPeriodMeasure.Unknwon;
                return PeriodMeasureDictionary[PeriodBeginMeasureCode]; 
            }
            // The setter finds the code by a reverse search of the dictionary. A value that is not
            // in it, such as Unknwon, stores a null code.
            set 
            {
                if (PeriodBeginMeasure != value)
                {
                    string m = null;
                    if (PeriodMeasureDictionary.ContainsValue(value))
                    {
                        foreach (var kv in PeriodMeasureDictionary)
                        {
                            if (kv.Value == value)
                                m = kv.Key;
                        }
                    }
                    // Goes through the code property, so the persisted string, its
                    // CheckLoad-backed getter and its notifications stay in step with the enum.
                    PeriodBeginMeasureCode = m;
                    NotifyPropertyChanged(() => PeriodBeginMeasure);
                    NotifyPropertyChanged(() => PeriodBeginMeasureCode);
                }
            }
        }

        [RSavedProperty("F14AMPE", "p_dAMPE")]
        public decimal? PeriodEnd { get { CheckLoad(); return _periodEnd; } set { _periodEnd = value; NotifyPropertyChanged(() => PeriodEnd); } }
        decimal? _periodEnd;

        [RSavedProperty("F14PEMS", "p_sPEMS")]
        public string PeriodEndMeasureCode { get { CheckLoad(); return _periodEndMeasureCode; } set { _periodEndMeasureCode = value; NotifyPropertyChanged(() => PeriodEndMeasureCode); } }
        string _periodEndMeasureCode;

        [RSavedProperty("F13CTTP", "p_nCTTP")]
        public decimal IdBalanceSection
        {
            get
            {
                CheckLoad();
                return m_IdBalanceSection;
            }
            set
            {
                m_IdBalanceSection = value;
            }
        }
        /// <summary>
        /// Unlike the other decimal keys, this setter raises a change notification on every
        /// assignment.
        /// </summary>
        [RSavedProperty("F13ACST", "p_nACST")]
        public decimal IntAccountStatus
        {
            get
            {
                CheckLoad();
                return m_IntAccountStatus;
            }
            set
            {
                m_IntAccountStatus = value;
                RaisePropertyChanged(() => IntAccountStatus);
            }
        }

        /// <summary>
        /// Cached elements collection, created on first access through GetElementsNotLoad.
        /// </summary>
        private RElementsAccPlanCollection _elements;
        public RElementsAccPlanCollection Elements
        {
            get
            {
                
                   
                // Reuses the cached collection when there is one, then loads it on the first read
                // where IsLoad is still false.
                _elements=GetElementsNotLoad();
                if (!_elements.IsLoad)
                    _elements.Load();
                return _elements;
            }

            set { _elements = value; }
        }

        /// <summary>
        /// Returns the collection without loading it. It is built once, from AccountingPlanId and
        /// ID as they stand at that first call, so later changes to either do not reach the cached
        /// collection.
        /// </summary>
        public RElementsAccPlanCollection GetElementsNotLoad()
        {
            if (_elements == null)
            {
                _elements = new RElementsAccPlanCollection(this.AccountingPlanId, this.ID);
            }
            return _elements;
        }

        /// <summary>
        /// Fetched once per process from RStandardCollectionPull and shared by every instance
        /// afterwards.
        /// </summary>
        public static RStandardCollection ElementLevels
        {
            get
            {
                if (_elementLevels == null)
                    _elementLevels = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ElemAccPlanLevel);
                return _elementLevels;
            }
        }

        /// <summary>
        /// Also fetched once and shared. ElementGroups and TermsGroup both read from this cache.
        /// </summary>
        public static RStandardCollection ElementGroupsAll
        {
            get
            {
                
                if (_elementGroupsAll == null)
                    _elementGroupsAll = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SubGroupElementAccountPlan, true);
                
                return _elementGroupsAll;
            }
        }

        /// <summary>
        /// Builds a new collection on every read. It holds the groups whose StringID starts with
        /// the first three characters of Name, so Name "2020" keeps items whose StringID begins
        /// with "202".
        /// </summary>
        public RStandardCollection ElementGroups
        {
            get
            {
                RStandardCollection ret = new RStandardCollection(true);
                // A Name shorter than three characters yields an empty collection rather than
                // matching every group.
                if (Name.Length >= 3)
                {
                    List<IStandardCollectionItem> itemsTmp = ElementGroupsAll.Where(itm => itm.StringID.Length >= 3 && itm.StringID.StartsWith(Name.Substring(0, 3))).ToList();
                    if (itemsTmp.Count > 0)
                        ret.AddRange(itemsTmp);
                }
                return ret;
            }
        }
        #endregion

        #region Методы классов


        /// <summary>
        /// Reads len characters starting at the 1-based position index. It returns "" when flags is
        /// null or empty or ends before index, which the callers treat as the default value.
        /// </summary>
        private string _getValueFlag(string flags, int index,int len=1)
        {
            string strResult = string.Empty;

            if (string.IsNullOrEmpty(flags) || flags.Length < index)
            {
                strResult = "";
            }
            else
            {
                int flagslen = flags.Length;
                // A length below 1 is raised to 1, so at least one character is read when the
                // position exists.
                len = len < 1 ? 1 : len;
                // Shortens the read when the requested slice would run past the end of the string.
                // For example, flags "000000050", index 8 and length 2 fit exactly and return
                // "50".
                if (flagslen < index + (len - 1))
                    len = flagslen - index;

                strResult = flags.Substring(index - 1, len);
            }
            return strResult;
        }

        /// <summary>
        /// Overwrites the characters starting at the 1-based position index with value and returns
        /// the new string. A null or empty value returns flags unchanged, and a null flags is
        /// treated as empty.
        /// </summary>
        private string _setValueFlag(string flags, int index, string value)
        {
            if (string.IsNullOrEmpty(value))
                return flags;
            flags = flags == null ? string.Empty : flags;
            int flagslen = flags.Length;
            int vallen = value.Length;
            // Pads with '0' when the string is too short for the slot. For example, "000000050"
            // written at position 12 becomes "000000050000" before the write and "000000050001"
            // after it.
            if (flagslen < index + (vallen - 1))
            {
                flags = flags.PadRight(index + (vallen - 1), '0');
            }
            flagslen = flags.Length;
            int lastindex=index-1;
            // The result is the prefix up to index minus 1, then value, then the rest after the
            // replaced characters. For "000000050", index 8 and "07", that gives "0000000" + "07"
            // + "" = "000000007".
            flags = string.Format("{0}{1}{2}", flags.Substring(0, index - 1), value, flags.Substring(lastindex + vallen, flagslen - (lastindex + vallen)));
            return flags;
        }

        #endregion

        /// <summary>
        /// Backing field for the shared Empty placeholder, created on first use.
        /// </summary>
        private static RAccountingPlanAccount _empty;
        public static RAccountingPlanAccount Empty {get{
            if(_empty==null){
                // The ID -1 matches the value that ParentAccount treats as "no parent". New = true
                // marks the placeholder as not yet saved. One instance is shared, so changing it
                // affects every caller.
                _empty=new RAccountingPlanAccount(-1);
                _empty.New=true;
                _empty.Name="<Нет>";
                _empty.FullName="<Отсутствует>";
            }
            return _empty; 
        }}
        /// <summary>
        /// Получить парметры в плане счетов из номера счета
        /// </summary>
        /// <param name="AccountNumber"></param>
        /// <returns></returns>
        static public RAccountingPlanAccount GetIIAccountFromNumber(string AccountNumber)
        {
            // Returns null for a null or empty number without touching the database. Otherwise it
            // selects the F13 row joined with its F14 row within the plan returned by
            // ACCOUNT_PLAN_CORE.getidcbaccountingplan(). SERV.BYTE_GET is applied to F13ANFL, the
            // column NodeFlags is saved to, at 14, the position IntElementLevel reads, and the
            // result must equal 5.
            RAccountingPlanAccount acc = null;
            if (!string.IsNullOrEmpty(AccountNumber))
            {
                try
                {
                    // The account number goes straight into the SQL text, with each single quote
                    // doubled so it stays inside the string literal.
                    string sql = string.Format("select F13.*, F14.* from F13 left outer join F14 ON F13.F13ANID = F14.F14ANID where F13.F13APID = ACCOUNT_PLAN_CORE.getidcbaccountingplan() AND SERV.BYTE_GET(F13ANFL, 14, '0')=5 AND F13.F13ANNM = '{0}'", AccountNumber.Replace("'", "''"));

                    RBaseCommand com = new RBaseCommand(sql);
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    using (IDataReader rdr = provider.ExecuteReader(com.SQL, com.Parameters))
                    {
                        // Only the first row is loaded into a new instance; later matches are
                        // ignored.
                        if (rdr.Read())
                        {
                            acc = new RAccountingPlanAccount();
                            acc.Load(rdr);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception while connecting, querying or loading is swallowed and
                    // reported as null, the same result as "not found".
                    acc = null;
                }
            }
            return acc;
        }
        /// <summary>
        /// Получить парметры в плане счетов из номера счета
        /// </summary>
        /// <param name="AccountNumber"></param>
        /// <returns></returns>
        static public RAccountingPlanAccount GetAccountFromNumber(string AccountNumber)
        {
            // The same lookup as GetIIAccountFromNumber without the level filter, so it can return
            // an account at any level of that plan.
            RAccountingPlanAccount acc = null;
            if (!string.IsNullOrEmpty(AccountNumber))
            {
                try
                {
                    // Single quotes are doubled for the same reason as in GetIIAccountFromNumber.
                    string sql = string.Format("select F13.*, F14.* from F13 left outer join F14 ON F13.F13ANID = F14.F14ANID where F13.F13APID = ACCOUNT_PLAN_CORE.getidcbaccountingplan() AND F13.F13ANNM = '{0}'", AccountNumber.Replace("'", "''"));

                    RBaseCommand com = new RBaseCommand(sql);
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    using (IDataReader rdr = provider.ExecuteReader(com.SQL, com.Parameters))
                    {
                        if (rdr.Read())
                        {
                            acc = new RAccountingPlanAccount();
                            acc.Load(rdr);
                        }
                    }
                }
                catch (Exception)
                {
                    acc = null;
                }
            }
            return acc;
        }

        /// <summary>
        /// A process-wide collection, created and loaded on the first read and returned from cache
        /// afterwards.
        /// </summary>
        static public RAccountsIICollection AccountIICollection 
        {
            get
            {
                if (_accountIICollection == null)
                {
                    _accountIICollection = new RAccountsIICollection();
                    _accountIICollection.Load();
                }
                return _accountIICollection;
            }
        }

        private static RAccountsIICollection _accountIICollection;

        #region IAccountingPlanAccount Members

        /// <summary>
        /// The explicit interface members return the typed properties, so interface callers get the
        /// same ID 0 fallback and the same lazy parent creation.
        /// </summary>
        IStandardCollectionItem IAccountingPlanAccount.ElementLevel
        {
            get
            {
                return this.ElementLevel;
            }

        }

        IAccountingPlanAccount IAccountingPlanAccount.ParentAccount
        {
            get
            {
                return ParentAccount;
            }

        }

        IStandardCollectionItem IAccountingPlanAccount.TermsGroup
        {
            get
            {
                return this.TermsGroup;
            }

        }

        #endregion

        #region Перегрузка операции сравнения

        /// <summary>
        /// Delegates to the typed Equals. A null or an object of another type fails the cast and
        /// compares as unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as RAccountingPlanAccount);
        }

        /// <summary>
        /// Two distinct instances are equal when they have the same exact runtime type and the same
        /// ID. Other fields are not compared, so two unsaved objects that share an ID are equal.
        /// </summary>
        public bool Equals(RAccountingPlanAccount other)
        {
            if (object.ReferenceEquals(other, null))
            {
                return false;
            }
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            // Requires the exact runtime type, so a subclass instance never equals a base instance
            // with the same ID.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            return this.ID == other.ID;
        }

        /// <summary>
        /// Uses ReferenceEquals for the null checks, because calling == here would recurse into
        /// this operator.
        /// </summary>
        public static bool operator ==(RAccountingPlanAccount lhs, RAccountingPlanAccount rhs)
        {
            if (Object.ReferenceEquals(lhs, null))
            {
                if (object.ReferenceEquals(rhs, null))
                {    // null == null = true.
                    return true;
                }
                // Only the left side is null.
                return false;
            }
            // Equals handles the case of null on right side.
            return lhs.Equals(rhs);
        }

        /// <summary>
        /// Defined as the negation of ==, so both operators always agree.
        /// </summary>
        public static bool operator !=(RAccountingPlanAccount lhs, RAccountingPlanAccount rhs)
        {
            return !(lhs == rhs);
        }
        #endregion
    }
}
