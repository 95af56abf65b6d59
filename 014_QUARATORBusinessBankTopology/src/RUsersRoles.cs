/*
 * Reads the IUserRole entries for one department through REGSUBJ.GetAllRoles. It passes the
 * department ID, a hierarchy direction and a fixed state of 1 as p_nOWID, p_nODIR and p_nSCDE.
 */
namespace QUARATOR.Business.BankTopology
{
    using QUARATOR.Business.Core;
    using QUARATOR.Common;
    
    
    [RReadCollection("REGSUBJ.GetAllRoles", ColID="T25EMID", ThisOnly = true)]
    public class RUsersRoles : 
        RObjectCollection<IUserRole>
    {
        private IDepartment m_department = null;

        [RNonServiceProperty]
        public IDepartment Department
        {
            get
            {
                return this.m_department;
            }
            set
            {
                this.m_department = value;
            }
        }

        [RServiceProperty("p_nOWID")]
        private decimal DepartmentID
        {
            get
            {
                // Department must be set before DepartmentID is read; otherwise an
                // RGeneralException is thrown instead of a null dereference.
                if (this.m_department == null)
                {
                    throw new RGeneralException("Не задано подразделение для начитки операционистов");
                }
                return this.m_department.ID;
            }
        }

        [RNonServiceProperty]
        public DepartmentHierarchyDirection HierarchyDirection
        {
            get
            {
                // The direction is kept as a decimal for the service. ListUp round-trips as -1m,
                // and an unset value of 0 reads back as EntireList.
                return (DepartmentHierarchyDirection)this.HierarchyDirectionInner;
            }
            set
            {
                this.HierarchyDirectionInner = (decimal)value;
            }
        }

        [RServiceProperty("p_nODIR")]
        private decimal HierarchyDirectionInner
        {
            get;
            set;
        }

        [RServiceProperty("p_nSCDE")]
        private decimal UserState
        {
            get
            {
                return 1;
            }
        }


        public RUsersRoles()
        {
            
        }

    }
}
