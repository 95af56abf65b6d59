namespace QUARATOR.Core.Event
{
    /// <summary>
    /// Интерфейс события очереди лонг-процессов.
    /// </summary>
    public interface IOperationControlEvent
    {
        /// <summary>
        /// ID операции, создавшей лонг-процесс.
        /// </summary>
        long OperationID { get; }

        /// <summary>
        /// Название компьютера, для которого этот процесс.
        /// </summary>
        string DestComputerName { get; }

        /// <summary>
        /// rollback ? - лонг-процесс отказавшей операции, не нужно запускать.
        /// </summary>
        bool IsRollback { get; }
    }
}
