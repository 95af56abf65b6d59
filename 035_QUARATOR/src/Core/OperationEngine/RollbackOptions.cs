using System;

namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Предоставляет опции отката учетного документа, порожденного банковской операцией при 
    /// ее завершении.
    /// </summary>
    [Flags]
    public enum RollbackOptions
    {
        /// <summary>
        /// Откат учетного документа, порожденного банковской операцией при ее завершении
        /// не выполняется полностью, не выполняется удаление проводок и документа.
        /// </summary>
        None = 0,
        /// <summary>
        /// После исчерпывания исполнения сценария операции, провести полный откат
        /// учетного документа.
        /// </summary>
        Rollback = 1 << 0,
        /// <summary>
        /// После полного отката учетного документа - восстановить состояние первого
        /// проведения.
        /// </summary>
        RollbackToStart = (1 << 2) | Rollback,
        /// <summary>
        /// После полного отката учетного документа, удалить документ.
        /// </summary>
        RollbackAndDelete = (1 << 3) | Rollback,

        // The callers' other name of the same option
        Roll = Rollback,

        // Options that the operation engine's callers name; their bits are not given in the code
        ExecServices = 1 << 4,
        Delta = 1 << 5,
        RollbackOnly = 1 << 6,
        RollbackClose = 1 << 7,
        RollbackCloseWithoutOperAccess = 1 << 8,
        ReturnTheme = 1 << 9,
        ChangePhasePosition = 1 << 10,
        NewOperationDocument = 1 << 11,
        InModeRollbackTo = 1 << 12,
        CreateRollbackOperation = 1 << 13

    }
}
