namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Флаг, наличие суммы
    /// </summary>
    public enum RSummFlag
    {
        /// <summary>
        /// Любой
        /// </summary>
        Любой,
        /// <summary>
        /// Положительный
        /// </summary>
        Положительный,
        /// <summary>
        /// Отрицательный
        /// </summary>
        Отрицательный
    }
}
