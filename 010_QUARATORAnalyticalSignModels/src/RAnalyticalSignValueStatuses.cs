using QUARATOR.ViewModel.Core;



namespace QUARATOR.AnalyticalSign.Models {
    /// <summary>
    /// Справочник "Статусы значений аналитических признаков"
    /// </summary>
    public enum RAnalyticalSignValueStatuses : int {
        /// <summary>
        /// Удаленный
        /// </summary>
        [DisplayString("Удаленный")]
        Disable = 0,
        /// <summary>
        /// Действующий
        /// </summary>
        [DisplayString("Действующий")]
        Enable = 1,
    }
}
