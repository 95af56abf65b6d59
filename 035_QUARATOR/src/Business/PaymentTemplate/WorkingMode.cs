namespace QUARATOR.Business.PaymentTemplate
{
    /// <summary>
    /// Режим работы в которых можно использовать редактор
    /// </summary>
    public enum WorkingMode : int
    {
        /// <summary>
        /// Создание.
        /// </summary>
        Create = 0,
        /// <summary>
        /// Редактирование
        /// </summary>
        Edit = 1,
        /// <summary>
        /// Добавление версии.
        /// </summary>
        AddVersion,
        /// <summary>
        /// Просмотр
        /// </summary>
        View
    }
}
