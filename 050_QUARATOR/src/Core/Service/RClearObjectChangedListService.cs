/*
 * Calls OBJECT_HISTORY.ClearObjectChangedList with no bound parameters. The constructor only
 * rejects a null script state and keeps nothing from it.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;

namespace QUARATOR.Core.Service
{
    [RServiceName("OBJECT_HISTORY.ClearObjectChangedList", AutoAddErrorParam = false)]
    internal class RClearObjectChangedListService : RExecServiceAdapter
    {
        public RClearObjectChangedListService(IScriptState scriptState)
        {
            if (scriptState == null) throw new System.ArgumentNullException("scriptState");
        }
    }
}
