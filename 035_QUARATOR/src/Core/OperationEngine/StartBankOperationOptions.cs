using System;

namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Перечисление опций запуска банковской операции, согласно
    /// <see cref="QUARATOR.Core.OperationEngine.IOperationControllerProvider.StartBankOperation(decimal, decimal, decimal, decimal, decimal?, decimal, QUARATOR.Collection.IStandardCollection?, QUARATOR.Collection.IStandardCollection?, QUARATOR.Collection.DataStringCollection?, int, DateTime?, DateTime?, QUARATOR.Core.OperationEngine.ControlSum?, StartBankOperationOptions)"/>.
    /// </summary>
    [Flags]
    public enum StartBankOperationOptions
    {
        /// <summary>
        /// No options: the operation runs with its user interface and without conveyor processing
        /// or ErrorHandler. Every named value is a separate bit, so options combine with bitwise
        /// OR; for example, HideUserInterface | ErrorHandler is 0x5.
        /// </summary>
        None =                                  0x00000000,
        /// <summary>
        /// Запуск операции в неинтерактивной сессии - без пользовательского интерфейса.
        /// </summary>
        HideUserInterface =                     0x00000001,
        /// <summary>
        /// Запуск операции в режиме конвейерной обработки операционных документов, в котором:
        /// создается виртуальный документ операции из документа регистрации, над ним создается
        /// операция заданного типа; после ее завершения создается остаток документа регистрации
        /// и снова создается виртуальный документ операции и операция заданного типа и т.д. Опция не
        /// должна применяться при сохранении контекста выполнения банковской операции. ВАЖНО:
        /// этот режим не поддерживается функцией запуска операции
        /// <see cref="QUARATOR.Core.OperationEngine.IOperationControllerProvider.StartBankOperation(decimal, decimal, decimal, decimal, decimal?, decimal, QUARATOR.Collection.IStandardCollection?, QUARATOR.Collection.IStandardCollection?, QUARATOR.Collection.DataStringCollection?, int, DateTime?, DateTime?, QUARATOR.Core.OperationEngine.ControlSum?, StartBankOperationOptions)"/>.
        /// </summary>
        ConveyorOperationDocumentsProcessing = 0x00000002,
        /// <summary>
        /// При ошибки в программном обеспечении: 1) - если запуск сценария банковской операции
        /// устанавливался в транзакции - выполня откат транзакции; 2) - исключение не
        /// поднимается на выше по стеку, фигурирует только в журнале ошибок.
        /// Опция актуальна, если:
        /// <see cref="ConveyorOperationDocumentsProcessing"/> - ErrorHandler.
        /// </summary>
        ErrorHandler = 0x00000004,
        // Start the operation without asking for its parameters
        ExecuteWithoutParams = 0x00000008,
        // Start the created operation at once; the creation service takes it as a 0 or 1 flag
        AutoStart = 0x00000010,
        // Process the operation documents without terminating on the first one; the creation
        // service takes it as a 0 or 1 flag
        ProcessOperationDocumentsWithoutTerminating = 0x00000020,
        // The caller waits until the started operation ends
        WaitForCompletion = 0x00000100,
        // Start the operation as a virtual one (not released at its end), and as the handler of another
        // operation's error
        IsVirtual = 0x00000040,
        IsError = 0x00000080,

        // No options, under the name the callers use
        Default = None
    }
}
