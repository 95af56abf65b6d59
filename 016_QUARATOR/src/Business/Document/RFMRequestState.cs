namespace QUARATOR.Business.Document
{
    public enum RFMRequestState
    {
        /// <summary>
        /// -1 lies outside the lifecycle, which runs from 0 through 4; the numeric order follows
        /// the process steps.
        /// </summary>
        UserDefined = -1,
        /// <summary>
        /// Зарегистрировано соглашение
        /// </summary>
        Created = 0,
        /// <summary>
        /// Получен оттиск
        /// </summary>
        InUse = 1,

        /// <summary>
        /// Запрос готов к проверке.
        /// </summary>
        Ready = 2,
        
        /// <summary>
        /// Выдан клиенту.
        /// </summary>
        Out = 3,
        
        /// <summary>
        /// Документы принесены обратно в банк.
        /// </summary>
        Complete = 4,

        // The names under which the request screen uses the first two states
        WaitForProcessing = Created,
        Registered = InUse
    }
}
