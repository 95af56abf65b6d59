namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Application state IDs of the standard states of a notification form and a subscription.
    /// The values are placeholders for the database's keys.
    /// </summary>
    public enum RStandardStateID : long
    {
        /// <summary>
        /// Ввод начат.
        /// </summary>
        EnterStarted = -22880,

        /// <summary>
        /// Ввод завершён.
        /// </summary>
        EnterFinished = -22881,

        /// <summary>
        /// Введено в действие.
        /// </summary>
        Commissioned = -22882
    }
}
