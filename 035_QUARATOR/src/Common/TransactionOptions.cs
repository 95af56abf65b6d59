namespace QUARATOR.Common
{
    /// <summary>
    /// Настройка параметров выполнения транзакции
    /// </summary>
    [System.Flags]
    public enum TransactionOptions
    {
        /// <summary>
        /// Выполнение с настройками по умолчанию
        /// </summary>
        None = 0,
        /// <summary>
        /// Игнорировать предупреждения
        /// </summary>
        IgnoreWarnings = 1,
        /// <summary>
        /// Не выполнять валидации
        /// </summary>
        NoValidate = 2+1,
        /// <summary>
        /// Читать только зафиксированные данные (уровень изоляции транзакции по умолчанию)
        /// </summary>
        MakeReadCommitted = 8,
        /// <summary>
        /// Start a transaction of its own on the provider
        /// </summary>
        RequiresNew = 16,
        Default = None

    }
}
