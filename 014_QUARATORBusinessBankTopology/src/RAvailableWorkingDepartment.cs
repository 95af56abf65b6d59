/*
 * Links an owner object to a department it may work in, holding only three numeric keys: the
 * owner's ID, the owner's type ID and the department ID. The Owner and Department properties
 * resolve those keys through RBusinessObjectFactory.Current on each read and keep only the keys on
 * write. The attributes on the class and on the private key properties map the keys to the columns
 * and parameters of the REGSUBJ save and delete procedures, and the New flag goes to save as
 * p_nNew.
 */
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
	/// <summary>
	/// Назначение: Подразделения, в которых работник может работать.
	/// </summary>
	[RSavedProcedure("REGSUBJ.AvailableDepartment_Save", AutoAddErrorParam = true, CallLoad=false)]
	[RDeleteProcedure("REGSUBJ.AvailableDepartment_Delete", AutoAddErrorParam = false)]
	[RSavedClassProperty("", "p_nNew", "New")]
	internal class RAvailableWorkingDepartment : RBaseObject
	{
		private decimal m_nOwnerID;

		private long m_nOwnerTypeID;

		private decimal m_nDepartmentID;
	
		public RAvailableWorkingDepartment()
			: base()
		{
		}

		public RAvailableWorkingDepartment(decimal ownerID, long ownerTypeID, decimal departmentID)
		{
			OwnerID = ownerID;
			OwnerTypeID = ownerTypeID;
			DepartmentID = departmentID;
		}

        /// <summary>
        /// Объект, которому назначаются подразделения.
        /// </summary>
        public IObject Owner
        {
            // Each read asks the factory again by ID and type ID; nothing is cached, so a changed
            // key is seen at once.
            get { return RBusinessObjectFactory.Current.GetObject(OwnerID, OwnerTypeID); }
            // Both keys are copied from the given object, so a null value fails on the ID read.
            set { OwnerID = value.ID; OwnerTypeID = value.TypeID; }
        }
        /// <summary>
        /// Подразделение.
        /// </summary>
        public IDepartment Department
        {
            // The as cast yields null when the factory returns an object that is not an
            // IDepartment.
            get { return RBusinessObjectFactory.Current.GetObject(DepartmentID, typeof(IDepartment)) as IDepartment; }
            set { DepartmentID = value.ID; }
        }
		/// <summary>
		/// Код объекта, которому назначается подразделение.
		/// </summary>
		[RSavedProperty("t26emid", "p_nEMID", DeleteName="p_nEMID")]
		private decimal OwnerID
        {
            get { return m_nOwnerID; }
            set { m_nOwnerID = value; }
        }

		/// <summary>
		/// Код вида объекта, которому назначается подразделение.
		/// </summary>
		[RSavedProperty("t26mbst", "p_nMBST", DeleteName="p_nMBST")]
		private long OwnerTypeID
        {
            get { return m_nOwnerTypeID; }
            set { m_nOwnerTypeID = value; }
        }

		/// <summary>
		/// Код подразделения.
		/// </summary>
		[RSavedProperty("t26owid", "p_nOWID", DeleteName="p_nOWID")]
		private decimal DepartmentID
        {
            get { return m_nDepartmentID; }
            set { m_nDepartmentID = value; }
        }
	}
}
