/*
 * Describes the call that removes one phase from a typical operation, identified by the operation
 * ID and the phase's number within it.
 */
using System;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Service
{
    /// <summary>
    /// The insert service derives from this class and reuses both parameters.
    /// </summary>
    [RServiceName("TYPICAL_OPERATION.DescriptionPhaseInOp_Delete", AutoAddErrorParam = true)]
    internal class RTypicalPhaseInOperationDeleteService : RExecServiceAdapter
    {
        /// <summary>
        /// Индентификатор Операции
        /// </summary>
        [RServiceProperty("p_operationId",
                                  Direction = ParameterDirection.Input,
                                  OutDbType = DbParameterType.Decimal)]
        public decimal TypicalOperationID { get; set; }

        /// <summary>
        /// Индентификатор фазы в операции
        /// </summary>
        [RServiceProperty("p_phaseInOperationId",
                                  Direction = ParameterDirection.Input,
                                  OutDbType = DbParameterType.Int32)]
        public int PhaseNumber { get; set; }

    }
}
