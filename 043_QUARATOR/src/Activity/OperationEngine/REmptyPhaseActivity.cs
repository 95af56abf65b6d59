/*
 * Does no work as a phase: it holds the script state it was given and terminates itself as soon as
 * it is finally started, so the phase still goes through a normal start and end.
 */
using System;

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Interfaces;

using QUARATOR.Activity.Core;

using QUARATOR.Protocol.Core;

namespace QUARATOR.Activity.OperationEngine
{
    internal class REmptyPhaseActivity: RBaseActivity, IPhaseActivity
    {
        public IScriptState ScriptState
        {
            get
            {
                return m_ScriptState;
            }
        }
        private IScriptState m_ScriptState;

        public REmptyPhaseActivity(IScriptState scriptState)
        {
            // A null script state is rejected here, so ScriptState never returns null.
            if (scriptState == null) throw new ArgumentNullException("scriptState");
            m_ScriptState = scriptState;
        }

        protected override void OnFinallyStarted()
        {
            base.OnFinallyStarted();
            Terminate();
        }
    }
}
