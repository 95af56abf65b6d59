/*
 * Declares the inputs and row shapes used to read the access rights of users and objects through
 * the REGSUBJ procedures named in the RReadCollection and RServiceName attributes. Collection and
 * adapter classes hold their inputs as properties marked RServiceProperty. Some of those inputs
 * are taken from an owner object at read time and some are fixed constants. Row classes map result
 * columns through RSavedProperty and expose the stored decimal flags as bools.
 * RPotentialUserAccessRight links two of these classes: reading OwnerRolesIDs, directly or through
 * IsRoleFlag, builds and executes RGetAllDownOwnersByObjectAndMainOwnerAdapter from the row's own
 * identifiers and caches the role string it returns.
 */
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using System.Data;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Коллекция доступных ролей для предоставления прав объекту
    /// </summary>
    [RReadCollection("REGSUBJ.GetObjectAccessRights", AutoAddErrorParam = false, Method = RReadMethod.Default)]
    internal class RUserAccessRightsOnRoles : RBaseObjectCollection<RObjectAccessRight>
    {
		/// <summary>
		/// Owner is the only input this collection takes from the caller; it must be non-null
		/// before the read, because OwnerID dereferences it.
		/// </summary>
		public RUserAccessRightsOnRoles(IObject owner)
        {
            Owner = owner;
        }

        #region Служебные параметры

        private IObject m_Owner;

        /// <summary>
        /// Объект для пользователя которого выбираются доступные роли
        /// </summary>
        [RNonServiceProperty]
        public IObject Owner
        {
            get
            {
                return m_Owner;
            }
            set
            {
                m_Owner = value;
            }
        }

        /// <summary>
        /// Код приобретателя ролей (на случай забора из "OTHER_RIGHTS")
        /// </summary>
        [RServiceProperty("p_nOwnerID")]
        private decimal OwnerID
        {
            // Evaluated when the property is read, not at construction, so a null Owner throws
            // NullReferenceException and a later reassignment of Owner is picked up.
            get
            {
                return Owner.ID;
            }
        }

        /// <summary>
        /// Тип приобретателя ролей
        /// </summary>
        [RServiceProperty("p_nOwnerMBST")]
		private decimal OwnerTypeID
        {
            get
            {
				// A fixed 110 is sent whatever Owner is; the two other owner-based collections in
				// this file send the same constant.
				return 110;
            }
        }

        /// <summary>
        /// Один из флагов, по котором и указывается, проверять ли: роли и типы объектов или типы объектов и уже имеющиеся права.
        /// </summary>
        [RServiceProperty("p_nROLE")]
        private decimal IsRole
        {
            // Only this collection in the file declares p_nROLE, and it always sends 1;
            // RUserAccessRights reads a different procedure and sends no such flag.
            get
            {
                return 1;
            }
        }
        #endregion
    }

	/// <summary>
	/// Коллекция доступных прав для предоставления объекту
	/// </summary>
	[RReadCollection("REGSUBJ.GetObjectAccessRightsOnObjects", AutoAddErrorParam = false, Method = RReadMethod.Default)]
	public class RUserAccessRights : RBaseObjectCollection<RObjectAccessRight>
	{
        /// <summary>
        /// The parameterless form leaves Owner null, so Owner must be assigned before the read
        /// reaches OwnerID.
        /// </summary>
        public RUserAccessRights()
        {
        }

		public RUserAccessRights(IObject owner)
		{
			Owner = owner;
		}

		#region Служебные параметры

		private IObject m_Owner;

		/// <summary>
		/// Объект для пользователя которого выбираются доступные роли
		/// </summary>
		[RNonServiceProperty]
		public IObject Owner
		{
			get
			{
				return m_Owner;
			}
			set
			{
				m_Owner = value;
			}
		}

		/// <summary>
		/// Код приобретателя ролей (на случай забора из "OTHER_RIGHTS")
		/// </summary>
		[RServiceProperty("p_nOwnerID")]
		private decimal OwnerID
		{
			get
			{
				// Follows the same contract as in RUserAccessRightsOnRoles: read on demand, and it
				// throws if Owner is still null.
				return Owner.ID;
			}
		}

		/// <summary>
		/// Тип приобретателя ролей
		/// </summary>
		[RServiceProperty("p_nOwnerMBST")]
		private decimal OwnerTypeID
		{
			get
			{
				// Fixed at 110, the same value as in the other two owner-based collections.
				return 110;
			}
		}
		#endregion
	}

    /// <summary>
    /// Коллекция имеющихся у пользователя прав на объекты
    /// </summary>
    [RReadCollection("REGSUBJ.GetAllAccRightsForUser", AutoAddErrorParam = false, Method = RReadMethod.Default)]
    internal class RAllAccessRightsCollection : RBaseObjectCollection<RObjectAccessRight>
    {
        public RAllAccessRightsCollection(IObject owner)
        {
            // OwnerID and OwnerTypeID are derived from this Owner when read, so the constructor
            // argument must be non-null for the read to succeed.
            Owner = owner;
        }

        #region Служебные параметры

		private IObject m_Owner;

		/// <summary>
		/// Объект для пользователя которого выбираются доступные роли
		/// </summary>
		[RNonServiceProperty]
		public IObject Owner
		{
			get
			{
				return m_Owner;
			}
			set
			{
				m_Owner = value;
			}
		}

		/// <summary>
		/// Код приобретателя ролей (на случай забора из "OTHER_RIGHTS")
		/// </summary>
		[RServiceProperty("p_nOwnerID")]
		private decimal OwnerID
		{
			get
			{
				// Dereferences Owner on each read, so this collection has the same non-null
				// precondition.
				return Owner.ID;
			}
		}

		/// <summary>
		/// Тип приобретателя ролей
		/// </summary>
		[RServiceProperty("p_nOwnerMBST")]
		private decimal OwnerTypeID
		{
			get
			{
				return 110;
			}
		}
        #endregion
    }

    /// <summary>
    /// Тип объекта для предоставления или не предоставления ему права
    /// </summary>
    [RLoadProcedure("EMPTY")]
    public class RUserAccessRightType : RBaseObject
    {
        public RUserAccessRightType()
        {
        }

        /// <summary>
        /// Creates a type entry in memory without a read; the same two values arrive through the
        /// TypeID_ and TypeName_ columns when rows are read.
        /// </summary>
        public RUserAccessRightType(decimal id, string name)
        {
            m_ID = id;
            m_Name = name;
        }
        #region Параметры

        decimal m_ID;
        string m_Name;

        [RSavedProperty("TypeID_")]
        public decimal ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }

        [RSavedProperty("TypeName_")]
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Типы объектов которым можно давать права пользователям
    /// </summary>
    [RReadCollection("REGSUBJ.GetAccRightsObjectsTypes", ThisOnly=true)]
    public class RUserAccessRightTypesCollection : RBaseObjectCollection<RUserAccessRightType>
    {
        public RUserAccessRightTypesCollection()
        {
        }

		[RServiceProperty("fromUsers", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        public decimal IsObjectAccessRights
        {
            get
            {
				// The constant 1 goes out as the integer input fromUsers; with no setter and no
				// backing field, every read of this collection sends the same value.
				return 1;
            }
        }
    }

    /// <summary>
    /// Потенциальные права которые можно установить пользователю
    /// </summary>
    [RReadCollection("REGSUBJ.GetOwnerRolesIDsForType", ThisOnly = true)]
    public class RPotentialUserAccessRightsCollectionWithRolesIDs : RBaseObjectCollection<RUserAccessRightWithRoles>
    {
        /// <summary>
        /// Both values go out as the integer inputs p_PCOD and p_TYPE; each result row carries its
        /// role identifiers as one string in RUserAccessRightWithRoles.RolesIDsString.
        /// </summary>
        public RPotentialUserAccessRightsCollectionWithRolesIDs(decimal userID, decimal objectType)
        {
            m_UserID = userID;
            m_ObjectType = objectType;
        }

        #region Параметры

        private decimal m_UserID;
        private decimal m_ObjectType;

        [RServiceProperty("p_PCOD", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        public decimal UserID
        {
            get { return m_UserID; }
            set { m_UserID = value; }
        }

        [RServiceProperty("p_TYPE", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        public decimal ObjectType
        {
            get { return m_ObjectType; }
            set { m_ObjectType = value; }
        }

        #endregion
    }

    /// <summary>
    /// Потенциальные права которые можно установить объекту
    /// </summary>
    [RReadCollection("REGSUBJ.GetObjOwnerRolesIDsForType", ThisOnly = true)]
    public class RPotentialObjectAccessRightsCollectionWithRolesIDs : RBaseObjectCollection<RUserAccessRightWithRoles>
    {
        /// <summary>
        /// The four values map to p_SCOD, p_TYPE, p_OWNERTYPE and p_UserStatusID. objectID comes
        /// before objectType here, while RPotentialUserAccessRightsCollection takes objectType
        /// first, so arguments must be passed by position with care.
        /// </summary>
        public RPotentialObjectAccessRightsCollectionWithRolesIDs(decimal objectID, decimal objectType,
            decimal userType, decimal userStatusID)
        {
			m_ObjectID = objectID;
            m_ObjectType = objectType;
            m_UserType = userType;
            m_UserStatusID = userStatusID;
        }

        #region Параметры

        private decimal m_ObjectID;

        private decimal m_ObjectType;

        private decimal m_UserType;

        private decimal m_UserStatusID;

        [RServiceProperty("p_SCOD", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        public decimal ObjectID
        {
			get { return m_ObjectID; }
			set { m_ObjectID = value; }
        }

        [RServiceProperty("p_TYPE", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        public decimal ObjectType
        {
            get { return m_ObjectType; }
            set { m_ObjectType = value; }
        }

        [RServiceProperty("p_OWNERTYPE", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        public decimal UserType
        {
            get { return m_UserType; }
            set { m_UserType = value; }
        }

        [RServiceProperty("p_UserStatusID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        public decimal UserStatusID
        {
            get { return m_UserStatusID; }
            set { m_UserStatusID = value; }
        }

        #endregion
    }

    /// <summary>
    /// Потенциальное право которое можно установить пользователю
    /// </summary>
    [RLoadProcedure("EMPTY")]
    public class RUserAccessRightWithRoles : RBaseObject 
    {
public RUserAccessRightWithRoles()
        {
            // RolesIDsString starts as an empty string rather than null, so a row not yet filled
            // gives empty text until the RolesIDs column is assigned.
            m_RolesIDsString = string.Empty;
        }

        #region Параметры

        private decimal m_UserID;

        private decimal m_ObjectType;

        private decimal m_ObjectID;

        private string m_RolesIDsString;

        [RSavedProperty("UserID")]
        public decimal UserID
        {
            get
            {
                return m_UserID;
            }
            set
            {
                m_UserID = value;
            }
        }

        [RSavedProperty("TypeID")]
        public decimal ObjectType
        {
            get
            {
                return m_ObjectType;
            }
            set
            {
                m_ObjectType = value;
            }
        }

        [RSavedProperty("ObjectID")]
        public decimal ObjectID
        {
            get
            {
                return m_ObjectID;
            }
            set
            {
                m_ObjectID = value;
            }
        }

        [RSavedProperty("RolesIDs")]
        public string RolesIDsString
        {
            get { return m_RolesIDsString; }
            set { m_RolesIDsString = value; }
        }
        #endregion
    }

    /// <summary>
    /// Потенциальное право которое можно установить
    /// </summary>
    [RLoadProcedure("EMPTY")]
    public class RPotentialUserAccessRight : RBaseObject 
    {
public RPotentialUserAccessRight()
        {
        }

        /// <summary>
        /// Sets only ID and Name. TypeID, MainOwnerID and MainOwnerTypeID stay 0, yet these four
        /// values are exactly what OwnerRolesIDs sends to the adapter, so they should be set before
        /// the role string is first needed.
        /// </summary>
        public RPotentialUserAccessRight(decimal id, string name)
        {
            m_ID = id;
            m_Name = name;
        }
        #region Параметры

        decimal m_ID;
        long m_TypeID;
        string m_Name;
		string m_TypeName;
		decimal m_DecFlag;
        /// <summary>
        /// The value -1 marks the role flag as not yet worked out; DecIsRoleFlag replaces it on its
        /// first read.
        /// </summary>
        decimal m_DecIsRoleFlag = -1;
		string m_OwnerRolesIDs;
		decimal m_MainOwnerID;
		long m_MainOwnerTypeID;
		string m_MainOwnerName;
		string m_MainOwnerTypeName;
		decimal m_DecDirectAccessEnabledFlag;

        [RSavedProperty("ID")]
        public decimal ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }

        [RSavedProperty("TypeID")]
        public long TypeID
        {
            get
            {
                return m_TypeID;
            }
            set
            {
                m_TypeID = value;
            }
        }

        [RSavedProperty("Name")]
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        [RSavedProperty("TypeName")]
		public string TypeName
		{
			get
			{
			    return m_TypeName;
			}
			set
			{
				m_TypeName = value;
			}
		}

        [RSavedProperty("Flag")]
		protected decimal DecFlag
		{
			get
			{
                return m_DecFlag;
			}
			set
			{
				m_DecFlag = value;
			}
		}

		public bool Flag
		{
			get
			{
                // Any positive stored value counts as set, so 2 reads as true, and 0 or a negative
                // value reads as false. The setter writes only 1 or 0.
                return DecFlag > 0;
			}
			set
			{
				DecFlag = value ? 1 : 0;
			}
		}

		protected decimal DecIsRoleFlag
		{
			get
			{
                // While the value is still -1, the flag is derived from OwnerRolesIDs and cached:
                // 1 when the role string is non-empty, otherwise 0. This first read can execute
                // the adapter, so ID, TypeID, MainOwnerID and MainOwnerTypeID must already be set.
                // Assigning a value, including through IsRoleFlag, skips the derivation, and
                // assigning -1 turns it back on.
                if (m_DecIsRoleFlag == -1)
                    m_DecIsRoleFlag = !string.IsNullOrEmpty(OwnerRolesIDs) ? 1 : 0;

                return m_DecIsRoleFlag;
			}
			set
			{
				m_DecIsRoleFlag = value;
			}
		}

        /// <summary>
        /// Признак того роль или нет
        /// </summary>
		public bool IsRoleFlag
		{
			get
			{
				// Reading this can trigger the adapter call inside DecIsRoleFlag when no flag has
				// been stored yet.
				return DecIsRoleFlag > 0;
			}
			set
			{
				DecIsRoleFlag = value ? 1 : 0;
			}
		}

        public string OwnerRolesIDs
        {
            get
            {
                // Runs the adapter only while the cached string is null; TypeID and
                // MainOwnerTypeID are widened from long to decimal for its constructor. If the
                // adapter leaves RolesIDsString null, the next read runs it again. An empty result
                // is cached as it is, and it makes the derived role flag 0.
                if (m_OwnerRolesIDs == null)
                {
                    RGetAllDownOwnersByObjectAndMainOwnerAdapter adapter
                     = new RGetAllDownOwnersByObjectAndMainOwnerAdapter(ID, TypeID, MainOwnerID, MainOwnerTypeID);
                    adapter.Execute();

                    m_OwnerRolesIDs = adapter.RolesIDsString;
                }

                return m_OwnerRolesIDs;
            }
            set
            {
                // Setting a value here, even an empty string, stops any later adapter call for
                // this row.
                m_OwnerRolesIDs = value;
            }
        }

		/// <summary>
		/// MainOwnerID is passed to the adapter as the owner input, ending up in p_PCOD.
		/// MainOwnerTypeID is passed the same way as p_PBST.
		/// </summary>
		[RSavedProperty("p_PCOD")]
		public decimal MainOwnerID
		{
			get
			{
				return m_MainOwnerID;
			}
			set
			{
				m_MainOwnerID = value;
			}
		}

		[RSavedProperty("p_PBST")]
		public long MainOwnerTypeID
		{
			get
			{
				return m_MainOwnerTypeID;
			}
			set
			{
				m_MainOwnerTypeID = value;
			}
		}

		[RSavedProperty("OwnerName")]
		public string MainOwnerName
		{
			get
			{
			    return m_MainOwnerName;
			}
			set
			{
				m_MainOwnerName = value;
			}
		}

		[RSavedProperty("OwnerTypeName")]
		public string MainOwnerTypeName
		{
			get
			{
			    return m_MainOwnerTypeName;
			}
			set
			{
				m_MainOwnerTypeName = value;
			}
		}

        [RSavedProperty("DirectFlag")]
        protected decimal DecDirectAccessEnabledFlag
        {
            get
            {
                return m_DecDirectAccessEnabledFlag;
            }
            set
            {
                m_DecDirectAccessEnabledFlag = value;
            }
        }

        /// <summary>
        /// Признак того что право выдается прямо пользователю или испльзует механизм ролей.
        /// </summary>
        public bool DirectAccessEnabledFlag
        {
            get
            {
                // Uses the same rule as Flag: a stored positive value means set, and the setter
                // writes only 1 or 0.
                return DecDirectAccessEnabledFlag > 0;
            }
            set
            {
                DecDirectAccessEnabledFlag = value ? 1 : 0;
            }
        }
        #endregion
    }

    /// <summary>
    /// Потенциальные права которые можно установить пользователю
    /// </summary>
    [RReadCollection("REGSUBJ.GetAllAccRightsForTypes", ThisOnly = true)]
    public class RPotentialUserAccessRightsCollection : RBaseObjectCollection<RPotentialUserAccessRight>
    {
public RPotentialUserAccessRightsCollection()
        {

        }

        /// <summary>
        /// ignoreCycleDependency defaults to 0 and goes out as p_IgnoreCycle. objectType goes to
        /// p_PBST and objectID to p_PCOD.
        /// </summary>
        public RPotentialUserAccessRightsCollection(decimal objectType, decimal objectID,
            decimal ignoreCycleDependency = 0)
        {
            m_ObjectType = objectType;
            m_ObjectID = objectID;
            m_IgnoreCycleDependency = ignoreCycleDependency;
        }

        #region Параметры

        private decimal m_ObjectType;

        private decimal m_ObjectID;

        private decimal m_IgnoreCycleDependency;

        [RServiceProperty("p_PBST", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        public decimal ObjectType
        {
            get { return m_ObjectType; }
            set { m_ObjectType = value; }
        }

        [RServiceProperty("p_PCOD", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        public decimal ObjectID
        {
            get { return m_ObjectID; }
            set { m_ObjectID = value; }
        }

        [RServiceProperty("p_IgnoreCycle", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        public decimal IgnoreCycleDependency
        {
            get { return m_IgnoreCycleDependency; }
            set { m_IgnoreCycleDependency = value; }
        }

        #endregion
    }

    /// <summary>
    /// Адаптер для вычисления всех ролей для определенного объекта
    /// </summary>
    [RServiceName("REGSUBJ.GetOwnerRolesIDsForObjRight", AutoAddErrorParam = false)]
    public class RGetAllDownOwnersByObjectAndMainOwnerAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// The parameterless form leaves all four inputs at 0, and their properties have no
        /// setters, so only the other constructor can fill them.
        /// </summary>
        public RGetAllDownOwnersByObjectAndMainOwnerAdapter()
        {
        }

        /// <summary>
        /// The argument order does not follow the declaration order of the properties. objectId
        /// feeds p_CODE, objectTypeId feeds p_TYPE, ownerId feeds p_PCOD and ownerTypeId feeds
        /// p_PBST.
        /// </summary>
        public RGetAllDownOwnersByObjectAndMainOwnerAdapter(decimal objectId, decimal objectTypeId,
            decimal ownerId, decimal ownerTypeId)
        {
            m_ObjectID = objectId;
            m_ObjectTypeID = objectTypeId;
            m_OwnerID = ownerId;
            m_OwnerTypeID = ownerTypeId;
        }

        #region Параметры

        private decimal m_ObjectID;

        [RServiceProperty("p_TYPE")]
        public decimal ObjectTypeID
        {
            get { return m_ObjectTypeID; }
        }

        private decimal m_ObjectTypeID;

        [RServiceProperty("p_CODE")]
        public decimal ObjectID
        {
            get { return m_ObjectID; }
        }

        private decimal m_OwnerID;
        
        [RServiceProperty("p_PCOD")]
        public decimal OwnerID
        {
            get { return m_OwnerID; }
        }

        private decimal m_OwnerTypeID;

        [RServiceProperty("p_PBST")]
        public decimal OwnerTypeID
        {
            get
            {
                return m_OwnerTypeID;
            }
        }

        private string m_RolesIDsString;
        /// <summary>
        /// This is the adapter's only output, declared as a VarChar of size 5000;
        /// RPotentialUserAccessRight.OwnerRolesIDs reads it after Execute returns.
        /// </summary>
        [RServiceProperty("p_nRolesIDsString", OutDbType = DbParameterType.VarChar,
            Size = 5000, Direction = ParameterDirection.Output)]
        public string RolesIDsString
        {
            get { return m_RolesIDsString; }
            set { m_RolesIDsString = value; }
        }

        #endregion
    }

    /// <summary>
    /// Адаптер для вычисления всех ролей для определенного объекта
    /// </summary>
    [RReadCollection("REGSUBJ.GetUserAccessRightsForObject", AutoAddErrorParam = false)]
    public class RGetUserAccessRightsForObjectAdapter : RBaseCollectionServiceAdapter
    {
        /// <summary>
        /// The three values map to the integer inputs p_ObjectID, p_ObjectTypeID and
        /// p_UserStatusID; the setters allow changing them after construction and before the read.
        /// </summary>
        public RGetUserAccessRightsForObjectAdapter(decimal objectID,
            decimal objectTypeID, decimal userStatusID)
        {
			m_ObjectID = objectID;
            m_ObjectTypeID = objectTypeID;
            m_UserStatusID = userStatusID;
        }

        #region Параметры

        private decimal m_ObjectID;

        [RServiceProperty("p_ObjectID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        public decimal ObjectID
        {
			get { return m_ObjectID; }
			set { m_ObjectID = value; }
        }

        private decimal m_ObjectTypeID;

        [RServiceProperty("p_ObjectTypeID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        public decimal ObjectTypeID
        {
            get { return m_ObjectTypeID; }
            set { m_ObjectTypeID = value; }
        }

        decimal m_UserStatusID;

        [RServiceProperty("p_UserStatusID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        public decimal UserStatusID
        {
            get { return m_UserStatusID; }
            set { m_UserStatusID = value; }
        }
        #endregion
    }


    /// <summary>
    /// Адаптер для вычисления всех ролей для определенного объекта
    /// </summary>
    [RReadCollection("REGSUBJ.GetAllUARightsForObject", AutoAddErrorParam = false)]
    public class RGetAllUserAccessRightsAdapter : RBaseCollectionServiceAdapter
    {
/// <summary>
/// Unlike RGetUserAccessRightsForObjectAdapter, this class declares no RServiceProperty members of
/// its own.
/// </summary>
public RGetAllUserAccessRightsAdapter()
        {
        }
    }

    /// <summary>
    /// Адаптер для вычисления всех ролей для определенного объекта
    /// </summary>
    [RReadCollection("REGSUBJ.GetAllOARightsForObject", AutoAddErrorParam = false)]
    public class RGetAllObjectAccessRightsAdapter : RBaseCollectionServiceAdapter
    {
        /// <summary>
        /// Also declares no RServiceProperty members of its own; it differs from
        /// RGetAllUserAccessRightsAdapter only in the procedure named in its attribute.
        /// </summary>
        public RGetAllObjectAccessRightsAdapter()
        {
        }
    }
}
