/*
 * Represents one node of a banking organization tree (bank, branch, office, division), mapped by
 * its class attributes to DIVISION stored procedures. It builds its hierarchy from three ancestor
 * links (PARO, PAR1, PAR2), whose meaning depends on the node's status. The Parent setter fills
 * those links from the new parent's own links. AllParents, AllChildren, the visibility checks and
 * inherited settings such as time zone, work calendar and depository read them back. Most stored
 * properties call CheckLoad before returning their fields, and related objects are resolved
 * through RBusinessObjectFactory by stored ID. Address, contact and account collections are loaded
 * lazily and watched for NeedToSave, so VirtSave writes them after the department itself and then
 * records an add or modify event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using QUARATOR.Address;
using QUARATOR.Business.Address;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Interfaces;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Структура подразделений
    /// </summary>
    [RSavedClassProperty("T28OWNM", "p_nOWNM", "Name")]
    [RSavedClassProperty("p_T28OWID", "p_nOWID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [Serializable]
    [RSavedProcedure("DIVISION.SaveDepartment", ThisOnly = true)]
    [RDeleteProcedure("DIVISION.DeleteDepartment", ThisOnly = true)]
    [RLoadProcedure("DIVISION.GetDepartmentInStructure", ThisOnly = true)]
    [RHierarchicalItemProperties("HierarchicalChildrenDepartments", "", "IdParentDepartment", "")]
    [RSavedClassProperty("T28OWST", "p_nOWST", "TypeID")]
    [RBusinessFactoryCacheable]
    public class RDepartment : RHierarchicalObject, IDepartment
    {
        /// <summary>
        /// Контракт сервиса блокировки подразделения
        /// </summary>
        [RServiceName("DIVISION.BlockedDepartment", AutoAddErrorParam = true)]
        private class DepartmentBlockedService : RExecServiceAdapter
        {
            /// <summary>
            /// Each of the three private service contracts carries only the department ID, exposed
            /// as the p_nOWID parameter of the service named in its RServiceName attribute; the
            /// public service methods near the end construct one with this department's ID and
            /// execute it through the caller's provider.
            /// </summary>
            private decimal _id = 0;
            public DepartmentBlockedService(decimal id)
            {
                _id = id;
            }
            [RServiceProperty("p_nOWID")]
            public decimal OWID { get { return _id; } set { _id = value; } }
        }

        /// <summary>
        /// Контракт сервиса разблокировки подразделения
        /// </summary>
        [RServiceName("DIVISION.UnblockedDepartment", AutoAddErrorParam = true)]
        private class DepartmentUnblockedService : RExecServiceAdapter
        {
            private decimal _id = 0;
            public DepartmentUnblockedService(decimal id)
            {
                _id = id;
            }
            [RServiceProperty("p_nOWID")]
            public decimal OWID { get { return _id; } set { _id = value; } }
        }
        
        /// <summary>
        /// Контракт сервиса удаления подразделения
        /// </summary>
        [RServiceName("DIVISION.DeleteDepartment", AutoAddErrorParam = true)]
        private class DepartmentDeletedService : RExecServiceAdapter
        {
            /// <summary>
            /// Executed by DeletededDepartment only after the open-account check has passed.
            /// </summary>
            private decimal _id = 0;
            public DepartmentDeletedService(decimal id)
            {
                _id = id;
            }
            [RServiceProperty("p_nOWID")]
            public decimal OWID { get { return _id; } set { _id = value; } }
        }

        /// <summary>
        /// Selects department rows only where t28scde is greater than zero; the t28part column is
        /// produced as a numeric null, so every row from this statement carries no value for it.
        /// </summary>
        internal static string SQLStatement_Select = "SELECT t28owid, t28ownm, t28owcd, t28sbcd, t28owst, t28paro, t28par1, t28par2, t28par3, T28ODDT, T28TZON, t28flag, t28kmod,t28caid, to_number(null) as t28part, t28jpid, T28SCDE FROM t28 where t28scde > 0 ";

        /// <summary>
        /// Filled lazily by Resources; DepartmentCurrencies and CardsRange build their lists by
        /// filtering it.
        /// </summary>
        private RObjectLinkCollection m_objResources;

        /// <summary>Фабрика-пустой объект</summary>
        private static RDepartment m_Empty = null;

        /// <summary>
        /// -1 is the "no link" value for all three ancestor links: the ParentOwner getters return
        /// null for it and _setParentForBank writes it back.
        /// </summary>
        private decimal m_nPARO = -1, m_nPAR1 = -1, m_nPAR2 = (decimal)-1;

        private int? m_TimeZone;

        private decimal m_IntDepartmentStatus;

        private decimal m_IntDepartmentState = 0;

        /// <summary>Код филиала (подразделения)</summary>
        private string m_sCode = null;
        /// <summary>Ссылка на счет депозитария подразделения</summary>
        private decimal m_nSBCD;
        /// <summary>Тип депозитария подразделения</summary>
        private decimal m_nPAR3;

        /// <summary>Календарь рабочих дней подразделения</summary>
        private decimal? m_IdWorkDaysCalendar = null;
        /// <summary>Режим работы</summary>
        private decimal? m_nKMOD;
        /// <summary>
        /// Defaults to the environment's operation date at the moment the object is constructed, so
        /// a new department starts with that date until OperDate is assigned.
        /// </summary>
        private DateTime? m_dtOperDate = QUARATOR.Common.REnvironment.Current.OperDate;
        private IDepartment objParentOwner;
        private IDepartment objParentOwner1;
        private IDepartment objParentOwner2;
        private decimal? m_IntDepositoryStatus = null;
        private RCalendar m_WorkDaysCalendar;
        private RDepartmentExchangeRatesCollection m_DepartmentExchangeRatesCollection;
        private RDepartmentStructure m_Items;
        private decimal m_IdParentDepartment;
        /// <summary>
        /// Two-character flag string: position 0 backs IsOperationDateSeparately and position 1
        /// backs IsExistsClosedDaysList, with '1' meaning true; "00" means both are off.
        /// </summary>
        private string m_DepartmentFlagsString = "00";

        /// <summary>
        /// В загрузке юридического лица
        /// </summary>
        private decimal? _IdLegalPerson = null;

        private ILegal m_LegalPerson;
        private List<ICurrency> m_DepartmentCurrencies;
        private List<ICardRange> m_CardsRange;

        /// <summary>
        /// Адреса используемые в подразделении
        /// </summary>
        private RAddressCollection _AddressCollections;

        /// <summary>
        /// Контактная информация используемая в подразделении
        /// </summary>
        private RContactInfoCollection _ContactInfoCollection;
        public bool DepMode = false;
        /// <summary>
        /// When true, VirtCheckValue returns null at once, without running the base validation or
        /// the legal-person rule.
        /// </summary>
        public bool dontCheck;

        /// <summary>
        /// Конструктор без параметров
        /// </summary>
        public RDepartment()
        {
        }

        /// <summary>
        /// Builds a department with a known ID and name and sets _IsLoad from the flag; Empty
        /// passes true, so its placeholder is marked as already loaded.
        /// </summary>
        internal RDepartment(decimal id, string name, bool loaded)
            : base(id, name)
        {
            _IsLoad = loaded;
        }

        /// <summary>
        /// Runs the parameterless constructor first, then assigns only the ID; every other field
        /// keeps its declared default.
        /// </summary>
        public RDepartment(decimal id)
            : this()
        {
            ID = id;
        }

        /// <summary>Пустое подразделение</summary>
        public static RDepartment Empty
        {
            get
            {
                // Created on first access and reused afterwards, with ID -1, a fixed display name
                // and the loaded flag set; -1 is also the value the ancestor links use for "no
                // link".
                if (m_Empty == null)
                {
                    m_Empty = new RDepartment(-1, "<Нет>", true);
                }
                return m_Empty;
            }
        }

        /// <summary>
        /// Calls the base initialization first, then replaces the child structure with an empty
        /// RDepartmentStructure and resets the flags to "00". Because m_Items is non-null after
        /// this, HierarchicalChildrenDepartments goes to StdGet only while m_Items is null, for
        /// example after its setter assigns null.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            m_Items = new RDepartmentStructure();
            IsSaveCopyMode = false;
            m_DepartmentFlagsString = "00";
        }

        #region Коллекция дочерних подразделений
        private RDepsChildCollection _departments;

        public RDepsChildCollection Departments
        {
            get
            {
                // Reuses the existing collection or creates one bound to this department, then
                // loads it whenever its IsLoad is false; GetDepartmentsNotLoad returns the same
                // instance without triggering that load.
                _departments = GetDepartmentsNotLoad();
                if (!_departments.IsLoad)
                {
                    _departments.Load();
                }

                return _departments;
            }
            set
            {
                _departments = value;
            }
        }

        public RDepsChildCollection GetDepartmentsNotLoad()
        {
            if (_departments == null)
            {
                _departments = new RDepsChildCollection(this);
            }

            return _departments;
        }
        #endregion

        /// <summary>Список доступных объектов</summary>
        public RObjectLinkCollection Resources
        {
            get
            {
                // Fetched once through RObjectLinkCollection.GetResources and then cached for the
                // life of this object.
                if (m_objResources == null)
                {
                    m_objResources = RObjectLinkCollection.GetResources(this);
                }
                return m_objResources;
            }
        }

        public ReadOnlyCollection<IDepartment> AllParents
        {
            get
            {
                // Rebuilt on every access by recursing through Parent, nearest ancestor first. For
                // a division under office 9, branch 5 and bank 1 the result is [9, 5, 1]. A parent
                // that is not an RDepartment gives null from the as-cast, so the walk stops there
                // and that parent is not listed.
                List<IDepartment> departments = new List<IDepartment>();
                RDepartment department = Parent as RDepartment;
                if (department != null)
                {
                    departments.Add(department);
                    departments.AddRange(department.AllParents);
                }
                return new ReadOnlyCollection<IDepartment>(departments);
            }
        }

        public ReadOnlyCollection<IDepartment> AllParentsAndSelf
        {
            get
            {
                // Same order as AllParents, with this department appended last, e.g. [9, 5, 1,
                // self].
                var departments = AllParents.ToList();
                departments.Add(this);
                return new ReadOnlyCollection<IDepartment>(departments);
            }
        }

        /// <summary>Вышестоящее подразделение</summary>
        public IDepartment Parent
        {
            get
            {
                IDepartment iDep = null;
                // The parent link depends on the level: a branch uses ParentOwner (PARO), an
                // office (Department) uses ParentOwner1 (PAR1), and a division uses ParentOwner2 (PAR2). A
                // bank, or any other status, has no parent. A link that points back to this
                // department's own ID is treated as no parent, which stops AllParents from
                // recursing forever on a self-reference.
                switch (Status)
                {
                    case RDepartmentStatus.Branch:
                        {
                            iDep = ParentOwner;
                            break;
                        }
                    case RDepartmentStatus.Department:
                        {
                            iDep = ParentOwner1;
                            break;
                        }
                    case RDepartmentStatus.Division:
                        {
                            iDep = ParentOwner2;
                            break;
                        }
                }
                if (iDep != null && iDep.ID == ID)
                    iDep = null;
                return iDep;
            }
            set
            {
                // IDepartment is an interface, so this is a reference comparison. When it differs,
                // the status must be a defined RDepartmentStatus value, or
                // RDepartmentInvalidStatus is thrown before any link is touched.
                if (Parent != value)
                {
                    if (Enum.IsDefined(typeof(RDepartmentStatus), Status) == false)
                        throw new RDepartmentInvalidStatus(ID, Name);
                    // A null parent clears all three links whatever the status, and a bank clears
                    // them whatever parent is given, matching the getter, which gives a bank no
                    // parent.
                    if (value == null || Status == RDepartmentStatus.Bank)
                    {
                        _setParentForBank(value);
                    }
                    else
                        switch (Status)
                        {
                            case RDepartmentStatus.Branch:
                                {
                                    // A branch stores the new parent's ID in PARO and clears PAR1
                                    // and PAR2, which matches the getter reading only ParentOwner
                                    // for branches.
                                    _setParentForBranch(value);
                                    break;
                                }

                            // Offices and divisions also take the bank of the new parent.
                            // Branches keep their current bank.
                            case RDepartmentStatus.Department:
                                {
                                    _setParentForDepertment(value);
                                    // Bank is copied after the links are written; value is
                                    // non-null here because the null case went to
                                    // _setParentForBank.
                                    Bank = value.Bank;
                                    break;
                                }

                            case RDepartmentStatus.Division:
                                {
                                    _setParentForDivision(value);
                                    Bank = value.Bank;
                                    break;
                                }
                        }

                    // Raised only when the parent actually changed; the ID setters called above
                    // raise their own notifications whenever a link value changes.
                    NotifyPropertyChanged(() => Parent);
                }
            }
        }

        /// <summary>
        /// The argument is not read; all three links become -1, so Parent, ParentOwner,
        /// ParentOwner1 and ParentOwner2 all return null afterwards.
        /// </summary>
        private void _setParentForBank(IDepartment parent)
        {
            ParentOwnerId = -1;
            ParentOwner1Id = -1;
            ParentOwner2Id = -1;
        }

        private void _setParentForBranch(IDepartment parent)
        {
            // Example: attaching a branch to bank 1 gives PARO=1, PAR1=-1, PAR2=-1; a null parent
            // gives -1 for all three.
            ParentOwnerId = parent != null
                                ? parent.ID
                                : -1;
            ParentOwner1Id = -1;
            ParentOwner2Id = -1;
        }

        /// <summary>
        /// For an office (Department), the links are filled from the parent's level. With a bank parent, PARO
        /// and PAR1 are both the bank. With a branch parent, PARO is the branch's own parent (or
        /// the branch itself when it has none) and PAR1 is the branch. PAR2 is always -1. For any
        /// other parent status, PARO and PAR1 are left unchanged.
        /// </summary>
        private void _setParentForDepertment(IDepartment parent)
        {
            // A null parent clears all three links, the same as for a bank.
            if (parent == null)
            {
                _setParentForBank(parent);
                return;
            }
            switch (parent.Status)
            {
                case RDepartmentStatus.Bank:
                    {
                        ParentOwnerId = parent.ID;
                        ParentOwner1Id = parent.ID;
                        break;
                    }
                case RDepartmentStatus.Branch:
                    {
                        // Example: an office under branch 5, whose parent is bank 1, gets PARO=1
                        // and PAR1=5; if branch 5 had no parent, PARO would be 5.
                        ParentOwnerId = parent.Parent != null
                                            ? parent.Parent.ID
                                            : parent.ID;
                        ParentOwner1Id = parent.ID;
                        break;
                    }
            }
            // Runs for every non-null parent, including parent statuses that the switch does not
            // handle.
            ParentOwner2Id = -1;
        }

        /// <summary>
        /// For a division, the links are filled from the parent's level. With a bank parent, all
        /// three links equal the bank's ID. With a branch parent, PAR1 and PAR2 are the branch.
        /// With an office parent, the chain walks up two levels: for a bank 1 / branch 5 /
        /// office 9 chain this gives PARO=1, PAR1=5, PAR2=9. Missing ancestors fall back to the
        /// nearest one that exists. For any other parent status, all links are left unchanged.
        /// </summary>
        private void _setParentForDivision(IDepartment parent)
        {
            if (parent == null)
            {
                _setParentForBank(parent);
                return;
            }
            switch (parent.Status)
            {
                case RDepartmentStatus.Bank:
                    {
                        ParentOwnerId = parent.ID;
                        ParentOwner1Id = parent.ID;
                        ParentOwner2Id = parent.ID;
                        break;
                    }
                case RDepartmentStatus.Branch:
                    {
                        // Example: a division under branch 5, whose parent is bank 1, gets PARO=1,
                        // PAR1=5, PAR2=5.
                        ParentOwnerId = parent.Parent != null
                                            ? parent.Parent.ID
                                            : parent.ID;
                        ParentOwner1Id = parent.ID;
                        ParentOwner2Id = parent.ID;
                        break;
                    }
                case RDepartmentStatus.Department:
                    {
                        // When the office has no grandparent, PARO falls back to its parent;
                        // when it has no parent at all, PARO falls back to the office itself.
                        if (parent.Parent != null && parent.Parent.Parent != null)
                            ParentOwnerId = parent.Parent.Parent.ID;
                        else if (parent.Parent != null)
                            ParentOwnerId = parent.Parent.ID;
                        else
                            ParentOwnerId = parent.ID;
                        // PAR1 is the office's own parent, or the office itself when it has none;
                        // PAR2 is always the office.
                        ParentOwner1Id = parent.Parent != null
                                                ? parent.Parent.ID
                                                : parent.ID;
                        ParentOwner2Id = parent.ID;

                        break;
                    }
                default:
                    return;
            }
        }
        #region Состояние и статус

        /// <summary>
        /// Backed by the base TypeID rather than a field of this class. The setter writes through
        /// SetTypeID only when the value differs, after Convert.ToInt64, which rounds a fractional
        /// value to the nearest integer with ties going to even.
        /// </summary>
        public decimal IntDepartmentStatus
        {
            get
            {
                return TypeID;
            }
            set
            {
                if (TypeID != value)
                {
                    SetTypeID(Convert.ToInt64(value));
                }

            }
        }

        /// <summary>Статус субъекта</summary>
        public RDepartmentStatus Status
        {
            get
            {
                // The cast does not validate, so an undefined TypeID produces a value outside
                // RDepartmentStatus; the Parent setter checks for that with Enum.IsDefined.
                CheckLoad();
                return (RDepartmentStatus)IntDepartmentStatus;
            }
            set
            {
                IntDepartmentStatus = (decimal)value;
            }
        }

        /// <summary>Состояние субъекта</summary>
        [RSavedProperty("T28SCDE", "p_nSCDE")]
        public decimal IntDepartmentState
        {
            get
            {
                CheckLoad();
                return m_IntDepartmentState;
            }
            set
            {
                // Assigned without an equality check, so both notifications fire on every set;
                // State is derived from the same field and needs its own notification.
                m_IntDepartmentState = value;
                RaisePropertyChanged(() => IntDepartmentState);
                RaisePropertyChanged(() => State);
            }
        }

        public RDepartmentState State
        {
            get
            {
                // No CheckLoad here, but reading IntDepartmentState performs it.
                return (RDepartmentState)IntDepartmentState;
            }
            set
            {
                IntDepartmentState = (decimal)value;
            }
        }
        #endregion

        #region Параметры подразделения

        /// <summary>Код внутренней структуры</summary>
        [RSavedProperty("T28OWCD", "p_nOWCD")]
        public string BankCode
        {
            get
            {
                CheckLoad();
                // A null code is replaced by an empty string and cached, so callers never receive
                // null, and after the first read the field itself holds "" instead of null.
                return m_sCode ?? (m_sCode = string.Empty);
            }
            set
            {
                if (m_sCode != value)
                {
                    m_sCode = value;
                    RaisePropertyChanged(() => BankCode);
                }
            }
        }

        /// <summary>
        /// Операционная дата подразделения
        /// </summary>
        [RSavedProperty("T28ODDT", "p_nODDT")]
        public DateTime? OperDate
        {
            get
            {
                CheckLoad();
                return m_dtOperDate;
            }
            set
            {
                // Nullable comparison: replacing a date with null, or null with a date, counts as
                // a change.
                if (m_dtOperDate != value)
                {
                    m_dtOperDate = value;
                    RaisePropertyChanged(() => OperDate);
                }
            }
        }

        /// <summary>Часовой пояс по умолчанию</summary>
        [RSavedProperty("T28TZON", "p_nTZON")]
        public int? TimeZone
        {
            get
            {
                CheckLoad();
                return m_TimeZone;
            }
            set
            {
                // Stored and notified without an equality check; CalculatedTZone is derived from
                // this value, so its notification is raised as well.
                m_TimeZone = value;
                NotifyPropertyChanged("TimeZone");
                RaisePropertyChanged(() => CalculatedTZone);
            }
        }

        /// <summary>
        /// Часовой пояс по умолчанию с учетом часовых поясов подразделений-наследников
        /// </summary>
        public int? CalculatedTimeZone
        {
            get
            {
                // Only ancestors are consulted, nearest first, and this department's own TimeZone
                // is not. Example: parents [office 9 with null, bank 1 with 3] give 3; if no
                // ancestor has a value, the result is null.
                int? calcTimeZone = null;
                foreach (IDepartment dep in AllParents)
                {
                    if (dep.TimeZone.HasValue)
                    {
                        calcTimeZone = dep.TimeZone;
                        break;
                    }
                }
                return calcTimeZone;
            }
        }

        /// <summary>
        /// Часовой пояс по умолчанию с учетом часовых поясов подразделений-наследников
        /// </summary>
        public RTimeZones TZone
        {
            get
            {
                // Casts the inherited zone to RTimeZones; when nothing is inherited the result is
                // GMTNull.
                return CalculatedTimeZone.HasValue ? (RTimeZones)CalculatedTimeZone.Value : RTimeZones.GMTNull;
            }
        }

        /// <summary>
        /// Часовой пояс по умолчанию
        /// </summary>
        public RTimeZones CalculatedTZone
        {
            get
            {
                // Reflects only this department's own TimeZone. The setter maps GMTNull back to
                // null, so the two directions round-trip: null to GMTNull and back, 3 to
                // (RTimeZones)3 and back.
                return TimeZone.HasValue ? (RTimeZones)TimeZone.Value : RTimeZones.GMTNull;
            }
            set
            {
                if (value == RTimeZones.GMTNull)
                    TimeZone = null;
                else
                    TimeZone = (int)value;
            }
        }

        /// <summary>Ссылка на вышестоящее подразделение</summary>
        [RSavedProperty("T28PARO", "p_nPARO")]
        public decimal ParentOwnerId
        {
            get
            {
                CheckLoad();
                return m_nPARO;
            }
            set
            {
                // Notifies both the ID and the object view, since ParentOwner is computed from
                // this ID on every read.
                if (m_nPARO != value)
                {
                    m_nPARO = value;
                    NotifyPropertyChanged(() => ParentOwnerId);
                    NotifyPropertyChanged(() => ParentOwner);
                }
            }
        }

        /// <summary>Объект вышестоящего подразделения</summary>
        public IDepartment ParentOwner
        {
            get
            {
                // Not cached: each read asks RBusinessObjectFactory for the department with this
                // ID, while -1 returns null without a factory call.
                return ParentOwnerId != -1 ? RBusinessObjectFactory.Current.GetObject<IDepartment>(ParentOwnerId) : null;
            }
            set
            {
                if (ParentOwner != value)
                {
                    // Writes the backing field directly, storing -1 for null, and raises the same
                    // two notifications as the ID setter.
                    m_nPARO = value != null ? value.ID : -1;
                    NotifyPropertyChanged(() => ParentOwnerId);
                    NotifyPropertyChanged(() => ParentOwner);
                }
            }
        }

        /// <summary>Ссылка на вышестоящее действующее подразделение</summary>
        [RSavedProperty("T28PAR1", "p_nPAR1", SavedDirection = ParameterDirection.Input)]
        public decimal ParentOwner1Id
        {
            get
            {
                CheckLoad();
                return m_nPAR1;
            }
            set
            {
                if (m_nPAR1 != value)
                {
                    m_nPAR1 = value;
                    NotifyPropertyChanged(() => ParentOwner1Id);
                    NotifyPropertyChanged(() => ParentOwner1);
                }
            }
        }

        /// <summary>Объект вышестоящего действующего подразделения</summary>
        public IDepartment ParentOwner1
        {
            get
            {
                // Resolved like ParentOwner: -1 gives null, and any other ID is fetched from the
                // factory on each read.
                return ParentOwner1Id != -1 ? RBusinessObjectFactory.Current.GetObject<IDepartment>(ParentOwner1Id) : null;
            }
            set
            {
                if (ParentOwner1 != value)
                {
                    m_nPAR1 = value != null ? value.ID : -1;
                    NotifyPropertyChanged(() => ParentOwner1Id);
                    NotifyPropertyChanged(() => ParentOwner1);
                }
            }
        }

        /// <summary>Ссылка на кассу подразделения</summary>
        [RSavedProperty("T28PAR2", "p_nPAR2", SavedDirection = ParameterDirection.Input)]
        public decimal ParentOwner2Id
        {
            get
            {
                CheckLoad();
                return m_nPAR2;
            }
            set
            {
                if (m_nPAR2 != value)
                {
                    m_nPAR2 = value;
                    NotifyPropertyChanged(() => ParentOwner2Id);
                    NotifyPropertyChanged(() => ParentOwner2);
                }
            }
        }

        /// <summary>Объект кассы подразделения</summary>
        public IDepartment ParentOwner2
        {
            get
            {
                return ParentOwner2Id != -1 ? RBusinessObjectFactory.Current.GetObject<IDepartment>(ParentOwner2Id) : null;
            }
            set
            {
                if (ParentOwner2 != value)
                {
                    m_nPAR2 = value != null ? value.ID : -1;
                    NotifyPropertyChanged(() => ParentOwner2Id);
                    NotifyPropertyChanged(() => ParentOwner2);
                }
            }
        }

        /// <summary>Тип депозитария</summary>
        [RSavedProperty("T28PAR3", "p_nPAR3")]
        private decimal? IntDepositoryStatus
        {
            get
            {
                CheckLoad();
                return m_IntDepositoryStatus;
            }
            set
            {
                // A value of 0 is stored as null, so 0 and null both read back as
                // RDepositoryStatus.NotADepository.
                m_IntDepositoryStatus = (value != null && value == 0) ? (decimal?)null : value;
                RaisePropertyChanged("DepositoryStatus");
            }
        }

        /// <summary>Тип депозитария</summary>
        public RDepositoryStatus DepositoryStatus
        {
            get
            {
                return IntDepositoryStatus == null ? RDepositoryStatus.NotADepository : (RDepositoryStatus)IntDepositoryStatus.Value;
            }
            set
            {
                // NotADepository is stored as null; any other status is stored as its numeric
                // value.
                IntDepositoryStatus = value != RDepositoryStatus.NotADepository ? (decimal)value : (decimal?)null;
            }
        }

        #region Рабочий календарь
        /// <summary>Использование календарей</summary>
        [RSavedProperty("T28CAID", "p_nCAID")]
        private decimal? IdWorkDaysCalendar
        {
            get
            {
                CheckLoad();
                return m_IdWorkDaysCalendar;
            }
            set
            {
                if (m_IdWorkDaysCalendar != value)
                {
                    // Both calendar views are derived from this ID, so both are notified when it
                    // changes.
                    m_IdWorkDaysCalendar = value;
                    RaisePropertyChanged(() => WorkDaysCalendar);
                    RaisePropertyChanged(() => ParentWorkDaysCalendar);
                }
            }

        }

        public RCalendar WorkDaysCalendar
        {
            get
            {
                // Re-resolved on every read: a null ID gives null, a positive ID is fetched from
                // the factory, and 0 or a negative ID gives RCalendar.Empty. The field is
                // overwritten each time, so it mirrors the last read.
                if (IdWorkDaysCalendar != null)
                {
                    if (IdWorkDaysCalendar.Value > 0)
                        m_WorkDaysCalendar = RBusinessObjectFactory.Current.GetObject<RCalendar>(IdWorkDaysCalendar.Value);
                    else
                        m_WorkDaysCalendar = RCalendar.Empty;
                }
                else
                {
                    m_WorkDaysCalendar = null;
                }

                return m_WorkDaysCalendar;
            }
            set
            {
                // Assigns when the cached calendar is null or differs by Equals, then stores
                // value.ID, or null for a null value.
                if (m_WorkDaysCalendar == null || m_WorkDaysCalendar.Equals(value) == false)
                {
                    m_WorkDaysCalendar = value;
                    IdWorkDaysCalendar = m_WorkDaysCalendar == null ? null : (decimal?)value.ID;
                }
            }
        }

        public RCalendar ParentWorkDaysCalendar
        {
            get
            {
                // Walks up through Parent only while the current calendar compares equal to
                // RCalendar.Empty. Example: own Empty, office 9 Empty, branch 5 with calendar 7
                // gives calendar 7. A result equal to the own calendar, or still Empty, becomes
                // null, so a value is returned only when it is inherited; a department whose own
                // calendar is null also gets null.
                RCalendar calendar = WorkDaysCalendar;
                RDepartment parent = Parent as RDepartment;
                while (calendar == RCalendar.Empty && parent != null)
                {
                    calendar = parent.WorkDaysCalendar;
                    parent = parent.Parent as RDepartment;

                }
                if (calendar == WorkDaysCalendar || calendar == RCalendar.Empty)
                    calendar = null;
                return calendar;
            }

        }

        #endregion

        [RSavedProperty("T28FLAG", "p_nFLAG")]
        public string DepartmentFlagsString
        {
            get
            {
                CheckLoad();
                return m_DepartmentFlagsString;
            }
            set
            {
                // Notifications go to the two boolean views, which are parsed from this string on
                // every read.
                if (m_DepartmentFlagsString != value)
                {
                    m_DepartmentFlagsString = value;
                    RaisePropertyChanged(() => IsOperationDateSeparately);
                    RaisePropertyChanged(() => IsExistsClosedDaysList);
                }
            }
        }

        public bool IsOperationDateSeparately
        {
            get
            {
                // True only when the string is non-empty and its first character is '1': "10"
                // gives true, while "01" or "" gives false.
                return !string.IsNullOrEmpty(DepartmentFlagsString) && DepartmentFlagsString[0] == '1';
            }
            set
            {
                string isOperDateSeparately = value ? "1" : "0";
                // Falls back to '0' when the string has fewer than two characters, so the string
                // written below always has two characters.
                string isExistsClosedDaysList = !string.IsNullOrEmpty(DepartmentFlagsString) && DepartmentFlagsString.Length > 1 ? DepartmentFlagsString[1].ToString() : "0";
                DepartmentFlagsString = isOperDateSeparately + isExistsClosedDaysList;
                IsExistsClosedDaysList = value;
            }
        }

        public bool IsExistsClosedDaysList
        {
            get
            {
                // Requires at least two characters: "01" gives true, while "1" or "10" gives
                // false.
                return !string.IsNullOrEmpty(DepartmentFlagsString) && DepartmentFlagsString.Length > 1 && DepartmentFlagsString[1] == '1';
            }
            set
            {
                // Keeps the first character, or '0' for an empty string, and replaces the second;
                // e.g. "10" set to true becomes "11".
                string isOperDateSeparately = !string.IsNullOrEmpty(DepartmentFlagsString) && DepartmentFlagsString.Length > 0 ? DepartmentFlagsString[0].ToString() : "0";
                string isExistsClosedDaysList = value ? "1" : "0";
                DepartmentFlagsString = isOperDateSeparately + isExistsClosedDaysList;
            }
        }
        #endregion

        [RLinkCollectionProperty("IdDepartment", "ID")]
        public RDepartmentExchangeRatesCollection DepartmentExchangeRatesCollection
        {
            get
            {
                // Built once through StdGet on the first read after CheckLoad; the attribute names
                // IdDepartment and ID as the link pair.
                if (m_DepartmentExchangeRatesCollection == null)
                {
                    CheckLoad();
                    m_DepartmentExchangeRatesCollection = (RDepartmentExchangeRatesCollection)StdGet(m_DepartmentExchangeRatesCollection, "DepartmentExchangeRatesCollection");
                }
                return m_DepartmentExchangeRatesCollection;
            }
        }

        [RLinkCollectionProperty("IdParentDepartment", "ID")]
        public RDepartmentStructure HierarchicalChildrenDepartments
        {
            get
            {
                if (m_Items == null)
                {
                    CheckLoad();
                    m_Items = (RDepartmentStructure)StdGet(m_Items, "HierarchicalChildrenDepartments");
                }

                return m_Items;
            }
            set
            {
                m_Items = value;
            }
        }
        private ReadOnlyCollection<IDepartment> children;
        public ReadOnlyCollection<IDepartment> Children
        {
            get
            {
                if (children == null)
                {
                    // Cached on first read: selects the entries of
                    // RDepartmentCollection.DepartmentsCollection whose IdParentDepartment equals
                    // this ID. The field is assigned nowhere else, so later changes to that
                    // collection do not show up through this instance.
                    var query = from dep in RDepartmentCollection.DepartmentsCollection where (dep.IdParentDepartment == ID) select dep;
                    children = new ReadOnlyCollection<IDepartment>(query.ToList());
                }
                return children;
            }
        }

        public ReadOnlyCollection<IDepartment> AllChildren
        {
            get
            {
                // Recomputed on every read. A department counts as a descendant when any of its
                // three links equals this ID, so a bank's result includes offices and divisions at
                // every depth: a division with PARO=1, PAR1=5, PAR2=9 appears under 1, 5 and 9.
                // The ID check leaves this department itself out.
                var query = from dep in RDepartmentCollection.DepartmentsCollection where (dep.ID != ID && (dep.ParentOwnerId == this.ID || dep.ParentOwner1Id == this.ID || dep.ParentOwner2Id == this.ID)) select dep;
                return new ReadOnlyCollection<IDepartment>(query.ToList());
            }
        }

        public ReadOnlyCollection<IDepartment> AllChildrenAndSelf
        {
            get
            {
                // Descendants first, then this department last.
                var query = AllChildren.ToList();
                query.Add(this);
                return new ReadOnlyCollection<IDepartment>(query);
            }
        }

        public ReadOnlyCollection<IDepartment> ChildrenAndSelf
        {
            get
            {
                // Direct children from the cached Children list, with this department appended
                // last.
                var query = Children.ToList();
                query.Add(this);
                return new ReadOnlyCollection<IDepartment>(query);
            }
        }

        public ReadOnlyCollection<IDepartment> AllParentsAndChildrenAndSelf
        {
            get
            {
                // Ancestors, then descendants, then this department; IsVisible uses this list for
                // the UpDown direction.
                var query = AllParents.ToList();
                query.AddRange(AllChildren);
                query.Add(this);
                return new ReadOnlyCollection<IDepartment>(query);
            }
        }

        public bool IsVisibleToCurrentUser(DepartmentVisibilityDirection direction)
        {
            // The current user must implement IBankDepartmentRegisteredObject, otherwise the cast
            // throws InvalidCastException; visibility is measured from that user's registration
            // department.
            IDepartment registrationDepartment = ((IBankDepartmentRegisteredObject)REnvironment.Current.User).RegistrationDepartment;
            return IsVisible(direction, registrationDepartment);
        }

        public bool IsVisibleToCurrentUser()
        {
            // The argument-free overloads use UpDown, the widest scope for non-admin users.
            return IsVisibleToCurrentUser(DepartmentVisibilityDirection.UpDown);
        }

        public bool IsVisibleToCurrentWorkPlace(DepartmentVisibilityDirection direction)
        {
            // Measured from the environment's current department instead of the user's
            // registration department.
            IDepartment workPlace = REnvironment.Current.Department;
            return IsVisible(direction, workPlace);
        }

        public bool IsVisibleToCurrentWorkPlace()
        {
            return IsVisibleToCurrentWorkPlace(DepartmentVisibilityDirection.UpDown);
        }

        /// <summary>
        /// Admin users see every department. Otherwise the check is made against the given
        /// department: Up accepts it and its ancestors, Down accepts it and its descendants, and
        /// UpDown accepts both. Any other direction yields false. The department argument must not be
        /// null for non-admin users.
        /// </summary>
        public bool IsVisible(DepartmentVisibilityDirection direction, IDepartment department)
        {
            IUser user = QUARATOR.Common.REnvironment.Current.User;
            bool isVisible = false;
            // Administrators skip the direction check entirely, so department is not read for
            // them.
            if (user.UserType == RUserType.Administrator)
            {
                isVisible = true;
            }
            else
            {
                switch (direction)
                {
                    case DepartmentVisibilityDirection.Up:
                        {
                            // Example: when the given department is office 9 under branch 5 under
                            // bank 1, Up makes 9, 5 and 1 visible, while Down makes 9 and every
                            // department whose links include 9 visible.
                            isVisible = department.AllParentsAndSelf.Contains(this);
                            break;
                        }
                    case DepartmentVisibilityDirection.UpDown:
                        {
                            isVisible = department.AllParentsAndChildrenAndSelf.Contains(this);
                            break;
                        }
                    case DepartmentVisibilityDirection.Down:
                        {
                            isVisible = department.AllChildrenAndSelf.Contains(this);
                            break;
                        }
                }
            }

            return isVisible;
        }

        [RSavedProperty("T28PART", "")]
        public decimal IdParentDepartment
        {
            get
            {
                // This is the key that Children filters on; its setter raises no change
                // notification.
                CheckLoad();
                return m_IdParentDepartment;
            }
            set
            {
                m_IdParentDepartment = value;
            }
        }
        #region Депозитарий
        /// <summary>
        /// Банк
        /// </summary>
        private decimal? _bankId = null;

        [RSavedProperty("T28SBCD", "p_nSBCD")]
        private decimal? BankId
        {
            get
            {
                CheckLoad();
                return _bankId;
            }
            set
            {
                if (_bankId != value)
                {
                    _bankId = value;
                    NotifyPropertyChanged(() => BankId);
                }
            }
        }

        private IBank objBank;

        public IBank Bank
        {
            get
            {
                // The cached bank is kept while its ID matches BankId and is created again through
                // CreateObject when the ID changes; a null BankId clears the cache and returns
                // null.
                if (BankId != null)
                {
                    if (objBank == null || objBank.ID != BankId.Value)
                    {
                        try
                        {
                            objBank = RBusinessObjectFactory.Current.CreateObject<IBank>(BankId.Value);
                        }
                        catch (Exception)
                        {
                            objBank = null;
                        }
                    }
                }
                else
                {
                    objBank = null;
                }
                return objBank;
            }
            set
            {
                if (objBank != value)
                {
                    // The object is cached and BankId is kept in step with it; BankId raises its
                    // own notification, and this one covers the Bank view.
                    objBank = value;
                    if (objBank != null)
                        BankId = objBank.ID;
                    else
                        BankId = null;
                    RaisePropertyChanged(() => Bank);
                }
            }
        }
        #endregion

        #region Юридическое лицо
        [RValidateProperty]
        [RSavedProperty("T28JPID", "p_nJPID")]
        public decimal? IdLegalPerson
        {
            get
            {
                CheckLoad();
                return _IdLegalPerson;
            }
            set
            {
                // No equality check: every assignment raises both notifications, the second
                // because LegalPerson is resolved from this ID.
                _IdLegalPerson = value;
                RaisePropertyChanged(() => IdLegalPerson);
                RaisePropertyChanged(() => LegalPerson);
            }
        }

        [RValidateProperty]
        public ILegal LegalPerson
        {
            get
            {
                if (IdLegalPerson != null)
                {
                    // Fetched again only when the cached object's ID differs from IdLegalPerson;
                    // an ID of 0 is treated as no legal person and gives null.
                    if (m_LegalPerson == null || m_LegalPerson.ID != IdLegalPerson.Value)
                    {
                        if (IdLegalPerson == 0)
                            m_LegalPerson = null;
                        else
                            m_LegalPerson = (RBusinessObjectFactory.Current.GetObject(IdLegalPerson, typeof(ILegal))) as ILegal;
                    }
                }
                else
                {
                    m_LegalPerson = null;
                }
                return m_LegalPerson;
            }
            set
            {
                if (m_LegalPerson != value)
                {
                    // Setting the object also writes IdLegalPerson, whose setter raises the
                    // LegalPerson notification.
                    m_LegalPerson = value;
                    if (m_LegalPerson != null)
                        IdLegalPerson = m_LegalPerson.ID;
                    else
                        IdLegalPerson = null;
                }

            }
        }
        #endregion


        /// <summary>Категория</summary>
        [RSavedProperty("T28KMOD", "")]
        private decimal? KMOD
        {
            get
            {
                CheckLoad();
                return m_nKMOD;
            }
            set
            {
                // Raises notifications for both KMOD and CashierWorkingRegime, the enum view built
                // from it.
                m_nKMOD = value;
                NotifyPropertyChanged("KMOD");
                NotifyPropertyChanged("CashierWorkingRegime");
            }
        }

        public RCashierWorkingRegimes CashierWorkingRegime
        {
            get
            {
                // Null maps to RCashierWorkingRegimes.None; the setter maps None back to null and
                // any other value to its integer.
                return KMOD.HasValue ? (RCashierWorkingRegimes)KMOD.Value : RCashierWorkingRegimes.None;
            }
            set
            {
                if (value == RCashierWorkingRegimes.None)
                    KMOD = null;
                else
                    KMOD = ((int)value);
                NotifyPropertyChanged("CashierWorkingRegime");
            }
        }

        #region Department Currencies
        public List<ICurrency> DepartmentCurrencies
        {
            get
            {
                if (m_DepartmentCurrencies == null)
                {
                    // Built once from Resources, keeping only members that are ICurrency. Each
                    // entry is cast to RObjectLink, which throws InvalidCastException for any
                    // other IObjectLink implementation, and the list is not rebuilt when Resources
                    // changes.
                    m_DepartmentCurrencies = new List<ICurrency>();
                    RObjectLink IObj;
                    foreach (IObjectLink o in Resources)
                    {
                        IObj = (RObjectLink)o;
                        var cur = IObj.Member as ICurrency;
                        if (cur != null)
                        {
                            m_DepartmentCurrencies.Add(cur);
                        }
                    }
                }
                return m_DepartmentCurrencies;
            }
        }
        #endregion

        #region Card ranges

        public List<ICardRange> CardsRange
        {
            get
            {
                if (m_CardsRange == null)
                {
                    // Same single-pass filter over Resources as DepartmentCurrencies, keeping
                    // ICardRange members instead.
                    m_CardsRange = new List<ICardRange>();
                    RObjectLink IObj;
                    foreach (IObjectLink o in Resources)
                    {
                        IObj = (RObjectLink)o;
                        ICardRange cr = IObj.Member as ICardRange;
                        if (cr != null)
                        {
                            m_CardsRange.Add(cr);
                        }
                    }
                }
                return m_CardsRange;
            }
        }
        #endregion

        /// <summary>
        /// Необходимо создавать фабричные методы
        /// </summary>
        /// <returns></returns>
        public static RDepartment GetDepartment(decimal nOWID)
        {
            // Returns null when the factory result is not an RDepartment, since the as-cast does
            // not throw.
            return (RBusinessObjectFactory.Current.GetObject(nOWID, typeof(RDepartment))) as RDepartment;
        }

        /// <summary>
        /// Подразделение, которое содержит депозитарий, которое выполняет работу с выставленными счетами, приемом и выдачей ценностей
        /// </summary>
        public IDepartment DepositoryForDepartment
        {
            get
            {
                // Checks this department, then ParentOwner2, then ParentOwner1, and returns the
                // first whose DepositoryStatus is not NotADepository; ParentOwner is never
                // checked. Example: self and PAR2 office 9 are not depositories but PAR1 branch 5
                // is, so branch 5 is returned; if none qualifies, the result is null.
                IDepartment DepositoryFor = null;
                if (DepositoryStatus != RDepositoryStatus.NotADepository)
                {
                    DepositoryFor = this;
                }
                if (DepositoryFor == null && ParentOwner2 != null && ParentOwner2.DepositoryStatus != RDepositoryStatus.NotADepository)
                {
                    DepositoryFor = ParentOwner2;
                }
                if (DepositoryFor == null && ParentOwner1 != null && ParentOwner1.DepositoryStatus != RDepositoryStatus.NotADepository)
                {
                    DepositoryFor = ParentOwner1;
                }
                return DepositoryFor;
            }
        }

        /// <summary>
        /// Адреса используемые в подразделении
        /// </summary>
        /// <value>The address collection.</value>
        public RAddressCollection AddressCollection
        {
            get
            {
                if (_AddressCollections == null)
                {
                    // Created on first read for an RObject carrying this ID and status. The
                    // CollectionChanged handler is attached before Load, so any change events
                    // raised while loading are handled as well.
                    _AddressCollections = new RAddressCollection(new RObject(ID, (long)IntDepartmentStatus, string.Empty), true);
                    _AddressCollections.CollectionChanged += AddressCollectionsOnCollectionChanged;
                    _AddressCollections.Load();
                }
                return _AddressCollections;
            }
            set
            {
                _AddressCollections = value;
            }
        }

        private void AddressCollectionsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs Args)
        {
            // New items get the property handler and then call RaiseNeedToSavePropertyChanged.
            // Removed items call it while the handler is still attached and are detached
            // afterwards. NeedToSaveAddressCollection is notified in either case.
            if (Args.NewItems != null)
            {
                foreach (RAddress item in Args.NewItems)
                {
                    item.PropertyChanged += AdrOnPropertyChanged;
                    item.RaiseNeedToSavePropertyChanged();
                }
            }

            if (Args.OldItems != null)
            {
                foreach (RAddress item in Args.OldItems)
                {
                    item.RaiseNeedToSavePropertyChanged();
                    item.PropertyChanged -= AdrOnPropertyChanged;
                }
            }

            RaisePropertyChanged(() => NeedToSaveAddressCollection);
        }

        private void AdrOnPropertyChanged(object sender, PropertyChangedEventArgs Args)
        {
            if (Args.PropertyName == "NeedToSave")
            {
                // Recomputes the flag as an OR over all current addresses, stopping at the first
                // true. Example: flags false, true, false give true; an empty collection gives
                // false.
                bool needToSaveAddressCollection = false;

                foreach (RAddress item in AddressCollection)
                {
                    needToSaveAddressCollection = item.NeedToSave;

                    if (needToSaveAddressCollection)
                        break;
                }

                NeedToSaveAddressCollection = needToSaveAddressCollection;
            }
        }


        /// <summary>
        /// Контактная информация используемая в подразделении
        /// </summary>
        public RContactInfoCollection ContactInfoCollection
        {
            get
            {
                if (_ContactInfoCollection == null)
                {
                    // Created and loaded on first read in the same way as AddressCollection, with
                    // the handler attached before Load.
                    _ContactInfoCollection = new RContactInfoCollection(new RObject(ID, (long)IntDepartmentStatus, string.Empty), true);
                    _ContactInfoCollection.CollectionChanged += ContactInfoCollectionOnCollectionChanged;
                    _ContactInfoCollection.Load();
                }
                return _ContactInfoCollection;
            }
            set
            {
                _ContactInfoCollection = value;
            }
        }

        /// <summary>
        /// Обработчик изменения коллекции контактной информации
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="Args">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void ContactInfoCollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs Args)
        {
            if (Args.NewItems != null)
            {
                foreach (RContactInfo item in Args.NewItems)
                {
                    item.PropertyChanged += ContOnPropertyChanged;
                    item.RaiseNeedToSavePropertyChanged();
                }
            }

            if (Args.OldItems != null)
            {
                foreach (RContactInfo item in Args.OldItems)
                {
                    item.RaiseNeedToSavePropertyChanged();
                    item.PropertyChanged -= ContOnPropertyChanged;
                }
            }

            RaisePropertyChanged(() => NeedToSaveContactCollection);
        }

        private void ContOnPropertyChanged(object sender, PropertyChangedEventArgs Args)
        {
            if (Args.PropertyName == "NeedToSave")
            {
                // Same OR over all contact items as for addresses, stopping at the first true.
                bool needToSaveContactCollection = false;
                foreach (RContactInfo item in ContactInfoCollection)
                {
                    needToSaveContactCollection = item.NeedToSave;
                    if (needToSaveContactCollection)
                        break;
                }

                NeedToSaveContactCollection = needToSaveContactCollection;
            }
        }

        /// <summary>
        /// Коллекция счетов подразделения
        /// </summary>
        public RDepartmentAccountsCollection Accounts
        {
            get
            {
                if (m_AccountsInner == null)
                {
                    // Created on first read, given this department as owner, and loaded. Each
                    // loaded account is then subscribed one by one, because the CollectionChanged
                    // handler is attached only after Load.
                    m_AccountsInner = new RDepartmentAccountsCollection(this);
                    m_AccountsInner.Owner = this;
                    m_AccountsInner.Load();

                    foreach (IAccount acc in m_AccountsInner)
                    {
                        acc.PropertyChanged += AccountOnPropertyChanged;
                    }
                    m_AccountsInner.CollectionChanged += AccountCollectionOnCollectionChanged;
                }

                return m_AccountsInner;
            }
        }

        /// <summary>
        /// Очистка коллекции
        /// </summary>
        public void RefreshAccounts()
        {
            // Drops the cached collection so that the next read of Accounts creates and loads a
            // new one; IsLoadAccounts is false until then.
            m_AccountsInner = null;
            NotifyPropertyChanged(() => Accounts);
        }

        /// <summary>
        /// Счета были загружены
        /// </summary>

        public bool IsLoadAccounts
        {
            get
            {
                return m_AccountsInner != null;
            }
        }

        private void AccountCollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs Args)
        {
            // Keeps per-account subscriptions in step with the collection; unlike the address and
            // contact handlers, it raises no collection-level notification itself.
            if (Args.NewItems != null)
            {
                foreach (IAccount item in Args.NewItems)
                {
                    item.PropertyChanged += AccountOnPropertyChanged;
                    item.RaiseNeedToSavePropertyChanged();
                }
            }

            if (Args.OldItems != null)
            {
                foreach (IAccount item in Args.OldItems)
                {
                    item.RaiseNeedToSavePropertyChanged();
                    item.PropertyChanged -= AccountOnPropertyChanged;
                }
            }
        }

        private void AccountOnPropertyChanged(object sender, PropertyChangedEventArgs Args)
        {
            switch (Args.PropertyName)
            {
                case "NeedToSave":
                    {
                        // OR over all accounts; reading Accounts here returns the cached
                        // collection, because this handler is attached only once that collection
                        // exists.
                        bool needToSaveAccountCollection = false;

                        foreach (RObject item in Accounts)
                        {
                            needToSaveAccountCollection = item.NeedToSave;

                            if (needToSaveAccountCollection)
                                break;
                        }

                        NeedToSaveAccountCollection = needToSaveAccountCollection;
                        break;
                    }
            }
        }



        #region Save state
        public override bool NeedToSave
        {
            get
            {
                // The department needs saving when its own fields do, or when any of the three
                // child collections has pending changes.
                return base.NeedToSave || NeedToSaveAddressCollection || NeedToSaveContactCollection || NeedToSaveAccountCollection;
            }
        }

        #region Address collection
        private bool _needToSaveAddressCollection;
        public bool NeedToSaveAddressCollection
        {
            get { return _needToSaveAddressCollection; }
            // Private setter: only AdrOnPropertyChanged changes this flag, while the contact and
            // account flags have public setters.
            private set
            {
                if (_needToSaveAddressCollection != value)
                {
                    _needToSaveAddressCollection = value;
                    // Raised only on an actual change, so that listeners of the combined
                    // NeedToSave are informed.
                    RaiseNeedToSavePropertyChanged();
                }
            }
        }
        #endregion

        #region Contact collection
        private bool _needToSaveContactCollection;
        public bool NeedToSaveContactCollection
        {
            get { return _needToSaveContactCollection; }
            set
            {
                if (_needToSaveContactCollection != value)
                {
                    _needToSaveContactCollection = value;
                    RaiseNeedToSavePropertyChanged();
                }
            }
        }
        #endregion

        #region Account collection

        private bool _needToSaveAccountCollection;
        public bool NeedToSaveAccountCollection
        {
            get { return _needToSaveAccountCollection; }
            set
            {
                if (_needToSaveAccountCollection != value)
                {
                    _needToSaveAccountCollection = value;
                    RaiseNeedToSavePropertyChanged();
                }
            }
        }
        #endregion
        #endregion

        private RDepsChildCollection _ownerCollection;
        private RDepartmentAccountsCollection m_AccountsInner;

        public RDepsChildCollection OwnerCollection
        {
            get
            {
                return _ownerCollection;
            }
            set
            {
                _ownerCollection = value;
                RaisePropertyChanged(() => OwnerCollection);
            }
        }
        #region Services
        public void BlockedDepartment(IRSaveProvider provider)
        {
            DepartmentBlockedService srv = new DepartmentBlockedService(ID);
            srv.Execute(provider);
        }

        public void UnblockedDepartment(IRSaveProvider provider)
        {
            DepartmentUnblockedService srv = new DepartmentUnblockedService(ID);
            srv.Execute(provider);
        }

        public void DeletededDepartment(IRSaveProvider provider)
        {

            // Pending account changes are written first; new accounts with a negative ID get ID 0
            // before the save.
            if (NeedToSaveAccountCollection)
            {
                var brokenAccounts = from itm in Accounts where itm.New && itm.ID < 0 select itm;
                foreach (var account in brokenAccounts)
                {
                    account.ID = 0;

                }
                Accounts.Save(provider);
            }

            // Reading Accounts loads the collection if needed. Only accounts that are not new and
            // are Opened block deletion; in that case an RGeneralException naming the department
            // is thrown and the delete service is not run.
            bool isAccountOpen = Accounts.Any(acc => acc.New == false && acc.ApplicationState == AccountState.Opened);

            if (isAccountOpen)
                throw new RGeneralException(
                    String.Format("Ошибка удаления подразделения: В подразделении \"{0}\" имеются открытые счета!", Name));

            DepartmentDeletedService srv = new DepartmentDeletedService(ID);
            srv.Execute(provider);

        }
        #endregion

        protected override void VirtSave(IRSaveProvider provider)
        {
            // Both values are captured before normalization and base.VirtSave, and the event
            // chosen at the end depends on them and on the collections saved below. Example: a new
            // department with changes gives the add event; an existing one whose only change is an
            // address gives the modify event; nothing pending gives no event.
            var needSave = NeedToSave;
            var isNew = New && needSave;

            // Empty or null flags are stored as "00".
            if (string.IsNullOrEmpty(DepartmentFlagsString))
                DepartmentFlagsString = "00";

            if (IntDepositoryStatus == null)
                IntDepositoryStatus = 0;

            // A missing time zone is written as 0.
            if (TimeZone == null)
                TimeZone = 0;

            // A legal person ID of 0 is stored as null.
            if (IdLegalPerson != null && IdLegalPerson == 0)
                IdLegalPerson = null;

            // The department row is saved before its addresses, contacts and accounts.
            base.VirtSave(provider);

            if (NeedToSaveAddressCollection)
            {
                needSave = true;
                AddressCollection.Save(provider);
            }

            if (NeedToSaveContactCollection)
            {
                needSave = true;
                ContactInfoCollection.Save(provider);
            }

            if (NeedToSaveAccountCollection)
            {
                // Same negative-ID reset as in DeletededDepartment, done before the accounts are
                // saved.
                var brokenAccounts = from itm in Accounts where itm.New && itm.ID < 0 select itm;
                foreach (var account in brokenAccounts)
                {
                    account.ID = 0;
                }

                needSave = true;
                Accounts.Save(provider);
            }

            if (isNew)
            {
                SetEvent_AddObject(provider, ID, TypeID);
            }
            else if (needSave)
            {
                SetEvent_ModifyObject(provider, this);
            }
        }       

        protected override void VirtLoad(IRSaveProvider pConnection)
        {

            // ID 0 means there is nothing to load; any other ID, including -1, goes on to the base
            // load.
            if (ID == 0)
            {
                return;
            }
            base.VirtLoad(pConnection);
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            if (dontCheck) return null;
            var errColl = base.VirtCheckValue(propName, propValue);
            IError iErr;
            switch (propName)
            {
                case ("LegalPerson"):
                    {
                        // Bank and branch departments must have a legal person; offices and
                        // divisions may leave it empty.
                        if (LegalPerson == null && (Status == RDepartmentStatus.Bank || Status == RDepartmentStatus.Branch))
                        {
                            iErr = new RError("TEXT", "Поле 'Юридическое лицо' должно быть заполнено.");
                            errColl.Add(iErr);
                        }
                    }
                    break;
            }
            return errColl;
        }
    }
}
