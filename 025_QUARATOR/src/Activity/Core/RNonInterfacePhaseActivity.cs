/*
 * Base for phase activities built on RLongActionActivity whose IScriptState is fixed at
 * construction. It logs a missing state. When logging is on, it pairs a phase debug count
 * increment in the constructor with a decrement in OnTerminating. BeforeTerminate sets the result
 * from the state's errors. Unlike RBasePhaseActivity, the result ignores GetResult's exception and
 * leaves warnings in the collection.
 */
using System;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Protocol.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Activity.Core
{
    public abstract class RNonInterfacePhaseActivity : RLongActionActivity, INonInterfacePhaseActivity
    {

        private IScriptState m_ScriptState;
        private Boolean m_bVisible = false;

        public RNonInterfacePhaseActivity(IScriptState scriptState) 
            : base()
        {
            if(scriptState == null)
            {
                RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Information, "Activity: " + this.ToString() + " - не передан ScriptState");
            }
        
            m_ScriptState = scriptState;


            // The field defaults to false, but every instance starts visible; subclasses can
            // change this through the protected setter.
            this.Visible = true;


            if (scriptState != null && scriptState.Logging)
            {
                RBaseProtocol protocol = RProtocolManager.Current as RBaseProtocol;
                if (null != protocol)
                {
                    protocol.IncrementPhaseDebugCount();
                }
            }

        }

        public Boolean Visible
        {
            get
            {
                return m_bVisible;
            }
            protected set
            {
                m_bVisible = value;
            }
        }

        /// <summary>
        /// Read-only, so the state checked in OnTerminating is the same one seen by the
        /// constructor.
        /// </summary>
        public IScriptState ScriptState
        {
            get
            {
                return m_ScriptState;
            }
        }

        protected override void OnTerminating()
        {
          
            IScriptState scriptState = this.m_ScriptState;

            if (scriptState != null && scriptState.Logging)
            {
                RBaseProtocol protocol = RProtocolManager.Current as RBaseProtocol;

                if (protocol != null)
                {
                    protocol.DecrementPhaseDebugCount();
                }
            }

            base.OnTerminating();

        }

        /// <summary>
        /// Without a state the result is Cancel. Otherwise the result is Cancel when
        /// GetOnlyErrorsCollection has any entries, else Ok. Example: a collection holding only
        /// warnings gives Count 0 there, so the result is Ok.
        /// </summary>
        protected override  void BeforeTerminate()
        {
            IActivityResult activityResult = RActivityResult.Cancel;

            if (m_ScriptState != null)
            {

                if (m_ScriptState.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
                {
                    activityResult = new RActivityResult(ActivityResultStatus.Cancel);
                }
                else
                {
                    activityResult = RActivityResult.Ok;
                }
            }


            this.SetResult(activityResult);
        }
    }
}
