namespace QUARATOR.Legal
{
    /// <summary>
    /// Состояния запроса.
    /// </summary>
    public enum GCASQueryState
    {
        /// <summary>
        /// Состояние не определено
        /// </summary>
        UserDefined = -1,
        
        /// <summary>
        /// Запрос создан.
        /// </summary>
        Created = 0,
        /// <summary>
        /// Получен положительный ответ по запросу.
        /// </summary>
        FormendPositiveAnswer = 1,
        /// <summary>
        /// Получен отрицательный ответ по запросу.
        /// </summary>
        FormedNegativeAnswer = 2,
        
        /// <summary>
        /// Ответ по запросу принят операционистом.
        /// </summary>
        Accepted = 3
    }
}
