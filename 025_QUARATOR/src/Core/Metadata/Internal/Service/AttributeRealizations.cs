/*
 * Describe calls to stored procedures in the TYPE_MANAGER and ADDINFO packages. Each class names
 * its procedure in an attribute and exposes the parameters as properties tagged with parameter
 * names, directions and output types. Exec adapters make one call and receive output values
 * through settable properties, while collection adapters read rows. Derived classes reuse
 * parameter sets, so an insert carries the delete service's ID parameter and each update sends
 * exactly its insert's parameters to another procedure. Constructors fill inputs from IDs or
 * domain objects; classes without one are filled through their public setters.
 */
using System;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.Internal.Service
{
	/// <summary>
	/// The standard flag is sent as 1 or 0. The new ID returns through the Output parameter into
	/// AttributeRealizationID, the only settable property here.
	/// </summary>
	[RServiceName("TYPE_MANAGER.AttributeRealization_GetNextID", AutoAddErrorParam = false)]
	internal class RGetNextAttributeRealizationIDService : RExecServiceAdapter
	{
		private int m_nStandard;

		private decimal m_nAttributeRealizationID;

		[RServiceProperty("p_nStandard")]
		public int Standard
		{
			get
			{
				return m_nStandard;
			}
		}

		[RServiceProperty("p_nP14FLID", OutDbType = DbParameterType.Decimal, Direction = ParameterDirection.Output)]
		public decimal AttributeRealizationID
		{
			get
			{
				return m_nAttributeRealizationID;
			}
			set
			{
				m_nAttributeRealizationID = value;
			}
		}

		public RGetNextAttributeRealizationIDService(bool standard)
		{
			m_nStandard = (standard ? 1 : 0);
		}
	}

	/// <summary>
	/// The ID parameter is InputOutput, so the insert and update services, which inherit it, send
	/// it in and receive a value back from the procedure.
	/// </summary>
	[RServiceName("TYPE_MANAGER.AttributeRealization_Delete", AutoAddErrorParam = true)]
	internal class RAttributeRealizationDeleteService : RExecServiceAdapter
	{
		[RServiceProperty("p_nP14FLID", OutDbType = DbParameterType.Decimal, Direction = ParameterDirection.InputOutput)]
		public long AttributeRealizationID { get; set; }
	}

	/// <summary>
	/// Sends the full realization row together with the inherited InputOutput
	/// AttributeRealizationID. No constructor sets anything, so each value is whatever was
	/// assigned, defaulting to 0 or null.
	/// </summary>
	[RServiceName("TYPE_MANAGER.AttributeRealization_Insert", AutoAddErrorParam = true)]
	internal class RAttributeRealizationInsertService : RAttributeRealizationDeleteService
	{
		[RServiceProperty("p_nP14TBID")]
		public long ClassRealizationID { get; set; }

		[RServiceProperty("p_nP14PRID")]
		public long ParentAttributeRealizationID { get; set; }

		[RServiceProperty("p_nP14APID")]
		public long AttributeID { get; set; }

		[RServiceProperty("p_nP14TPID")]
		public long ClassID { get; set; }

		[RServiceProperty("p_sP14EXPR")]
		public string Expression { get; set; }

		[RServiceProperty("p_nP14FLAG")]
		public int Flags { get; set; }

		[RServiceProperty("p_nP14TYPE")]
		public long TypeID { get; set; }

		[RServiceProperty("p_nP14ORTP")]
		public int ORACLEDataType { get; set; }

		[RServiceProperty("p_nForwardToChildren")]
		public int ForwardToChildren { get; set; }
	}

	/// <summary>
	/// Adds nothing: the update sends the same parameters as the insert service to a different
	/// procedure.
	/// </summary>
	[RServiceName("TYPE_MANAGER.AttributeRealization_Update", AutoAddErrorParam = true)]
	internal class RAttributeRealizationUpdateService : RAttributeRealizationInsertService
	{
	}

	[RReadCollection("TYPE_MANAGER.LoadAttributeRealizations", Method = RReadMethod.Procedure)]
	internal class RAttributeRealizationsLoadService : RCollectionServiceAdapter
	{
		private decimal m_AttributeID;

		private decimal m_TypeID;

		[RServiceProperty("p_nAttributeID")]
		public decimal AttributeID
		{
			get
			{
				return m_AttributeID;
			}
		}

		[RServiceProperty("p_nTypeID")]
		public decimal TypeID
		{
			get
			{
				return m_TypeID;
			}
		}

		/// <summary>
		/// Reads attr.ID and attr.TypeDeclaration.ID once, so attr and its TypeDeclaration must be
		/// non-null here, and later changes to attr are not seen.
		/// </summary>
		public RAttributeRealizationsLoadService(IAttribute attr)
		{
			m_AttributeID = attr.ID;
			m_TypeID = attr.TypeDeclaration.ID;
		}
	}

	/// <summary>
	/// Filters only by type ID, unlike the load above, which also needs an attribute.
	/// </summary>
	[RReadCollection("TYPE_MANAGER.LoadAllAttributeRealizations", Method = RReadMethod.Procedure)]
	internal class RAllAttributeRealizationsLoadService : RCollectionServiceAdapter
	{
		private decimal m_TypeID;

		[RServiceProperty("p_nTypeID")]
		public decimal TypeID
		{
			get
			{
				return m_TypeID;
			}
		}

		public RAllAttributeRealizationsLoadService(decimal typeID)
		{
			m_TypeID = typeID;
		}
	}

	/// <summary>
	/// Sends the type ID, attribute ID and attribute name, and receives the new category ID through
	/// the Output parameter. That parameter is declared Decimal while DopInfoCategoryID is an int.
	/// </summary>
	[RServiceName("TYPE_MANAGER.DopInfo_GetNextID", AutoAddErrorParam = false)]
	internal class RDopInfoGetNextIDService : RExecServiceAdapter
	{
		private decimal m_TypeID;

		private decimal m_AttributeID;

		private int m_nDopInfoCategoryID;

		private string m_AttributeName;

		[RServiceProperty("p_nP01TPID")]
		public decimal TypeID
		{
			get
			{
				return m_TypeID;
			}
		}

		[RServiceProperty("p_nP02APID")]
		public decimal AttributeID
		{
			get
			{
				return m_AttributeID;
			}
		}

		[RServiceProperty("p_sP02NAME")]
		public string AttributeName
		{
			get
			{
				return m_AttributeName;
			}
		}

		[RServiceProperty("p_nB87INCD", OutDbType = DbParameterType.Decimal, Direction = ParameterDirection.Output)]
		public int DopInfoCategoryID
		{
			get
			{
				return m_nDopInfoCategoryID;
			}
			set
			{
				m_nDopInfoCategoryID = value;
			}
		}

		public RDopInfoGetNextIDService(decimal typeID, decimal attributeID, string attributeName)
		{
			m_TypeID = typeID;
			m_AttributeID = attributeID;
			m_AttributeName = attributeName;
		}
	}

	/// <summary>
	/// Extends the realization delete service only for its InputOutput p_nP14FLID parameter; the
	/// remaining properties describe one category. B87TAGO, B87INGR and B87TAGE are nullable and
	/// stay null unless assigned.
	/// </summary>
	[RServiceName("TYPE_MANAGER.DopInfo_Insert", AutoAddErrorParam = true)]
	internal class RDopInfoInsertService : RAttributeRealizationDeleteService
	{
		[RServiceProperty("p_nB87INCD")]
		public int CategoryID { get; set; }

		[RServiceProperty("p_nP14PRID")]
		public long ParentAttributeRealizationID { get; set; }

		[RServiceProperty("p_nP14APID")]
		public long AttributeID { get; set; }

		[RServiceProperty("p_nP14TPID")]
		public long ClassID { get; set; }

		[RServiceProperty("p_nP14FLAG")]
		public int Flags { get; set; }

		[RServiceProperty("p_nP14TYPE")]
		public long TypeID { get; set; }

		[RServiceProperty("p_sB87INDS")]
		public string CategoryName { get; set; }

		[RServiceProperty("p_sB87CSTN")]
		public string CategorySystemName { get; set; }

		[RServiceProperty("p_sB87INTM")]
		public string B87INTM { get; set; }

		[RServiceProperty("p_sB87INTP")]
		public string B87INTP { get; set; }

		[RServiceProperty("p_sB87DEVL")]
		public string DefaultValueExpression { get; set; }

		[RServiceProperty("p_nB87IMIC")]
		public int B87IMIC { get; set; }

		[RServiceProperty("p_nB87TAGO")]
		public long? B87TAGO { get; set; }

		[RServiceProperty("p_nB87INGR")]
		public long? B87INGR { get; set; }

		[RServiceProperty("p_nB87TAGE")]
		public long? B87TAGE { get; set; }

		[RServiceProperty("p_sB87PROC")]
		public string B87PROC { get; set; }

		[RServiceProperty("p_sB87SUSE")]
		public string B87SUSE { get; set; }

		[RServiceProperty("p_nForwardToChildren")]
		public int ForwardToChildren { get; set; }
	}

	/// <summary>
	/// Same parameters as the insert service, sent to the update procedure.
	/// </summary>
	[RServiceName("TYPE_MANAGER.DopInfo_Update", AutoAddErrorParam = true)]
	internal class RDopInfoUpdateService : RDopInfoInsertService
	{
	}

	/// <summary>
	/// Removes the possible values of one category within one type declaration.
	/// </summary>
	[RServiceName("TYPE_MANAGER.DopInfoValues_Delete", AutoAddErrorParam = true)]
	internal class RDopInfoValuesDeleteService : RExecServiceAdapter
	{
		[RServiceProperty("p_nP14TPID")]
		public long TypeDeclarationID { get; set; }

		[RServiceProperty("p_nB87INCD")]
		public int CategoryID { get; set; }
	}

	/// <summary>
	/// Adds one possible value. MCOD is a plain input here, so the code is set before the call
	/// rather than returned.
	/// </summary>
	[RServiceName("TYPE_MANAGER.DopInfoValues_Insert", AutoAddErrorParam = true)]
	internal class RDopInfoValuesInsertService : RExecServiceAdapter
	{
		[RServiceProperty("p_nB94MBST")]
		public decimal TypeDeclarationID { get; set; }

		[RServiceProperty("p_nB94INCD")]
		public int CategoryID { get; set; }

		[RServiceProperty("p_nB94MCOD")]
		public decimal MCOD { get; set; }

		[RServiceProperty("p_sB94INFO")]
		public string Value { get; set; }
	}

	/// <summary>
	/// Loads the possible values for one type and category pair.
	/// </summary>
	[RReadCollection("TYPE_MANAGER.DopInfoValues_Load", Method = RReadMethod.Procedure)]
	internal class RDopInfoPossiableValuesLoadService : RCollectionServiceAdapter
	{
		private decimal m_TypeID;

		private decimal m_CategoryID;

		[RServiceProperty("p_nB94MBST")]
		public decimal TypeID
		{
			get
			{
				return m_TypeID;
			}
		}

		[RServiceProperty("p_nB94INCD")]
		public decimal CategoryID
		{
			get
			{
				return m_CategoryID;
			}
		}

		public RDopInfoPossiableValuesLoadService(decimal typeID, decimal categoryID)
		{
			m_TypeID = typeID;
			m_CategoryID = categoryID;
		}
	}

	/// <summary>
	/// Loads the list values stored under one MCOD.
	/// </summary>
	[RReadCollection("TYPE_MANAGER.DopInfoListValues_Load", Method = RReadMethod.Procedure)]
	internal class RDopInfoListValuesLoadService : RCollectionServiceAdapter
	{
		private decimal m_Code;

		[RServiceProperty("p_nB94MCOD")]
		public decimal MCOD
		{
			get
			{
				return m_Code;
			}
		}

		public RDopInfoListValuesLoadService(decimal mcod)
		{
			m_Code = mcod;
		}
	}

	/// <summary>
	/// Loads the stored values of one object. The constructor takes objectID first while the
	/// properties list the type IDs first, so argument order matters at the call site. HistoryID
	/// has a private setter, so all four inputs are fixed at construction.
	/// </summary>
	[RReadCollection("TYPE_MANAGER.LoadB88", Method = RReadMethod.Procedure)]
	internal class RDopInfoValues_LoadService : RCollectionServiceAdapter
	{
		private decimal m_TypeID;

		private decimal m_B88TypeID;

		private decimal m_ObjectID;

		[RServiceProperty("P_MBST")]
		public decimal TypeID
		{
			get
			{
				return m_TypeID;
			}
		}

		[RServiceProperty("P_B88MBST")]
		public decimal B88TypeID
		{
			get
			{
				return m_B88TypeID;
			}
		}

		[RServiceProperty("P_MBID")]
		public decimal ObjectID
		{
			get
			{
				return m_ObjectID;
			}
		}

		[RServiceProperty("p_nHTID")]
		public decimal HistoryID { get; private set; }

		public RDopInfoValues_LoadService(decimal objectID, decimal typeID, decimal b88TypeID, decimal historyID)
		{
			m_ObjectID = objectID;
			m_TypeID = typeID;
			m_B88TypeID = b88TypeID;
			HistoryID = historyID;
		}
	}

	/// <summary>
	/// Takes the same four inputs as the service above but calls the hierarchical load procedure.
	/// </summary>
	[RReadCollection("TYPE_MANAGER.LoadB88Hierarchical", Method = RReadMethod.Procedure)]
	internal class RDopInfoValuesHierarchical_LoadService : RCollectionServiceAdapter
	{
		private decimal m_TypeID;

		private decimal m_B88TypeID;

		private decimal m_ObjectID;

		[RServiceProperty("P_MBST")]
		public decimal TypeID
		{
			get
			{
				return m_TypeID;
			}
		}

		[RServiceProperty("P_B88MBST")]
		public decimal B88TypeID
		{
			get
			{
				return m_B88TypeID;
			}
		}

		[RServiceProperty("P_MBID")]
		public decimal ObjectID
		{
			get
			{
				return m_ObjectID;
			}
		}

		[RServiceProperty("p_nHTID")]
		public decimal HistoryID { get; private set; }

		public RDopInfoValuesHierarchical_LoadService(decimal objectID, decimal typeID, decimal b88TypeID, decimal historyID)
		{
			m_ObjectID = objectID;
			m_TypeID = typeID;
			m_B88TypeID = b88TypeID;
			HistoryID = historyID;
		}
	}

	/// <summary>
	/// Fetches the binary data for one MCOD; the bytes arrive as the procedure's return value
	/// through Blob's internal setter.
	/// </summary>
	[RServiceName("ADDINFO.GetBLOBBinaryData", AutoAddErrorParam = false)]
	internal class RDopInfoLoadBinaryValueService : RExecServiceAdapter
	{
		private byte[] m_Blob;

		private decimal m_Code;

		[RServiceProperty("p_MCOD", OutDbType = DbParameterType.Decimal, Direction = ParameterDirection.Input)]
		public decimal MCOD
		{
			get
			{
				return m_Code;
			}
		}

		[RServiceProperty("blob", OutDbType = DbParameterType.Binary, Direction = ParameterDirection.ReturnValue)]
		public byte[] Blob
		{
			get
			{
				return m_Blob;
			}
			internal set
			{
				m_Blob = value;
			}
		}

		public RDopInfoLoadBinaryValueService(decimal mcod)
		{
			m_Code = mcod;
		}
	}

	/// <summary>
	/// MCOD is nullable and InputOutput, and the constructor leaves it null, so it is sent empty
	/// unless set and holds the procedure's code afterwards. RECN and PRCN stay 0 unless assigned.
	/// </summary>
	[RServiceName("TYPE_MANAGER.DopInfoValue_Insert", AutoAddErrorParam = true)]
	internal class RDopInfoValueInsertService : RExecServiceAdapter
	{
		[RServiceProperty("p_nB88INCD")]
		public int INCD { get; set; }

		[RServiceProperty("p_nB88MBST")]
		public int MBST { get; set; }

		[RServiceProperty("p_nB88MBID")]
		public long MBID { get; set; }

		[RServiceProperty("p_sB88INFO")]
		public string INFO { get; set; }

		[RServiceProperty("p_nB88MCOD", OutDbType = DbParameterType.Int64, Direction = ParameterDirection.InputOutput)]
		public long? MCOD { get; set; }

		[RServiceProperty("p_nB88RECN")]
		public int RECN { get; set; }

		[RServiceProperty("p_nB88PRCN")]
		public int PRCN { get; set; }

		[RServiceProperty("p_nNewMCOD")]
		public int NewMCOD { get; set; }

		[RServiceProperty("p_nFillB94")]
		public int FillB94 { get; set; }

		public RDopInfoValueInsertService(IObjectReference owner, IAttributeRealizationDopInfo attributeRealization, string info, bool newMCOD, bool splitToB94)
		{
			// owner must be an RObjectReference or the cast throws InvalidCastException. MBST
			// takes its B88TypeID, and values outside the int or long range make Convert throw
			// OverflowException. NewMCOD and FillB94 carry their flags as 1 or 0.
			RObjectReference rObjectReference = (RObjectReference)owner;
			INCD = attributeRealization.CategoryID;
			MBST = Convert.ToInt32(rObjectReference.B88TypeID);
			MBID = Convert.ToInt64(rObjectReference.ID);
			INFO = info;
			NewMCOD = (newMCOD ? 1 : 0);
			FillB94 = (splitToB94 ? 1 : 0);
		}
	}

	/// <summary>
	/// Same parameters and constructor as the insert service, sent to the update procedure.
	/// </summary>
	[RServiceName("TYPE_MANAGER.DopInfoValue_Update", AutoAddErrorParam = true)]
	internal class RDopInfoValueUpdateService : RDopInfoValueInsertService
	{
		public RDopInfoValueUpdateService(IObjectReference owner, IAttributeRealizationDopInfo attributeRealization, string info, bool newMCOD, bool splitToB94)
			: base(owner, attributeRealization, info, newMCOD, splitToB94)
		{
		}
	}

	/// <summary>
	/// Deletes the additional info of a whole object: only MBST and MBID are filled, while INCD,
	/// MIDS, RECN and PRCN stay null. RDopInfoValueDeleteService calls the same procedure with a
	/// category.
	/// </summary>
	[RServiceName("ADDINFO.DeleteAddInfo", AutoAddErrorParam = false)]
	internal class RDopInfoObjectDeleteService : RExecServiceAdapter
	{
		[RServiceProperty("INCD")]
		private decimal? INCD { get; set; }

		[RServiceProperty("MBST")]
		private decimal MBST { get; set; }

		[RServiceProperty("MBID")]
		private decimal MBID { get; set; }

		[RServiceProperty("MIDS")]
		private string MIDS { get; set; }

		[RServiceProperty("RECN")]
		private decimal? RECN { get; set; }

		[RServiceProperty("PRCN")]
		private decimal? PRCN { get; set; }

		public RDopInfoObjectDeleteService(IObjectReference owner)
		{
			// owner must be an RObjectReference or the cast throws InvalidCastException.
			RObjectReference rObjectReference = (RObjectReference)owner;
			MBST = rObjectReference.B88TypeID;
			MBID = rObjectReference.ID;
		}
	}

	/// <summary>
	/// Deletes the values of one category for one object. Unlike the object delete above, its
	/// properties are public, so MIDS, RECN and PRCN can also be set before the call.
	/// </summary>
	[RServiceName("ADDINFO.DeleteAddInfo", AutoAddErrorParam = false)]
	internal class RDopInfoValueDeleteService : RExecServiceAdapter
	{
		[RServiceProperty("INCD")]
		public decimal INCD { get; set; }

		[RServiceProperty("MBST")]
		public decimal MBST { get; set; }

		[RServiceProperty("MBID")]
		public decimal MBID { get; set; }

		[RServiceProperty("MIDS")]
		public string MIDS { get; set; }

		[RServiceProperty("RECN")]
		public decimal RECN { get; set; }

		[RServiceProperty("PRCN")]
		public decimal PRCN { get; set; }

		/// <summary>
		/// Uses the owner's B88TypeID, like RDopInfoObjectDeleteService; owner must be an
		/// RObjectReference. RECN
		/// and PRCN are sent as 0, not null.
		/// </summary>
		public RDopInfoValueDeleteService(IObjectReference owner, IAttributeRealizationDopInfo attributeRealization)
		{
			INCD = attributeRealization.CategoryID;
			MBST = ((RObjectReference)owner).B88TypeID;
			MBID = owner.ID;
		}
	}

	/// <summary>
	/// Deletes the binary data stored under one MCOD.
	/// </summary>
	[RServiceName("ADDINFO.DeleteBinaryData", AutoAddErrorParam = false)]
	internal class RDopInfoBinaryValueDeleteService : RExecServiceAdapter
	{
		[RServiceProperty("P_MCOD")]
		public decimal MCOD { get; set; }

		public RDopInfoBinaryValueDeleteService(decimal mcod)
		{
			MCOD = mcod;
		}
	}

	/// <summary>
	/// ValueCode goes in as the given MCOD and is InputOutput, declared Double, so after execution
	/// it holds the code the procedure returns. IsNew is sent as 1 for a new value, else 0.
	/// </summary>
	[RServiceName("ADDINFO.SaveBLOBBinaryData", AutoAddErrorParam = false)]
	internal class RDopInfoBinaryValueSaveService : RExecServiceAdapter
	{
		[RServiceProperty("P_nMCOD", OutDbType = DbParameterType.Double, Direction = ParameterDirection.InputOutput)]
		public decimal ValueCode { get; set; }

		[RServiceProperty("p_BB", OutDbType = DbParameterType.Binary)]
		private byte[] BLOB { get; set; }

		[RServiceProperty("p_nIsNew")]
		private decimal IsNew { get; set; }

		public RDopInfoBinaryValueSaveService(byte[] value, decimal mcod, bool isNewValue)
		{
			ValueCode = mcod;
			BLOB = value;
			IsNew = (isNewValue ? 1 : 0);
		}
	}
}
