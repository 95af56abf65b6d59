namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Предоставляет возможные состояния 
    /// <see cref="QUARATOR.Business.Document.ICalcOrderEnforcementDocument"/>.
    /// </summary>
    public enum RReservFundsOrderStates
    {
        /// <summary>
        /// Определяемое пользователем состояние документа.
        /// </summary>
        UserDefined = -1,
        /// <summary>
        /// Создан.
        /// </summary>
        Created = 0,
        /// <summary>
        /// Действует.
        /// </summary>
        Actual = 1
    }
}
