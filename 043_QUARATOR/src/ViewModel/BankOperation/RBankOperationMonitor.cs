/*
 * Presents one bank operation for a monitoring view, or a planned operation known only from its
 * typical operation, together with its phases and nested child operations. Phases are built lazily
 * from the typical operation's phase list. Each phase is wrapped in an OperationPhaseMonitor that
 * can hold child monitors of this class, which forms a tree that AllChildOperations flattens.
 * Refresh reloads the underlying operation under SyncObject, pushes the new state into phases that
 * were already built, and then raises change notifications. Rollback and delete availability are
 * derived from the operation state and the state of its current phase.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUARATOR.Core;
using QUARATOR.Utility;
using QUARATOR.BankOperation;
using QUARATOR.TypeManager;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Financial;

namespace QUARATOR.ViewModel.BankOperation
{
    internal class RBankOperationMonitor : MultiThreadCompatibleObject
    {
        /// <summary>
        /// Null for a planned operation; most values then fall back to null or an empty string.
        /// </summary>
        private RBankOperation m_BankOperation;
        private IBankOperation m_ParentOperation;
        private ITypicalOperation m_TypicalOperation;
        /// <summary>
        /// Captured at construction from an existing operation; OperationID prefers it over the
        /// live operation.
        /// </summary>
        private decimal? m_OperationID;

        /// <summary>
        /// Built on the first read of Phases and kept; Refresh updates its items but never rebuilds
        /// the collection.
        /// </summary>
        private ObservableCollection<OperationPhaseMonitor> m_Phases;

        /// <summary>
        /// Wraps an existing operation. bankOperation must be a non-null RBankOperation, since it
        /// is cast and dereferenced immediately.
        /// </summary>
        public RBankOperationMonitor(IBankOperation bankOperation)
        {
            m_BankOperation = (RBankOperation)bankOperation;
            m_OperationID = bankOperation.ID;
            m_ParentOperation = bankOperation.ParentBankOperation;
            m_TypicalOperation = m_BankOperation.TypicalOperation;
        }

        /// <summary>
        /// Planned-operation constructor, used when a phase predicts its child from a template;
        /// BankOperation and the stored ID stay null.
        /// </summary>
        internal RBankOperationMonitor(IBankOperation parentOperation, ITypicalOperation typicalOperation)
        {
            m_ParentOperation = parentOperation;
            m_TypicalOperation = typicalOperation;
        }

        public IBankOperation BankOperation
        {
            get { return m_BankOperation; }
        }

        public IBankOperation ParentOperation
        {
            get { return m_ParentOperation; }
        }

        public ITypicalOperation TypicalOperation
        {
            get { return m_TypicalOperation; }
        }

        public string OPTP
        {
            get
            {
                decimal id = TypicalOperation.ID;

                // Convert.ToInt64 drops the decimal form, so an ID of 12 prints as "12".
                return Convert.ToInt64(id).ToString();
            }
        }

        public bool IsCanExecuteRollback
        {
            get
            {
                // Rollback needs the operation in Lock or InRollback with its current phase failed
                // or locked. ErrorInRollback counts only when an earlier phase exists. For
                // example, Lock plus ErrorInRollback with PreviousOrderNumber 3 gives true; with
                // PreviousOrderNumber 0 it gives false here, and IsCanExecuteDelete gives true
                // instead.
                bool result = false;

                IBankOperation operation = BankOperation;

                // A planned operation built from the typical operation alone has no BankOperation,
                // so rollback is not available for it.
                if ((operation != null)
                    && ((operation.State == BankOperationState.Lock)
                    || (operation.State == BankOperationState.InRollback)))
                {
                    BankPhaseState phaseState = operation.CurrentPhase.State;

                    if ((phaseState == BankPhaseState.ErrorFixed)
                        || (phaseState == BankPhaseState.ErrorNotFixed)
                        || (phaseState == BankPhaseState.Locked))
                    {
                        result = true;
                    }
                    else if ((phaseState == BankPhaseState.ErrorInRollback)
                        && (operation.CurrentPhase.PreviousOrderNumber > 0))
                    {
                        result = true;
                    }
                }

                return result;
            }
        }

        public bool IsCanExecuteDelete
        {
            get
            {
                // Delete is offered only in Lock state, not InRollback, and only when rollback
                // failed at the first phase (PreviousOrderNumber 0); for ErrorInRollback this
                // makes it the counterpart of rollback.
                bool result = false;

                IBankOperation operation = BankOperation;

                if ((operation != null) && (operation.State == BankOperationState.Lock))
                {
                    BankPhaseState phaseState = operation.CurrentPhase.State;

                    if ((phaseState == BankPhaseState.ErrorInRollback)
                        && (operation.CurrentPhase.PreviousOrderNumber == 0))
                    {
                        result = true;
                    }
                }

                return result;
            }
        }

        public string TypicalOperationDocumentName
        {
            get
            {
                string typicalOperationDocument = string.Empty;

                ITypicalOperationDocument document = null;

                // The live operation's document takes precedence; the typical operation's document
                // is used only for a planned operation.
                if (BankOperation != null)
                {
                    document = BankOperation.TypicalOperationDocument;
                }
                else
                {
                    document = TypicalOperation.TypicalOperationDocument;
                }

                // A document ID of 0 counts as no document; otherwise ID 17 with name "Invoice"
                // gives "17, Invoice".
                if ((document != null) && (document.ID != 0))
                {
                    typicalOperationDocument = string.Format("{0}, {1}", Convert.ToInt64(document.ID), document.Name);
                }

                return typicalOperationDocument;
            }
        }

        public string EMID_NAME
        {
            get
            {
                // Unlike the phase monitor, this property returns an empty string rather than null
                // for a planned operation; the workplace and division properties below behave the
                // same.
                string employee = string.Empty;

                if (BankOperation != null)
                {
                    IUser user = BankOperation.User;

                    employee = string.Format("{0}", user.Name);
                }

                return employee;
            }
        }

        public string OFID_NAME
        {
            get
            {
                string workplace = string.Empty;

                if (BankOperation != null)
                {
                    IWorkstation workStation = BankOperation.WorkPlace;

                    workplace = string.Format("{0}", workStation.Name);
                }

                return workplace;
            }
        }

        public string OWID_NAME
        {
            get
            {
                string ownerDivision = string.Empty;

                if (BankOperation != null)
                {
                    IDepartment department = BankOperation.OwnerDivision;

                    ownerDivision = string.Format("{0}", department.Name);
                }

                return ownerDivision;
            }
        }

        public string Protocol
        {
            get
            {
                StringBuilder result = new StringBuilder();
                IBankOperation operation = BankOperation;

                // Lists the whole operation protocol in the same line format as the phase monitor,
                // without filtering by phase.
                if (operation != null)
                {
                    IOperationProtocol protocol = operation.Protocol;

                    if (protocol != null)
                    {
                        foreach (IOperationProtocolRecord record in protocol)
                        {
                            result.AppendLine(string.Format("{0}, {1}", record.RecordDate.ToString("dd.MM.yyyy HH:mm:ss"), record.Text));
                        }
                    }
                }

                return result.ToString();
            }
        }

        /// <summary>
        /// Список всех дочерних операций, включая вложенные.
        /// </summary>
        public IList<RBankOperationMonitor> AllChildOperations
        {
            get
            {
                // This monitor comes first, then each child's own flattened list, depth-first in
                // phase order. m_Phases is read directly instead of Phases, so if Phases has never
                // been read the result holds only this monitor and nested children are not
                // reached.
                List<RBankOperationMonitor> allChildOperations = new List<RBankOperationMonitor>();

                allChildOperations.Add(this);

                // список всех фаз операции
                ObservableCollection<OperationPhaseMonitor> phases = m_Phases;

                // у операции есть фазы
                if (phases != null)
                {
                    foreach (OperationPhaseMonitor operationPhase in phases)
                    {
                        // список дочерних операций фазы
                        ICollection<RBankOperationMonitor> childOperations = operationPhase.ChildOperations;

                        // у фазы есть дочерние операции
                        if (childOperations != null)
                        {
                            foreach (RBankOperationMonitor childOperation in childOperations)
                            {
                                // рекурсивно добавляем вложенные дочерние операции
                                allChildOperations.AddRange(childOperation.AllChildOperations);
                            }
                        }
                    }
                }

                return allChildOperations;
            }
        }

        /// <summary>
        /// Creates one phase monitor per template phase, in template order; the collection is empty
        /// when there is neither an operation nor a typical operation.
        /// </summary>
        private ObservableCollection<OperationPhaseMonitor> GetPhases()
        {
            ObservableCollection<OperationPhaseMonitor> operationPhases = new ObservableCollection<OperationPhaseMonitor>();

            IBankOperation operation = BankOperation;
            ITypicalOperation typicalOperation = TypicalOperation;

            // если есть банковская операция (значит она уже создана)
            if (operation != null)
            {
                // Child operations are loaded once and offered to every phase, and each phase
                // keeps only those whose parent phase number matches its own.
                IBankOperationCollection childOperations = operation.ChildOperations;

                // список фаз типовой операции 
                foreach (ITypicalPhaseInOperation operationPhase in typicalOperation.TypicalPhasesInOperation)
                {
                    OperationPhaseMonitor item = new OperationPhaseMonitor(operation, operationPhase);

                    // устанавливаем дочерние операции фазы
                    item.SetChildOperations(childOperations);

                    operationPhases.Add(item);
                }
            }
            else
            {
                // типовая операция (операция еще не создавалась)
                if (typicalOperation != null)
                {
                    foreach (ITypicalPhaseInOperation operationPhase in typicalOperation.TypicalPhasesInOperation)
                    {
                        // For a planned operation each phase predicts its child from its template
                        // parameters, so nested planned operations appear in the tree too.
                        OperationPhaseMonitor item = new OperationPhaseMonitor(operationPhase);

                        operationPhases.Add(item);
                    }
                }
            }

            return operationPhases;
        }

        private void BuildModel()
        {
            // Reloads the underlying RBankOperation in place and notifies that BankOperation
            // changed; a planned monitor has nothing to reload.
            RBankOperation operation = BankOperation as RBankOperation;
            if (operation != null)
            {
                operation.Refresh();
                RaisePropertyChanged(() => this.BankOperation);
            }
        }

        public void Refresh(bool withoutChildOperations)
        {
            // Refresh shares SyncObject with the lazy build of Phases, so the two never overlap;
            // notifications are raised after the lock is released.
            lock (SyncObject)
            {
                BuildModel();

                IBankOperation operation = BankOperation;
                IBankOperationCollection childOperations = null;

                if (operation != null)
                {
                    try
                    {
                        // An operation in Unknown state, or one that is no longer found, is
                        // treated as absent, so its phases keep their previous values.
                        if (operation.State == BankOperationState.Unknown)
                        {
                            operation = null;
                        }
                        else
                        {
                            // доступ к фазам необходим, чтобы получить статус (на лету) в Monitor.Core
                            IBankPhase curPhase = CurrentPhase;

                            // When withoutChildOperations is true, childOperations stays null and
                            // every phase keeps the children it already had.
                            if (!withoutChildOperations)
                            {
                                childOperations = operation.ChildOperations;
                            }
                        }
                    }
                    catch (RBankOperationNotFoundException)
                    {
                        operation = null;
                    }
                }

                if (operation != null)
                {
                    ObservableCollection<OperationPhaseMonitor> operationPhases = m_Phases;
                    // Phases that were never built stay unbuilt; the first read of Phases will
                    // create them from the freshly reloaded operation.
                    if (operationPhases != null)
                    {
                        foreach (var operationPhase in operationPhases)
                        {
                            operationPhase.Refresh(operation, childOperations);
                        }
                    }
                }
            }

            RaisePropertyChanged(() => this.Protocol);
            RaisePropertyChanged(() => this.State);
            RaisePropertyChanged(() => this.StateName);
            RaisePropertyChanged(() => this.EMID_NAME);
            RaisePropertyChanged(() => this.OFID_NAME);
            RaisePropertyChanged(() => this.OWID_NAME);
            RaisePropertyChanged(() => this.CreateDate);
            RaisePropertyChanged(() => this.OperDate);
            RaisePropertyChanged(() => this.OperationID);
            RaisePropertyChanged(() => this.OperDocCount);
            RaisePropertyChanged(() => this.CurrentPhaseNumber);
            RaisePropertyChanged(() => this.CurrentPhase);
        }

        public decimal? OperationID
        {
            get
            {
                // The stored ID is tried first; only when it is null is the live operation asked.
                // A planned monitor therefore returns null.
                decimal? operationID = m_OperationID;

                if (operationID == null)
                {
                    IBankOperation operation = BankOperation;
                    if (operation != null)
                    {
                        operationID = operation.ID;
                    }
                }

                return operationID;
            }
        }

        public decimal? ParentOperationID
        {
            get
            {
                // Null when there is no parent, as for a top-level operation or a planned child
                // created under a planned phase.
                decimal? parentOperationID = null;
                IBankOperation parentOperation = ParentOperation;

                if (parentOperation != null)
                {
                    parentOperationID = parentOperation.ID;
                }

                return parentOperationID;
            }
        }

        /// <summary>
        /// Имя(Описание) операции.
        /// </summary>
        public string Name
        {
            // Taken from the template, so a planned operation has a name as well.
            get { return TypicalOperation.Name; }
        }

        public MonitorBankOperationState? State
        {
            get
            {
                // The operation state is cast by numeric value. A planned monitor reports Future,
                // and the result is null only when there is neither an operation nor a typical
                // operation.
                MonitorBankOperationState? operationState = null;

                IBankOperation bankOperation = BankOperation;
                if (bankOperation != null)
                {
                    operationState = (MonitorBankOperationState)bankOperation.State;
                }
                else if (TypicalOperation != null)
                {
                    // операция еще не создавалась
                    operationState = MonitorBankOperationState.Future;
                }

                return operationState;
            }
        }

        public string StateName
        {
            get
            {
                // Stays null both for a null state and for any state value that the switch does
                // not list.
                string operationStateName = null;

                MonitorBankOperationState? state = State;

                if (state != null)
                {
                    switch (state)
                    {
                        case MonitorBankOperationState.Created:
                            operationStateName = "Создана";
                            break;
                        case MonitorBankOperationState.Deleted:
                            operationStateName = "Удалена";
                            break;
                        case MonitorBankOperationState.Finished:
                            operationStateName = "Завершена";
                            break;
                        case MonitorBankOperationState.Works:
                            operationStateName = "Обрабатывается";
                            break;
                        case MonitorBankOperationState.Future:
                            operationStateName = "Запланирована";
                            break;
                    }
                }

                return operationStateName;
            }
        }

        public DateTime? CreateDate
        {
            get
            {
                DateTime? createDate = null;

                IBankOperation bankOperation = BankOperation;
                if (bankOperation != null)
                {
                    createDate = bankOperation.CreateDate;
                }

                return createDate;
            }
        }

        public DateTime? OperDate
        {
            get
            {
                DateTime? operDate = null;

                IBankOperation bankOperation = BankOperation;
                if (bankOperation != null)
                {
                    operDate = bankOperation.OperDate;
                }

                return operDate;
            }
        }

        public long? OperDocCount
        {
            get
            {
                // Null for a planned operation; otherwise it is the operation's document count.
                long? operDocCount = null;

                IBankOperation bankOperation = BankOperation;
                if (bankOperation != null)
                {
                    operDocCount = bankOperation.OpDocumentCount;
                }

                return operDocCount;
            }
        }

        public int? CurrentPhaseNumber
        {
            get
            {
                int? currentPhaseNumber = null;

                IBankOperation bankOperation = BankOperation;
                if (bankOperation != null)
                {
                    currentPhaseNumber = bankOperation.CurrentPhaseNumber;
                }

                return currentPhaseNumber;
            }
        }

        public IBankPhase CurrentPhase
        {
            get
            {
                // Null for a planned operation; Refresh reads this for its side effect on the
                // loaded phases.
                IBankPhase currentPhase = null;

                IBankOperation bankOperation = BankOperation;

                if (bankOperation != null)
                {
                    currentPhase = bankOperation.CurrentPhase;
                }

                return currentPhase;
            }
        }

        /// <summary>
        /// Фазы операции.
        /// </summary>
        public ObservableCollection<OperationPhaseMonitor> Phases
        {
            get
            {
                // Double-checked creation: the outer check skips the lock once the phases exist,
                // and the inner check stops a second thread that was waiting from building them
                // again.
                if (m_Phases == null)
                {
                    lock (SyncObject)
                    {
                        if (m_Phases == null)
                        {
                            m_Phases = GetPhases();
                        }
                    }
                }

                return m_Phases;
            }
        }
    }
}
