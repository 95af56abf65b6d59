using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// Activity that runs one phase of a bank operation within the script state the engine hands it.
    /// </summary>
    public interface IPhaseActivity : IActivity
    {
        /// <summary>
        /// Script state of the operation the phase belongs to
        /// </summary>
        IScriptState ScriptState { get; }
    }
}
