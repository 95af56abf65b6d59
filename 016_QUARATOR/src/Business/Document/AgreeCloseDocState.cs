namespace QUARATOR.Business.Document
{
    public enum AgreeCloseDocState
    {
        /// <summary>
        /// UserDefined is -1 so it sits outside the normal range that starts at 0.
        /// </summary>
        UserDefined = -1,
        /// <summary>
        /// Создано заявление
        /// </summary>
        Created = 0,
        /// <summary>
        /// Уведомление клиента сделано
        /// </summary>
        ClientNotify = 1,
        /// <summary>
        /// Операционист завершил ввод данных по заявлению - список для контроля обслуживания сформирован
        /// </summary>
        Complete = 2
    }
}
