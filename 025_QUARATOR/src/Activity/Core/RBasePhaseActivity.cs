/*
 * Base for visual phase activities that carry an IScriptState. The constructor logs a missing
 * state or a UI-less run, and raises the protocol's phase debug count when logging is on.
 * OnTerminating lowers the count under the same check, so the two calls pair up per instance.
 * BeforeTerminate turns the state's error collection into the activity result, and the
 * user-defined view is taken from the state.
 */
using System.Windows;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Protocol.Core;
using QUARATOR.View.Core;
namespace QUARATOR.Activity.Core
{
    public abstract class RBasePhaseActivity : RBaseEditableVisualActivity, IPhaseActivity
    {

        /// <summary>
        /// May be null; every member below checks it before use.
        /// </summary>
        private QUARATOR.Core.OperationEngine.IScriptState m_ScriptState;


        public IScriptState ScriptState
        {
            get
            {
                return m_ScriptState;
            }
            // Subclasses can replace the state. OnTerminating and BeforeTerminate read whichever
            // state is current at that time.
            protected set
            {
                m_ScriptState = value;
            }
        }
            #region Constructors

        public RBasePhaseActivity(IScriptState scriptState)
            : base()
        {

            m_ScriptState = scriptState;

            // A missing state is only logged as information, not rejected.
            if (scriptState == null)
            {
                RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Information, "Activity: " + this.ToString() + " - не передан ScriptState");
            }
            else
            {
                if (scriptState.IsHideUserInterface)
                {
                    RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Warning, "Activity: " + this.ToString() + " запущена в безинтерфейсном режиме");
                }

                if (scriptState.Logging)
                {
                    // Counting happens only when the protocol manager is an RBaseProtocol;
                    // otherwise it is skipped.
                    RBaseProtocol protocol = RProtocolManager.Current as RBaseProtocol;
                    if (null != protocol)
                    {
                        protocol.IncrementPhaseDebugCount();
                    }
                }
            }
        }

        #endregion Constructors

            #region Overrides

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
        /// Without a state the result is Cancel. Otherwise the activity's own exception, if any, is
        /// added to the errors and warnings are removed. If any entry remains, the result carries
        /// that exception, or Cancel when there is none; otherwise the result is Ok. Example: no
        /// exception and only one warning leaves Count 0, so the result is Ok.
        /// </summary>
        protected override void BeforeTerminate()
        {
            
            IActivityResult activityResult = RActivityResult.Cancel;

            IScriptState scriptState = this.m_ScriptState;

            if (scriptState != null)
            {
                IActivityResult result = this.GetResult();

                if (result != null && result.ActivityException != null)
                {
                    scriptState.ErrorCollection.AddRange(new RErrorCollection(result.ActivityException));
                }
    
                // Warnings are dropped before counting so that warnings alone never fail the
                // phase.
                scriptState.ErrorCollection.RemoveWarnings();

                if (scriptState.ErrorCollection.Count > 0)
                {
                    
                    if (result != null && result.ActivityException != null)
                    {

                        activityResult = new RActivityResult(result.ActivityException);

                    }
                    else
                    {
                        activityResult = new RActivityResult(ActivityResultStatus.Cancel);
                    }
                }
                else
                {
                    activityResult = RActivityResult.Ok;
                }

            }
            

           

            this.SetResult(activityResult);
            
        }


        /// <summary>
        /// Sealed, so subclasses take the view only from the script state; without a state there is
        /// no view.
        /// </summary>
        protected sealed override IView OnGetUserDefinedView()
        {
            if (this.ScriptState == null)
            {
                return null;
            }

            return this.ScriptState.UserDefinedView;
        }
        #endregion Overrides

    }
}
