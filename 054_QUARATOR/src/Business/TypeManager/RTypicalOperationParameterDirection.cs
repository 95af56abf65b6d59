/*
 * Combinable direction flags for typical-operation parameters (Input | Output = 0x3), plus fixed
 * codes for where a phase in an operation may be executed.
 */
using System;

namespace QUARATOR.Business.TypeManager
{
	[Flags]
	public enum RTypicalOperationParameterDirection
	{
		Unknown	= 0x0,
		Input	= 0x1, // входные
		Output	= 0x2, // выходные
		Result	= 0x4,	// результирующие
	}

    public enum TypicalPhaseInOperationExecutionPlaces
    {
        /// <summary>
        /// The negative codes name user groups, while OperationStartedUser is 0.
        /// </summary>
        AnyUser = -1,
        AnyBankUser = -130,
        AnyBranchUser = -131,
        AnyDepartmentUser = -132,
        AnyDivisionUser = -133,
        PreviousPhaseExecutedUser = -2,
        OperationStartedUser = 0,
    }
}
