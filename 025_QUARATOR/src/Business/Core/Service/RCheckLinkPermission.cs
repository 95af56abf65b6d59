/*
 * Describes a link permission check: callers fill the typical link, link pair, owner ID and owner
 * type properties, and the service's numeric return value is mapped to a result.
 */
using System.Data;

using QUARATOR.Common;

namespace QUARATOR.Business.Core.Service
{
	[RServiceName("OBJECT_LINK.CHECK_FORBID", AutoAddErrorParam = false)]
	public class RCheckLinkPermission : RExecServiceAdapter
	{	
        [RServiceProperty("LTYP")]
        public decimal TypicalLinkID { get; set; }

		[RServiceProperty("LINKDEF")]
		public decimal TypicalLinkPairID { get; set; }

        [RServiceProperty("OWNR")]
        public decimal OwnerID { get; set; }

        [RServiceProperty("OWST")]
        public decimal OwnerTypeID { get; set; }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Float)]
        private decimal? innerResult { get; set; }

        [RNonServiceProperty]
        public RCheckLinkPermissionResult Result
        {
            get {
                // With no return value the result is CheckLinkError; 0 gives Forbid, and any other
                // number, such as 1 or -1, gives Allow.
                if (innerResult != null)
                {
                    return innerResult.Value == 0 ? RCheckLinkPermissionResult.Forbid : RCheckLinkPermissionResult.Allow;
                }
                else
                {
                    return RCheckLinkPermissionResult.CheckLinkError;
                }
            }
        }
	}

}
