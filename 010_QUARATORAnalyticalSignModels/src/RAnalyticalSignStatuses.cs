using QUARATOR.ViewModel.Core;



namespace QUARATOR.AnalyticalSign.Models {
    /// <summary>
    /// Справочник "Статусы аналитических признаков"
    /// </summary>
    public enum RAnalyticalSignStatuses : int {
        /// <summary>
        /// Закрыт
        /// </summary>
        [DisplayString("Закрыт")]
        Closed = 0,
        /// <summary>
        /// Открыт
        /// </summary>
        [DisplayString("Открыт")]
        Opened = 1,
    }
}
