using QUARATOR.ViewModel.Core;



namespace QUARATOR.AnalyticalSign.Models {
    /// <summary>
    /// Справочник "Типы значений аналитических признаков"
    /// </summary>
    public enum RAnalyticalSignValueTypes : int {
        /// <summary>
        /// No value type yet: a new value
        /// </summary>
        Non = 0,
        /// <summary>
        /// Учетный документ
        /// </summary>
        [DisplayString("Учетный документ")]
        AccountingDocument = 1,
        /// <summary>
        /// Дебет
        /// </summary>
        [DisplayString("Дебет")]
        Debet = 2,
        /// <summary>
        /// Кредит
        /// </summary>
        [DisplayString("Кредит")]
        Credit = 3,
        /// <summary>
        /// Корреспонденция
        /// </summary>
        [DisplayString("Корреспонденция")]
        Correspondence = 4,
    }
}
