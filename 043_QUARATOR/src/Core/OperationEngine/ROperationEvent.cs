using System.Linq;
using System.Text;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core.Event;

namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Событие обработки банковской операции
    /// </summary>
    internal class ROperationEvent : REvent, IOperationEvent
    {
        /// <summary>
        /// Состояние операции
        /// </summary>
        BankOperationState m_OperationState;
        /// <summary>
        /// Состояние этапа
        /// </summary>
        BankPhaseState m_PhaseState;
        /// <summary>
        /// Номер этапа операции
        /// </summary>
        int m_PhaseNumber;
        /// <summary>
        /// Признак остановки выполнения опрации
        /// </summary>
        bool m_Stopped;
        /// <summary>
        /// Коллекция ошибок
        /// </summary>
        RErrorCollection m_Errors;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="opid">Код банковской операции</param>
        /// <param name="prid">Код предыдущей банковской операции</param>
        /// <param name="phaseNumber">Номер этапа операции</param>
        /// <param name="operationState">Состояние операции</param>
        /// <param name="phaseState">Состояние этапа</param>
        /// <param name="stopped">Признак остановки выполнения операции</param>
        /// <param name="errors">Коллеция ошибок</param>
        public ROperationEvent(long opid, long prid, int phaseNumber,
            BankOperationState operationState, BankPhaseState phaseState, bool stopped, RErrorCollection errors)
            : base(null, REventType.EndGeneration, opid, prid, 202, REnvironment.Current.WorkstationID)
        {
            // The event only holds these values; the error collection is kept as passed, so later
            // changes to it show through ErrorCollection.
            m_OperationState = operationState;
            m_PhaseNumber = phaseNumber;
            m_PhaseState = phaseState;
            m_Stopped = stopped;
            m_Errors = errors;
        }

        /// <summary>
        /// Состояние операции
        /// </summary>
        public BankOperationState OperationState
        {
            get { return m_OperationState; }
        }

        /// <summary>
        /// Состояние этапа операции
        /// </summary>
        public BankPhaseState PhaseState
        {
            get { return m_PhaseState; }
        }

        /// <summary>
        /// Номер этапа
        /// </summary>
        public int PhaseNumber
        {
            get { return m_PhaseNumber; }
        }

        /// <summary>
        /// Признак остановки выполнения операции
        /// </summary>
        public bool Stopped
        {
            get { return m_Stopped; }
        }

        /// <summary>
        /// Набор ошибок операции
        /// </summary>
        public IErrorCollection ErrorCollection
        {
            get { return m_Errors; }
        }

        /// <summary>
        /// Строковое представление объекта
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Builds a one-line summary for logs, for example "Событие по операции: 5, Состояние:
            // ..., Этап: 2, ..., Выполнение остановлено: Нет".
            StringBuilder sb = new StringBuilder();
            sb.Append("Событие по операции: ");
            // ObjectID is the operation code, because the constructor passes opid as the object
            // and prid as the parent to the base event.
            sb.Append(ObjectID);
            sb.Append(", Состояние: ");
            sb.Append(OperationState);
            sb.Append(", Этап: ");
            sb.Append(PhaseNumber);
            sb.Append(", Состояние этапа: ");
            sb.Append(PhaseState);
            // The stop flag is printed as "Да" or "Нет" rather than as a raw bool, matching the
            // Russian labels around it.
            sb.Append(", Выполнение остановлено: " + (Stopped?"Да":"Нет"));
            return sb.ToString();
        }
    }
}
