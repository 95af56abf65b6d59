using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager;

namespace QUARATOR.Business
{
    /// <summary>
    /// Finds typical operations and phases through the type manager's own caches.
    /// </summary>
    public class TypicalObjectsManager : ITypicalObjectsManager
    {
        public ITypicalOperation GetTypicalOperation(long optp)
        {
            return RTypicalOperation.GetOperation(optp);
        }

        /// <summary>
        /// Throws RTypicalOperationNotFoundException when the system name is not known.
        /// </summary>
        public ITypicalOperation GetTypicalOperation(TypicalOperationSystemName systemName)
        {
            return RTypicalOperation.GetOperation(systemName);
        }

        public ITypicalPhase GetTypicalPhase(long typicalPhaseID)
        {
            return RTypicalPhase.GetTypicalPhase(typicalPhaseID);
        }
    }
}
