/*
 * Phase screen model that also exposes its script state, read-only.
 */
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.ViewModel.OperationEngine
{
    public interface IPhaseViewModel : IViewModel
    {
        IScriptState ScriptState { get; }
    }
}
