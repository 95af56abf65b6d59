/*
 * Runs a phase body inside the Gupta host and waits for it to finish. OnStarting subscribes to the
 * environment event manager, then sends the host's MDI window a message whose LParam points to an
 * ANSI copy of an ExecuteOperDocRq XML request. Process then sleeps in 100 ms steps until OnEvent
 * sees an event for the tracked operation document that reports it stopped. OnEvent then sets
 * m_Terminate. OnTerminating removes the handler. Subscribing before the send means an event
 * raised while the message is handled is not missed.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.GuptaInterop;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Protocol.Core;
using QUARATOR.WindowsAPI;

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// класс активности запуска обработчика операций из Гупты
    /// </summary>
    class RGuptaOperationEngineLightActivity : RLongActionActivity
    {
        public RGuptaOperationEngineLightActivity(long operationID, long operationDocumentID, int phid, bool isRollback)
        {
            this.OperationID = operationID;
            this.OperationDocumentID = operationDocumentID;
            this.PHID = phid;
            this.IsRollback = isRollback;
        }

        public long OperationID
        {
            get;
            private set;
        }

        public int PHID
        {
            get;
            private set;
        }

        public long OperationDocumentID
        {
            get;
            private set;
        }

        public bool IsRollback
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the subscribed delegate so the same instance can be removed later. OnTerminating
        /// swaps it to null atomically, so a repeated termination does not unsubscribe twice.
        /// </summary>
        private OnEventHandler m_OnEvent = null;

        protected override void OnStarting(IActivityParameters parameters)
        {
            base.OnStarting(parameters);

            this.m_OnEvent = new OnEventHandler(this.OnEvent);
            REnvironment.Current.EventManager.OnEvent += this.m_OnEvent;

            string xmlMessage = "<?xml version=\"1.0\" encoding=\"windows-1251\"?>";
            // The rollback flag is written as "yes" or "no". For operation 12, document 345, phase
            // 2 and rollback, the element reads operation="12" SEID="345" PHID="2" rollback="yes".
            xmlMessage += string.Format("\n<ExecuteOperDocRq operation=\"{0}\" SEID=\"{1}\" PHID=\"{2}\" rollback=\"{3}\"></ExecuteOperDocRq>",
                this.OperationID, this.OperationDocumentID, this.PHID, this.IsRollback?"yes":"no");

            System.Windows.Forms.Message m = new System.Windows.Forms.Message();
            m.Msg = 34359;
            m.HWnd = GuptaInteropHelper.GuptaMDI;
            // The string is marshalled as ANSI to match the windows-1251 declaration. The
            // unmanaged buffer is released in finally after the send returns, even if sending or
            // logging throws.
            m.LParam = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(xmlMessage);
            try
            {
                NativeMethods.SendMessage(ref m);
                if (RProtocolManager.Current.DebugMode)
                {
                    string logMessage = this.ToString() + ": Посылка XML-сообщения главному окну RWS.EXE\n" + xmlMessage + "\n";
                    RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Prompt, logMessage);
                }
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(m.LParam);
            }
        }

        protected override bool CanTerminateOnTerminateChildActivity(IActivity activity)
        {
            // Returns false for every child, whatever its state.
            return false;
        }

        protected override void OnTerminating()
        {
            OnEventHandler onEvent = System.Threading.Interlocked.Exchange(ref this.m_OnEvent, null);
            if (onEvent != null)
            {
                REnvironment.Current.EventManager.OnEvent -= onEvent;
            }
            base.OnTerminating();
        }

        /// <summary>
        /// Set only by OnEvent. Process keeps the activity running until it becomes true.
        /// </summary>
        private bool m_Terminate = false;
        protected override void Process(IActivityParameters parameters)
        {
            while (!m_Terminate)
            {
                System.Threading.Thread.Sleep(100);
            }
        }

        private void OnEvent(IEvent e)
        {
            // Once stopped, the activity ignores further events.
            bool stopped = this.m_Terminate;
            if (e.ObjectType == RObjectStandardTypes.OperationDocument && !stopped)
            {
                foreach (IEventObject obj in e.Objects)
                {
                    if (obj.ObjectID == this.OperationDocumentID)
                    {
                        IOperationDocumentEvent stopEvent = e as IOperationDocumentEvent;
                        if (stopEvent != null)
                        {
                            // Events that do not implement IOperationDocumentEvent are only logged
                            // and never end the wait.
                            stopped = stopEvent.Stopped;
                        }
                        string logMessage = String.Format("{0}: Получено новое событие по отслеживаемому операционному документу: {1}",
                            this, Convert.ToInt64(this.OperationDocumentID));
                        RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Prompt, logMessage);
                        if (stopped)
                        {
                            m_Terminate = stopped;
                        }

                    }
                }
            }
        }
    }
}
