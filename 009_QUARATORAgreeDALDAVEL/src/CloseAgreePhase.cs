/*
 * Long-running phase with no parameters that only hands the names AGREE.CLOSE_AGREE_PHASE and
 * CLOSEAGREE to LongPhase.
 */
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL
{
    public sealed class CloseAgreePhase : LongPhase
    {
        public CloseAgreePhase(IScriptState scriptState)
            : base(scriptState, "AGREE.CLOSE_AGREE_PHASE", "CLOSEAGREE")
        {

        }
    }
}
