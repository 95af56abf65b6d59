/*
 * Monitors the execution of one bank operation. The constructor loads the operation into an
 * RBankOperationMonitor. Initialisation refreshes that monitor and registers for operation events,
 * after which each bank operation event refreshes only the related child monitors. The view's
 * selection holds either a phase monitor or an operation monitor, with flags telling which.
 */
using System;
using System.Linq.Expressions;
using QUARATOR.BankOperation;
using QUARATOR.Interfaces;
using QUARATOR.Activity.Core;
using QUARATOR.View;
using System.Windows;
using QUARATOR.Controls;
using QUARATOR.ViewModel.BankOperation;
using System.Collections.Generic;

namespace QUARATOR.ViewModel.OperationEngine
{
    internal class ROperationMonitorViewModel : QUARATOR.ViewModel.Core.RBasePhaseViewModel
    {
        
        public ROperationMonitorViewModel(IActivity activity, long operationID)
            : base(activity)
        {
            QUARATOR.Business.BankOperation.IBankOperation operation = RBankOperation.GetOperation(operationID);
            m_BankOperationMonitor = new RBankOperationMonitor(operation);
            Title = String.Format("Монитор выполнения операции {0}", operationID);

        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The refresh comes before registering for events, so updates arrive only after the
            // initial load.
            BankOperationMonitor.Refresh(false);
            base.RegisterOperationEventHandler();
        }

        protected override void OnEvent(QUARATOR.Core.Event.IEvent e)
        {
            base.OnEvent(e);
            // Events for other object types, or events that arrive after the view has closed, are
            // ignored.
            if (e.ObjectType == QUARATOR.Core.RObjectStandardTypes.BankOperation && !IsClosed)
            {
                foreach (QUARATOR.Core.Event.IEventObject eventObject in e.Objects)
                {
                    {
                        Decimal opID = (Decimal)eventObject.ObjectID;
                        Decimal parentOpID = (Decimal)eventObject.ParentObjectID;
                        IList<RBankOperationMonitor> ops = null;
                        // Only reading the child list happens under SyncObject; the refreshes
                        // below iterate the returned list outside the lock.
                        lock (SyncObject)
                        {
                            ops = BankOperationMonitor.AllChildOperations;
                        }
                        foreach (RBankOperationMonitor op in ops)
                        {
                            // A monitor is refreshed when it is the event's operation, the event's
                            // parent, or a child of the event's operation. For example, an event
                            // on 7 with parent 3 refreshes monitors 7 and 3 and every monitor
                            // whose parent is 7.
                            if (op.OperationID != opID && op.OperationID != parentOpID && op.ParentOperationID != opID)
                            {
                                continue;
                            }
                            op.Refresh(false);

                        }
                    }

                }
            }
        }


        #region Свойства
        public List<RBankOperationMonitor> BankOperationMonitors
        {
            get
            {
                // Wraps the single root monitor in a new list on each read, giving a one-item
                // collection for controls that bind to a list.
                return new List<RBankOperationMonitor>() { BankOperationMonitor };
            }
        }
        public RBankOperationMonitor BankOperationMonitor
        {
            get { return m_BankOperationMonitor; }
        }

        private RBankOperationMonitor m_BankOperationMonitor;

        public object SelectedObject
        {
            get
            {
                return m_SelectedPhase;
            }
            set
            {
                // Anything other than a phase or operation monitor clears the selection. All three
                // dependent properties are raised together so the flags stay in step with
                // SelectedObject.
                if (value is OperationPhaseMonitor || value is RBankOperationMonitor)
                {
                    m_SelectedPhase = value;
                }
                else
                {
                    m_SelectedPhase = null;
                }
                RaisePropertyChanged(() => IsPhaseSelected);
                RaisePropertyChanged(() => IsOperationSelected);
                RaisePropertyChanged(() => SelectedObject);
            }
        }

        public bool IsPhaseSelected
        {
            get
            {
               
                return m_SelectedPhase is OperationPhaseMonitor;
            }
        }
        
        public bool IsOperationSelected
        {
            get
            {

                return m_SelectedPhase is RBankOperationMonitor;
            }
        }
       
        private object m_SelectedPhase;

        #endregion
    }


}
