using QUARATOR.ViewModel.Core;



namespace QUARATOR.AnalyticalSign.Models {
    /// <summary>
    /// Справочник "Статусы описаний отчетов"
    /// </summary>
    public enum RReportDescriptionStatus : int {
        /// <summary>
        /// Закрыта
        /// </summary>
        [DisplayString("Закрыта")]
        Closed = 0,
        /// <summary>
        /// Открыта
        /// </summary>
        [DisplayString("Открыта")]
        Opened = 1,
    }
}
