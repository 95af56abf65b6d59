/*
 * Describes the call that deletes all phases of one typical operation; it passes only the
 * operation ID and adds no error parameter automatically.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Service
{
	[RServiceName("TYPICAL_OPERATION.DescriptionPhaseInOp_DeleteAll", AutoAddErrorParam = false)]
    internal class RTypicalPhaseInOperationDeleteAllService : RExecServiceAdapter
    {
        [RServiceProperty("p_nOPTP",
            Direction = ParameterDirection.Input,
            OutDbType = DbParameterType.Decimal)]
        public decimal TypicalOperationID { get; set; }

		public RTypicalPhaseInOperationDeleteAllService()
		{			
		}
    }
}
