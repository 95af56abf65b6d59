/*
 * Runs the service named INITSUBJ.initT03 for one subject ID, passed as emidRole, with an optional
 * type value passed as fadm. Every constructor funnels into the decimal one. The role and user
 * overloads also copy PositionID into UserType, while the workstation overload leaves it at 0.
 */
namespace QUARATOR.Business.BankTopology.Services
{
    using QUARATOR.Business.Core;
    using QUARATOR.Common;

    [RServiceName("INITSUBJ.initT03", AutoAddErrorParam=false)]
    public class InitRolesInclusionTableService : RExecServiceAdapter
    {
        public InitRolesInclusionTableService(decimal nUserID)
            : base()
        {
            this.UserID = nUserID;
        }

        public InitRolesInclusionTableService(IUserRole userRole)
            : this(userRole.ID)
        {
            UserType = userRole.PositionID;
        }

        public InitRolesInclusionTableService(IWorkstation workstation)
            : this(workstation.ID)
        { 
        }

        public InitRolesInclusionTableService(IUser user)
            : this(user.ID)
        {
            UserType = user.PositionID;
        }

        [RServiceProperty("emidRole")]
        private decimal UserID
        {
            get;
            set;
        }
        [RServiceProperty("fadm")]
        private decimal UserType
        {
            get;
            set;
        }
    }
}
