/*
 * Runs INITSUBJ.rightsChanged for one user, role or workstation, each constructor passing that
 * object's ID as the eoid parameter. The three overloads differ only in where the ID comes from.
 */
namespace QUARATOR.Business.BankTopology.Services
{
    using QUARATOR.Business.Core;
    using QUARATOR.Common;

    [RServiceName("INITSUBJ.rightsChanged", AutoAddErrorParam=false)]
    public class UserRightsChangedService : RExecServiceAdapter
    {
        public UserRightsChangedService(IUser user)
            : base()
        {
            UserID = user.ID;
        }
        public UserRightsChangedService(IUserRole role)
            : base()
        {
            UserID = role.ID;
        }
        public UserRightsChangedService(IWorkstation workstation)
            : base()
        {
            UserID = workstation.ID;
        }

        [RServiceProperty("eoid")]
        private decimal UserID
        {
            get;
            set;
        }
    }
}
