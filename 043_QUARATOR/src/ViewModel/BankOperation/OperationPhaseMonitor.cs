/*
 * Presents one phase of a bank operation for display by joining the phase template from the
 * typical operation with the executed phase record, which is found by order number in the current
 * operation snapshot. Every displayed value is computed on each read, so after Refresh swaps in a
 * new snapshot it raises change notifications for them. Before the phase has a record, its child
 * operation is predicted from a template parameter that names a typical operation. Once the phase
 * has run, its children come from the operation's real child operations, matched by parent phase
 * number. A monitor built without an operation stands for a planned phase and shows only template
 * data.
 */
using System;
using System.Text;
using System.Collections.Generic;
using QUARATOR.Utility;
using QUARATOR.BankOperation;
using QUARATOR.TypeManager;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Financial;

namespace QUARATOR.ViewModel.BankOperation
{
    internal class OperationPhaseMonitor : ObservableObject
    {
        /// <summary>
        /// Null for a planned phase built from the template alone; every value that depends on the
        /// executed phase then falls back to null, an empty string or Future.
        /// </summary>
        private IBankOperation m_BankOperation;
        /// <summary>
        /// Set once and never replaced; supplies the phase number, name, comment and the parameters
        /// used to predict a child operation.
        /// </summary>
        private ITypicalPhaseInOperation m_TypicalPhaseInOperation;

        /// <summary>
        ///дочерние операции (У фазы может быть только одна дочерняя операция).
        /// </summary>
        private ICollection<RBankOperationMonitor> m_ChildOperations;

        public OperationPhaseMonitor(IBankOperation bankOperation, ITypicalPhaseInOperation typicalPhaseInOperation)
        {
            m_BankOperation = bankOperation;
            m_TypicalPhaseInOperation = typicalPhaseInOperation;

            // State is read only after both fields are set because it depends on them; only a
            // phase without a record (Future) or in Unknown state gets a predicted child operation
            // here.
            if ((State == MonitorPhaseState.Future) || (State == MonitorPhaseState.Unknown))
            {
                TryFindChildOperations();
            }
        }

        /// <summary>
        /// Planned-phase constructor: with no operation, State would always be Future, so the child
        /// prediction runs without checking it.
        /// </summary>
        public OperationPhaseMonitor(ITypicalPhaseInOperation typicalPhaseInOperation)
        {
            m_TypicalPhaseInOperation = typicalPhaseInOperation;

            TryFindChildOperations();
        }

        /// <summary>
        /// Acts only on phases whose typical phase ID is 145, and only on the first parameter named
        /// "ТиповаяОперация". When that parameter is an expression parsing as a whole number, the
        /// child list is replaced by a single monitor for the typical operation with that ID. For
        /// example, "72" gives typical operation 72, while "a+1" leaves the list unchanged.
        /// </summary>
        private void TryFindChildOperations()
        {
            ITypicalPhaseInOperation phaseInOperation = TypicalPhaseInOperation;

            if (phaseInOperation.TypicalPhase.ID == 145) // Типовая операция
            {
                foreach (ITypicalPhaseParameterInOperation operationParameter in phaseInOperation.ExecutionPhaseParameters)
                {
                    if (operationParameter.TypicalPhaseParameter.Name == "ТиповаяОперация")
                    {
                        long executionId = 0;
                        if (operationParameter.IsExpression
                            && Int64.TryParse(operationParameter.Expression, out executionId))
                        {
                            m_ChildOperations = new List<RBankOperationMonitor>();

                            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation(executionId);

                            // The parent passed on is the current operation, which is null for a
                            // planned phase, so the child monitor then has no parent ID.
                            m_ChildOperations.Add(new RBankOperationMonitor(this.BankOperation, typicalOperation));
                        }

                        // The loop stops at the first matching parameter even when it did not
                        // parse, so later parameters with the same name are never looked at.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the operation snapshot, rebuilds children by the same rule as construction, and
        /// notifies every value derived from the executed phase. Name, PHTP, Comment and
        /// PhaseNumber come only from the template, which Refresh never replaces, so they are not
        /// renotified.
        /// </summary>
        internal void Refresh(IBankOperation bankOperation, IBankOperationCollection childOperations)
        {
            if (bankOperation == null)
            {
                throw new ArgumentNullException("bankOperation");
            }

            m_BankOperation = bankOperation;
            
            // State is evaluated against the new snapshot just assigned, so a phase that has
            // started since the last refresh moves from predicted children to real ones.
            if ((State == MonitorPhaseState.Future) || (State == MonitorPhaseState.Unknown))
            {
                TryFindChildOperations();
            }
            else
            {
                // A null childOperations makes SetChildOperations do nothing, so a refresh without
                // children keeps the list that was already built.
                SetChildOperations(childOperations);
            }

            RaisePropertyChanged(() => this.EMID_NAME);
            RaisePropertyChanged(() => this.Protocol);
            RaisePropertyChanged(() => this.ErrorCode);
            RaisePropertyChanged(() => this.ErrorParams);
            RaisePropertyChanged(() => this.Errors);
            RaisePropertyChanged(() => this.ErrorText);
            RaisePropertyChanged(() => this.FinishDate);
            RaisePropertyChanged(() => this.IsCurrent);
            RaisePropertyChanged(() => this.OFID_NAME);
            RaisePropertyChanged(() => this.OWID_NAME);
            RaisePropertyChanged(() => this.StartDate);
            RaisePropertyChanged(() => this.State);
            RaisePropertyChanged(() => this.ChildOperations);
        }

        /// <summary>
        /// Банковская операция.
        /// </summary>
        private IBankOperation BankOperation
        {
            get { return m_BankOperation; }
        }

        /// <summary>
        /// Фаза банковской операции.
        /// </summary>
        private IBankPhase BankOperationPhase
        {
            get
            {
                // Null when there is no operation or the phase has no record yet; State relies on
                // this to report Future or Skipped.
                IBankPhase currentPhase = null;

                IBankOperation bankOperation = BankOperation;
                if (bankOperation != null)
                {
                    // The record is matched by order number against this phase's IdInOperation.
                    currentPhase = BankOperation.BankPhases.FindByOrderNumber(PhaseNumber);
                }

                return currentPhase;
            }
        }

        /// <summary>
        /// Collects the operations whose ParentPhaseNumber equals this phase's number. The list is
        /// replaced only when at least one operation matches. With no match, a null or empty
        /// collection, or a Skipped phase, the previous children stay in place.
        /// </summary>
        internal void SetChildOperations(IBankOperationCollection childOperations)
        {
            bool firstChildOperation = true;

            // только если есть хоть одна дочерняя операция
            if ((State != MonitorPhaseState.Skipped) // с точки зрения наблюдателя
                && (childOperations != null)
                && (childOperations.Count > 0))
            {
                foreach (IBankOperation childOperation in childOperations)
                {
                    if (childOperation.ParentPhaseNumber == PhaseNumber)
                    {
                        // The flag creates the new list on the first match, so a phase with no
                        // matching child keeps whatever list it had.
                        if (firstChildOperation)
                        {
                            firstChildOperation = false;
                            m_ChildOperations = new List<RBankOperationMonitor>();
                        }

                        m_ChildOperations.Add(new RBankOperationMonitor(childOperation));
                    }
                }
            }
        }

        /// <summary>
        /// Дочерние операции (У фазы может быть только одна дочерняя операция).
        /// </summary>
        public ICollection<RBankOperationMonitor> ChildOperations
        {
            get { return m_ChildOperations; }
        }

        /// <summary>
        /// Типовая фаза в операции.
        /// </summary>
        private ITypicalPhaseInOperation TypicalPhaseInOperation
        {
            get { return m_TypicalPhaseInOperation; }
        }

        /// <summary>
        /// Имя(Описание) фазы.
        /// </summary>
        public string Name
        {
            get
            {
                ITypicalPhaseInOperation phaseInOperation = TypicalPhaseInOperation;

                return phaseInOperation.TypicalPhase.Name;
            }
        }

        public string PHTP
        {
            get
            {
                ITypicalPhaseInOperation phaseInOperation = TypicalPhaseInOperation;

                // The ID is converted to Int32 before formatting, so a whole-valued ID prints
                // without decimal digits, for example "12".
                return Convert.ToInt32(phaseInOperation.TypicalPhase.ID).ToString();
            }
        }

        public string Comment
        {
            get
            {
                ITypicalPhaseInOperation phaseInOperation = TypicalPhaseInOperation;

                return phaseInOperation.DescriptionPhaseInOperation;
            }
        }
        
        /// <summary>
        /// Дата\время начала обработки.
        /// </summary>
        public DateTime? StartDate
        {
            get
            {
                IBankPhase currentPhase = BankOperationPhase;
                // Null while the phase has no record; TimeBegin is passed through as recorded.
                return currentPhase == null ? null : currentPhase.TimeBegin;
            }
        }

        /// <summary>
        /// Дата\время окончания обработки.
        /// </summary>
        public DateTime? FinishDate
        {
            get
            {
                IBankPhase currentPhase = BankOperationPhase;
                return currentPhase == null ? null : currentPhase.TimeEnd;
            }
        }

        public int PhaseNumber
        {
            // The phase's position within the operation; it is the key for the executed phase
            // record, the protocol records and the child operations of this phase.
            get { return TypicalPhaseInOperation.IdInOperation; }
        }

        /// <summary>
        /// Код и имя сотрудника, который выполнил обработку.
        /// </summary>
        public string EMID_NAME
        {
            get
            {
                // Stays null when the phase has no record or no user is attached.
                string employee = null;

                IBankPhase phase = BankOperationPhase;
                if (phase != null)
                {
                    IUser user = phase.User;

                    if (user != null)
                    {
                        employee = user.Name;
                    }
                }

                return employee;
            }
        }

        /// <summary>
        /// Код и имя рабочего места, с которого была произведена обработка.
        /// </summary>
        public string OFID_NAME
        {
            get
            {
                string workplace = null;

                IBankPhase phase = BankOperationPhase;
                if (phase != null)
                {
                    IWorkstation workStation = phase.WorkPlace;

                    // A workplace with ID 0 is treated as absent, so the result stays null.
                    if (workStation != null && workStation.ID != 0)
                    {
                        workplace = workStation.Name;
                    }
                }
                
                return workplace;
            }
        }

        /// <summary>
        /// Код и отделение исполнения.
        /// </summary>
        public string OWID_NAME
        {
            get
            {
                string ownerDivision = null;

                IBankPhase phase = BankOperationPhase;
                if (phase != null)
                {
                    IDepartment department = phase.OwnerDivision;

                    // A department with ID 0 is treated as absent, so the result stays null.
                    if (department != null && department.ID != 0)
                    {
                        ownerDivision = department.Name;
                    }
                }

                return ownerDivision;
            }
        }

        public string ErrorCode
        {
            get
            {
                // Returns an empty string rather than null when the phase has no record;
                // ErrorParams does the same, so the error collections below are always built from
                // two strings.
                string error = string.Empty;

                IBankPhase phase = BankOperationPhase;
                if (phase != null)
                {
                    error = phase.Errors;
                }

                return error;
            }
        }

        public string ErrorParams
        {
            get
            {
                string errorParams = string.Empty;

                IBankPhase phase = BankOperationPhase;
                if (phase != null)
                {
                    errorParams = phase.ErrorParams;
                }

                return errorParams;
            }
        }

        public IErrorCollection Errors
        {
            get
            {
                // A new collection is built on every read from the current error code and
                // parameters; nothing is cached.
                return new RErrorCollection(ErrorCode, ErrorParams);
            }
        }

        public string ErrorText
        {
            get
            {
                // Builds its own collection instead of reading Errors, with the same inputs, and
                // returns only its text.
                IErrorCollection errors = new RErrorCollection(ErrorCode, ErrorParams);
                return errors.Text;
            }
        }
                
        public string Protocol
        {
            get
            {
                StringBuilder result = new StringBuilder();
                IOperationProtocol protocol = null;

                IBankPhase phase = BankOperationPhase;
                if (phase != null)
                {
                    protocol = phase.Protocol;
                }
                // если фаза еще не выполнялась (запись в протоколе могла быть выполнена командой фазы - например, типовая операция),
                // выбираем записи из протокола операции, относящиеся к текущей фазе
                else
                {
                    IBankOperation operation = BankOperation;
                    if (operation != null)
                    {
                        // A fresh protocol is filled with the operation-level records whose
                        // PhaseNumber equals this phase, so entries written for the phase before
                        // its own record exists still appear.
                        protocol = new OperationProtocol();

                        IOperationProtocol operationProtocol = operation.Protocol;

                        foreach (IOperationProtocolRecord record in operationProtocol)
                        {
                            if (record.PhaseNumber == PhaseNumber)
                            {
                                protocol.Add(record);
                            }
                        }
                    }
                }

                // сформируем строку из записей протокола
                if (protocol != null)
                {
                    foreach (IOperationProtocolRecord record in protocol)
                    {
                        // Each record becomes one line: the timestamp as day.month.year
                        // hours:minutes:seconds, a comma, then the record text.
                        result.AppendLine(string.Format("{0}, {1}", record.RecordDate.ToString("dd.MM.yyyy HH:mm:ss"), record.Text));
                    }
                }

                // An empty string when there is neither a phase record nor an operation.
                return result.ToString();
            }
        }

        /// <summary>
        /// Состояние фазы.
        /// </summary>
        public MonitorPhaseState State
        {
            get
            {
                // Future is the default when there is no record and no operation, as for a planned
                // phase.
                MonitorPhaseState phaseState = MonitorPhaseState.Future;

                IBankOperation bankOperation = BankOperation;
                IBankPhase phase = BankOperationPhase;
                if (phase != null)
                {
                    // The executed phase's state is cast by numeric value, so both enums must keep
                    // matching values.
                    phaseState = (MonitorPhaseState)phase.State;
                }
                else if (bankOperation != null)
                {
                    // Without a record, a phase numbered below the operation's current phase was
                    // passed over. For example, with current phase 4, a phase 2 without a record
                    // is Skipped, while a phase 6 stays Future unless the operation is in
                    // rollback.
                    if (PhaseNumber < bankOperation.CurrentPhaseNumber)
                    {
                        phaseState = MonitorPhaseState.Skipped;
                    }
                    else if (bankOperation.State == BankOperationState.InRollback)
                    {
                        phaseState = MonitorPhaseState.Skipped;
                    }
                }

                return phaseState;
            }
        }

        public bool IsCurrent
        {
            get
            {
                // Always false for a planned phase; otherwise it compares the operation's current
                // phase number with this phase's number.
                return (this.BankOperation != null)
                    && (this.BankOperation.CurrentPhaseNumber == this.PhaseNumber);
            }
        }
    }
}
