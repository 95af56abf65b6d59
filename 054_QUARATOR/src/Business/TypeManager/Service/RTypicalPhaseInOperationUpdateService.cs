/*
 * Calls the update procedure with exactly the parameters inherited from the insert service.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Service
{
    [RServiceNameAttribute("TYPICAL_OPERATION.DescriptionPhaseInOp_Update", AutoAddErrorParam = true)]
    internal class RTypicalPhaseInOperationUpdateService : RTypicalPhaseInOperationInsertService
    {
    }

}
