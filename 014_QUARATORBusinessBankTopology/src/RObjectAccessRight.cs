/*
 * Represents one link between an owner object and a linked object. It is saved through
 * REGSUBJ.ObjectAccessRight_Save and removed through REGSUBJ.ObjectAccessRight_Delete, and
 * attributes map its four ID fields to columns and procedure parameters. Getters call CheckLoad
 * before returning a field, while setters write the field directly. Owner and LinkedObject are
 * resolved lazily through the business object factory and then cached, and assigning either one
 * copies its ID and type into the mapped fields.
 */
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Validation;
using QUARATOR.Core;
using QUARATOR.Core.DataModel;
using QUARATOR.BusinessFactory;


namespace QUARATOR.Business.BankTopology
{
	/// <summary>
	/// Назначение/снятие объекта
	/// </summary>
	[RSavedProcedure("REGSUBJ.ObjectAccessRight_Save", AutoAddErrorParam=true, CallLoad=false)]
	[RDeleteProcedure("REGSUBJ.ObjectAccessRight_Delete", AutoAddErrorParam=false)]
	[RSavedClassProperty("", "p_nNew", "New")]
	public class RObjectAccessRight : RBaseObject, IObjectAccessRight
	{

		#region Fields

		private decimal m_nOwnerID;
		private long m_nOwnerTypeID;
		private decimal m_nLinkedObjectID;
		private long m_nLinkedObjectTypeID;
		private IObject m_owner;
		private IObject m_linkedObject;

		#endregion Fields
	

		#region Properties
		

		#region Serialize Fields

		[RSavedProperty("t22pcod", "p_nPCOD", DeleteName = "p_nPCOD")]
		public decimal OwnerID
		{
			// CheckLoad runs before every read here and in the other three ID getters.
			get { CheckLoad(); return m_nOwnerID; }
			set { m_nOwnerID = value; }
		}

		[RSavedProperty("t22pbst", "p_nPBST", DeleteName = "p_nPBST")]
		public long OwnerTypeID
		{
			get { CheckLoad(); return m_nOwnerTypeID; }
			set { m_nOwnerTypeID = value; }
		}

		[RSavedProperty("t22scod", "p_nSCOD", DeleteName = "p_nSCOD")]
		public decimal LinkedObjectID
		{
			get { CheckLoad(); return m_nLinkedObjectID; }
			set { m_nLinkedObjectID = value; }
		}

		[RSavedProperty("t22sbst", "p_nSBST", DeleteName = "p_nSBST")]
		public long LinkedObjectTypeID
		{
			get { CheckLoad(); return m_nLinkedObjectTypeID; }
			set { m_nLinkedObjectTypeID = value; }
		}

		#endregion Serialize Fields

		public IObject Owner
		{
			get
			{
				if (m_owner == null)
				{
					// The lookup reads OwnerID and OwnerTypeID, so those must be set or loadable.
					// The fetched object stays cached on later reads.
					m_owner = RBusinessObjectFactory.Current.GetObject(OwnerID, OwnerTypeID);
				}
				return m_owner;
			}
			set
			{
				m_owner = value;
				// Assigning null throws, because ID is read from the new value right after it is
				// stored.
				OwnerID = m_owner.ID;
				OwnerTypeID = m_owner.TypeID;
			}
		}

		public IObject LinkedObject
		{
			get
			{
				if (m_linkedObject == null)
				{
					// Like Owner, this reads through the properties so CheckLoad runs first.
					m_linkedObject = RBusinessObjectFactory.Current.GetObject(LinkedObjectID, LinkedObjectTypeID);
				}
				return m_linkedObject;
			}
			set
			{
				m_linkedObject = value;
				LinkedObjectID = m_linkedObject.ID;
				LinkedObjectTypeID = m_linkedObject.TypeID;
			}
		}

		#endregion Properties


		#region Constructors

		public RObjectAccessRight()
			: base()
		{
		}

		public RObjectAccessRight(RUserRole Role)
			: base()
		{
		}
		
		public RObjectAccessRight(bool bNew)
			: this()
		{
			// New is bound to the p_nNew save parameter by the class-level attribute.
			New = bNew;
		}

		public RObjectAccessRight(decimal ownerID, long ownerTypeID, decimal linkedObjectID, long linkedObjectTypeID)
			: this()
		{
			m_nOwnerID = ownerID;
			m_nOwnerTypeID = ownerTypeID;
			m_nLinkedObjectID = linkedObjectID;
			m_nLinkedObjectTypeID = linkedObjectTypeID;
			// The fields are written without the setters, and _IsLoad is set so the object counts
			// as already loaded.
			_IsLoad = true;
		}

		#endregion Constructors
	}
}
