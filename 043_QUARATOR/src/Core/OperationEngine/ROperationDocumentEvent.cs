using QUARATOR.Business.BankOperation;
using QUARATOR.Core.Event;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Событие обработки подчиненного документа
    /// </summary>
    internal class ROperationDocumentEvent : REvent, IOperationDocumentEvent
    {
        /// <summary>
        /// Признак окончания обработки подчиненного документа
        /// </summary>
        bool m_Stopped;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="opid">Код операции</param>
        /// <param name="seid">Код документа</param>
        public ROperationDocumentEvent(long opid, long seid)
            : base(null, REventType.EndGeneration, seid, opid, 115, REnvironment.Current.WorkstationID)
        {
            // This event is only raised when processing of the document has ended, so the flag is
            // always true and has no setter.
            m_Stopped = true;
        }

        /// <summary>
        /// Признак окончания обработки подчиненного документа
        /// </summary>
        public bool Stopped
        {
            get { return m_Stopped; }
        }
    }
}
