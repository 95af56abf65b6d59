/*
 * Reads the access-right entries that own a given role through REGSUBJ.GetRoleOwners. It passes
 * the role's ID as p_nRoleID and a fixed owner type as p_nOwnerMBST.
 */
namespace QUARATOR.Business.BankTopology
{
    using QUARATOR.Common;
    using QUARATOR.Business.Core;
    
    [RReadCollection("REGSUBJ.GetRoleOwners", AutoAddErrorParam=false, Method= RReadMethod.Logger)]
    internal class RRoleOwners : 
        RBaseObjectCollection<RObjectAccessRight>
    {
        private IUserRole m_Role = null;



        public RRoleOwners(IUserRole role)
            : base()
        {

            m_Role = role;
        }

        [RNonServiceProperty]
        public IUserRole Role
        {
            get
            {
                return m_Role;
            }
            set
            {
                m_Role = value;
            }
        }

        [RServiceProperty("p_nRoleID")]
        private decimal RoleID
        {
            get
            {
                // Reads through Role, so a null role makes this getter throw
                // NullReferenceException.
                return this.Role.ID;
            }
        }

        
        [RServiceProperty("p_nOwnerMBST")]
        private decimal OwnerTypeID
        {
            get
            {
                // The same value for every instance, whatever role is set.
                return 110;
            }
        }
    }
}
