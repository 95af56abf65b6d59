namespace LANVOVO.Financial.DALDAVEL.Service
{
    using System;
    using System.Data;
    using QUARATOR.Common;
    using QUARATOR.Core;

    /// <summary>
    /// Сервис "Формированию проводок по платежам"
    /// </summary>
    [RServiceName("FF.MakeUchDoc")]
    class RMakeAccountingTransactionService : RExecServiceAdapter
    {
        /// <summary>
        /// Идентификатор операции
        /// </summary>
        private decimal nOperationID;
        /// <summary>
        /// Идентификатор типовой операции
        /// </summary>
        private decimal nTypicalOperDocID;
        /// <summary>
        /// Идентификатор фазы
        /// </summary>
        private decimal nPhaseID;
        /// <summary>
        /// Идентификатор документа фазы
        /// </summary>
        private decimal nOperDocID;
        /// <summary>
        /// Протокол выполнения сервиса
        /// </summary>
        private string sProtocol;

        /// <summary>
        /// Конструктор сервиса
        /// </summary>
        /// <param name="p_nOperationID">Идентификатор операции</param>
        /// <param name="p_nTypicalOperDocID">Идентификатор типовой операции</param>
        /// <param name="p_nPhaseID">Идентификатор фазы</param>
        /// <param name="p_nOperDocID">Идентификатор документа фазы</param>
        public RMakeAccountingTransactionService
        (
            decimal p_nOperationID,
            decimal p_nTypicalOperDocID,
            decimal p_nPhaseID,
            decimal p_nOperDocID
        )
        {
            // The four IDs are fixed at construction; the properties are read-only, so a new
            // instance is needed for another document.
            nOperationID    = p_nOperationID;
            nTypicalOperDocID = p_nTypicalOperDocID;
            nPhaseID        = p_nPhaseID;
            nOperDocID      = p_nOperDocID;
        }

        /// <summary>
        /// Свойства сервиса
        /// </summary>
        [RServiceProperty("POPID")]
        public decimal OperationID { get { return nOperationID; } }
        [RServiceProperty("PIDTP")]
        public decimal TypicalOperDocID { get { return nTypicalOperDocID; } }
        [RServiceProperty("PPHID")]
        public decimal PhaseID { get { return nPhaseID; } }
        [RServiceProperty("PSEID")]
        public decimal OperDocID {get { return nOperDocID;}}
        /// <summary>
        /// The protocol output buffer is 32000 characters, much larger than the 4000 used by the
        /// rollback service's error outputs.
        /// </summary>
        [RServiceProperty("PROT", Direction = ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 32000)]
        public string Protocol { get { return sProtocol; } set { sProtocol = value; } }
    }
}
