using QUARATOR.Activity.Core;

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// Engine activity that hands an operation to the host program; the phases the host starts are
    /// placed under the activity of their operation.
    /// </summary>
    public interface IGuptaOperationEngineActivity : IActivity
    {
        /// <summary>
        /// Identifier of the operation
        /// </summary>
        long OperationID { get; }
    }
}
