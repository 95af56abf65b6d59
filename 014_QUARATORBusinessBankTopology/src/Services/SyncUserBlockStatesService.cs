/*
 * Runs REGSUBJ.SyncUserBlockStates, passing a user ID as p_nEMID. The parameterless constructor
 * leaves that nullable ID null, while the other two set it from a user or from a raw ID.
 */
namespace QUARATOR.Business.BankTopology.Services
{
    using QUARATOR.Business.Core;
    using QUARATOR.Common;

    [RServiceName("REGSUBJ.SyncUserBlockStates", AutoAddErrorParam=false)]
    public class SyncUserBlockStatesService : RExecServiceAdapter
    {
        public SyncUserBlockStatesService(IUser user): base(){
            this.UserID = user.ID;
        }
        public SyncUserBlockStatesService(decimal userID)
            : base()
        {
            this.UserID = userID;
        }

        public SyncUserBlockStatesService()
            : base()
        {
        }
        
        [RServiceProperty("p_nEMID")]
        private decimal? UserID
        {
            get;
            set;
        }
    }
}
