/*
 * Asks the database whether a user may set and whether they may cancel a given block type, in one
 * call to the named procedure. The block type and user IDs are passed as inputs, and two numeric
 * output flags come back and are exposed as booleans.
 */
using QUARATOR.Business.BankTopology;
using QUARATOR.Card;
using QUARATOR.Common;

namespace QUARATOR.Business.Card.Services
{
    [RServiceName("RCARD_NET.BlockReq_CheckUserAccessType", AutoAddErrorParam = false)]
    internal class RCheckUserAccessBlockTypeService : RExecServiceAdapter
    {
        public RCheckUserAccessBlockTypeService(RCardBlockType blockType
                                               ,IUser user)
        {
            BlockType = blockType;
            User = user;
        }

        [RNonServiceProperty]
        public RCardBlockType BlockType { get; set; }
        [RServiceProperty("p_nBlockType")]
        private decimal? BlockTypeID { get { return BlockType.ID; } }

        [RNonServiceProperty]
        public QUARATOR.Business.BankTopology.IUser User { get; set; }
        [RServiceProperty("p_nUserID")]
        private decimal? UserID { get { return User.ID; } }

        /// <summary>
        /// The output flags are nullable numbers. Only a value of exactly 1 counts as permission,
        /// so null or any other number reads as false.
        /// </summary>
        [RServiceProperty("p_nCanSet", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        private decimal? CanSetFlag { get; set; }
        [RNonServiceProperty]
        public bool CanSet
        {
            get { return CanSetFlag == 1; }
        }
        [RServiceProperty("p_nCanCancel", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        private decimal? CanCancelFlag { get; set; }
        [RNonServiceProperty]
        public bool CanCancel 
        {
            get { return CanCancelFlag == 1; }
        }
    }
}
