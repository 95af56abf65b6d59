using QUARATOR.Activity.Core;

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// Phase that monitors the operation documents; it receives its parameters ready-made, so
    /// RBaseActivity does not build them from the phase parameters.
    /// </summary>
    public interface IOperationDocumentsMonitorActivity : IActivity
    {
    }
}
