/*
 * Models an analytical sign group as a persisted object that validates its name. The file also
 * holds a collection of all groups and a static name cache used for that validation. Setting Name
 * or AccountPlanId runs testName, which records errors for an over-long name, an empty name, or a
 * name already used by another group in the same accounting plan. The uniqueness check reads
 * RAnalyticalSingGroupsList, which loads the Id, plan and name of every group with one SQL query.
 * That list reloads after an event on the group type marks it stale.
 */
using System;
using QUARATOR.Core.Collections;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;
using QUARATOR.ABS.Interfaces;
using QUARATOR.Common;


namespace QUARATOR.AnalyticalSign.Models
{
    [RSavedProcedure("ANALYTICAL_SIGN.SaveAnalyticalGroup", ThisOnly = true)]
    [RSavedClassProperty("p_F91AGID", "p_F91AGID", "ID")]
    [RLoadProcedure("ANALYTICAL_SIGN.GetAnalyticalGroup")]
    public class RAnalyticalSignGroup : RBaseObjectDataErrorInfo
    {
        #region ПОЛЯ

        private decimal m_StateId;
        private decimal m_AccPlanId;
        private IDepartment objDepartment;
        private RAnalyticalSignCollection colAnalyticalSign;
        private IAccountingPlan objAccountPlan;
        #endregion

        #region КОНСТРУКТОРЫ
        public RAnalyticalSignGroup() : base()
        {
            Initialize();
            TypeID = (long)ABSDataTypes.m_AnaliticalSignsGroupConstTypeId;
        }

        /// <summary>
        /// this() has already run Initialize and set TypeID. Initialize runs again here and resets
        /// New to true, and only a positive id then marks the group as not new.
        /// </summary>
        public RAnalyticalSignGroup(decimal id) : this()
        {
            Initialize();
            ID = id;
            if (id > 0)
            {
                New = false;
            }
        }
        #endregion

        #region МЕТОДЫ

        protected override void Initialize()
        {
            base.Initialize();
            New = true;
            m_AccPlanId = 0;
            m_StateId = (decimal)RAnalyticalSignGroupStatuses.Opened;

        }

        public static RAnalyticalSignGroup GetAnalyticalSignGroup(decimal nGrId)
        {
            RAnalyticalSignGroup objRes = null;
            objRes = RBusinessObjectFactory.Current.GetObject(nGrId, typeof(RAnalyticalSignGroup)) as RAnalyticalSignGroup;
            return objRes;
        }

        #endregion

        #region СВОЙСТВА

        [RSavedProperty("F91ASNM", "p_F91ASNM")]
        public new string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
                // Validation runs on every assignment. testName ends by notifying Name, so this
                // setter raises no notification of its own.
                testName();
            }
        }

        [RSavedProperty("F91STAT", "p_F91STAT")]
        public decimal IntStatus
        {
            get
            {
                CheckLoad();
                return m_StateId;
            }
            set
            {
                m_StateId = value;
                NotifyPropertyChanged("IntStatus");
            }
        }

        [RSavedProperty("F91OWID", "p_F91OWID", "ID")]
        public IDepartment Departament
        {
            get
            {
                CheckLoad();
                objDepartment = (IDepartment)StdGet(objDepartment, "Departament");
                return objDepartment;
            }
            set
            {
                objDepartment = value;
                NotifyPropertyChanged("Departament");
            }
        }

        public RAnalyticalSignGroupStatuses Status
        {
            get
            {
                return (RAnalyticalSignGroupStatuses)IntStatus;
            }
            set
            {
                IntStatus = (decimal)value;
                NotifyPropertyChanged("Status");
            }
        }

        [RSavedProperty("F91APID", "p_F91APID")]
        protected decimal AccountPlanId
        {
            get
            {
                return m_AccPlanId;
            }
            set
            {
                m_AccPlanId = value;
                NotifyPropertyChanged("AccountPlanId");
                // Reassigning Name to itself reruns testName. A name that was unique in the old
                // plan can clash in the new one.
                Name = Name;
            }
        }

        /// <summary>
        /// The plan is fetched once from the factory when AccountPlanId is positive, and then Load
        /// is called on it. Otherwise the property returns null.
        /// </summary>
        public IAccountingPlan AccountPlan
        {
            get
            {
                CheckLoad();
                if (objAccountPlan == null)
                {
                    if (AccountPlanId > 0)
                    {
                        objAccountPlan = RBusinessObjectFactory.Current.GetObject(AccountPlanId, typeof(IAccountingPlan)) as IAccountingPlan;
                        objAccountPlan.Load();
                    }
                }
                return objAccountPlan;
            }
            set
            {
                objAccountPlan = value;
                // A non-null plan must also implement IBDObjectReference, whose ID becomes
                // AccountPlanId and triggers the name recheck. Assigning null clears only the
                // cached object.
                if (value != null) { AccountPlanId = ((IBDObjectReference)value).ID; }
                NotifyPropertyChanged("AccountPlan");
            }
        }

        /// <summary>
        /// The collection is built on first read with IdGroup set to this group's ID, then loaded
        /// once and cached. Signs saved afterwards are not seen until a new collection is assigned.
        /// </summary>
        [RLinkCollectionProperty("IdGroup", "ID")]
        public RAnalyticalSignCollection AnalyticalSignCollection
        {
            get
            {
                if (colAnalyticalSign == null)
                {
                    CheckLoad();
                    colAnalyticalSign = new RAnalyticalSignCollection();
                    colAnalyticalSign.IdGroup = ID;
                    colAnalyticalSign.Load();
                }
                return colAnalyticalSign;
            }
            set
            {
                colAnalyticalSign = value;
                NotifyPropertyChanged("AnalyticalSignCollection");
            }
        }

        #endregion

        #region МЕТОДЫ

        /// <summary>
        /// Each check adds or removes only its own error key, so the key strings must match exactly
        /// between each AddError and RemoveError. For example, a null Name skips the length check,
        /// removes any Lentgh error and adds Empty. The uniqueness check still runs with the null
        /// name.
        /// </summary>
        void testName()
        {

            if (Name != null && Name.Length > 250)
            {
                AddError("Name", "Lentgh", true, "Имя не может быть длинее 250 символов");
            }
            else
            {
                RemoveError("Name", "Lentgh");
            }
            if (string.IsNullOrEmpty(Name))
            {
                AddError("Name", "Empty", true, "Имя не может быть не заполненным");
            }
            else
            {
                RemoveError("Name", "Empty");
            }
            // Uniqueness is limited to the same AccountPlanId and excludes this group by its ID
            // (see ExistName).
            if (RAnalyticalSingGroupsList.ExistName(this.Name, this.ID, AccountPlanId))
            {
                AddError("Name", "unique", true, "Не уникальное имя группы");
            }
            else
            {
                RemoveError("Name", "unique");
            }
            NotifyPropertyChanged("Name");
        }
    }
    #endregion

    [RReadCollection("ANALYTICAL_SIGN.GetAnalyticalSignGroups", ThisOnly = true, ColID = "F91AGID")]
    public class RAnalyticalSignGroupCollection : RObjectCollection<RAnalyticalSignGroup>
    {
        private static RAnalyticalSignGroupCollection colAnalyticalSignGroups;

        /// <summary>
        /// The collection is loaded on first read and kept in a static field. Nothing in this class
        /// reloads it, so it reflects the groups as they were at that first load.
        /// </summary>
        public static RAnalyticalSignGroupCollection AllGroups
        {
            get
            {
                if (colAnalyticalSignGroups == null)
                {
                    colAnalyticalSignGroups = new RAnalyticalSignGroupCollection();
                    colAnalyticalSignGroups.Load();
                }
                return colAnalyticalSignGroups;
            }
        }
    }

    #region RAnalyticalSingGroupsList

    public static class RAnalyticalSingGroupsList
    {

        /// <summary>
        /// Holds the Id, PlanId and Name of every group row. Reload clears and refills this same
        /// list instance, so a reference obtained earlier sees the new contents.
        /// </summary>
        static System.Collections.Generic.List<cutAnalyticalSingGroup> cutAnalyticalSingGroups = new System.Collections.Generic.List<cutAnalyticalSingGroup>();
        /// <summary>
        /// The flag starts true so that the first read loads the list. The event handler sets it
        /// again, and Reload clears it only after every row has been read.
        /// </summary>
        private static bool isGroupsChanded = true;

        /// <summary>
        /// A group event marks the list changed, so a group created or renamed after the first
        /// load is seen by the next check.
        /// </summary>
        static RAnalyticalSingGroupsList()
        {
            REnvironment.Current.EventManager.OnEvent += OnEventHandler;
        }

        public static System.Collections.Generic.List<cutAnalyticalSingGroup> AnalyticalSingGroups
        {
            get
            {
                if (isGroupsChanded) { Reload(); }
                return RAnalyticalSingGroupsList.cutAnalyticalSingGroups;
            }
            private set
            {
                RAnalyticalSingGroupsList.cutAnalyticalSingGroups = value;
            }
        }

        public static void Reload()
        {
            using (IRSaveProvider objProv = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Reads the group table directly with SQL rather than through the load procedures.
                // It fetches only the three columns that the name check needs.
                string stQuery = "select F91AGID, F91APID, F91ASNM FROM F91";
                RBaseCommand objCommand = new RBaseCommand(stQuery);
                using (IRDataReader reader = (IRDataReader)objProv.ExecuteReader(objCommand.SQL, objCommand.Parameters))
                {
                    // The list is cleared only after the reader is open. A failing query therefore
                    // leaves the previous list and the stale flag untouched, and the next access
                    // tries again.
                    cutAnalyticalSingGroups.Clear();
                    while (reader.Read())
                    {
                        cutAnalyticalSingGroup cut = new cutAnalyticalSingGroup();
                        object val = reader["F91AGID"];
                        // NULL ids and plans become 0, and NULL names become empty strings, so
                        // later comparisons never see DBNull.
                        cut.Id = val == DBNull.Value ? 0 : Convert.ToDecimal(val);
                        val = reader["F91APID"];
                        cut.PlanId = val == DBNull.Value ? 0 : Convert.ToDecimal(val);
                        val = reader["F91ASNM"];
                        cut.Name = val == DBNull.Value ? string.Empty : Convert.ToString(val);
                        cutAnalyticalSingGroups.Add(cut);
                    }
                }
                isGroupsChanded = false;
            }
        }

        /// <summary>
        /// Names are compared with ==, so the match is exact and case-sensitive. Take groups {1,
        /// plan 5, "A"} and {2, plan 5, "B"}. ("A", 1, 5) is false because group 1 is itself, and
        /// ("A", 2, 5) is true. ("A", 0, 5) is true because a new group excludes no one. ("A", 1,
        /// 6) is false because no group is in plan 6.
        /// </summary>
        public static bool ExistName(string GroupName, decimal ID, decimal planID)
        {
            if (isGroupsChanded) { Reload(); }
            foreach (var group in AnalyticalSingGroups)
            {
                if (group.PlanId != planID)
                {     
                    continue;
                }else if (ID <= 0) {
                    if (group.Name == GroupName)
                    {
                        return true;
                    }
                }else{
                    if (group.Id != ID && group.Name == GroupName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Marks the cache stale on any event for the groups type.
        /// </summary>
        static void OnEventHandler(QUARATOR.Core.Event.IEvent e)
        {
            // ObjectType is cast to decimal so it can be compared with the group type constant.
            // Events for any other type leave the cache as it is.
            if ((decimal)e.ObjectType == ABSDataTypes.m_AnaliticalSignsGroupConstTypeId)
            {
                isGroupsChanded = true;
            }
        }
    }
    #endregion
}
