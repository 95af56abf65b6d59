namespace QUARATOR.Business.TypeManager

{
    /// <summary>
    /// Состояния этапа ТО.
    /// </summary>
    public enum TypicalPhaseState : int
    {
        /// <summary>
        /// Пользовательское.
        /// </summary>
        UserDefined = -1,
        /// <summary>
        /// Действующий этап.
        /// </summary>
        Enabled = 1,
        /// <summary>
        /// Отменённый этап.
        /// </summary>
        Disabled = 0,
        Valid = Enabled
    }
}
