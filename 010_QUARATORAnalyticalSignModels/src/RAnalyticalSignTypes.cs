using QUARATOR.ViewModel.Core;



namespace QUARATOR.AnalyticalSign.Models {
    /// <summary>
    /// Справочник "Типы аналитических признаков"
    /// </summary>
    public enum RAnalyticalSignTypes : int {
        /// <summary>
        /// АП учетного документа
        /// </summary>
        [DisplayString("АП учетного документа")]
        AccountingDocument = 1,
        /// <summary>
        /// АП счета
        /// </summary>
        [DisplayString("АП счета")]
        Account = 2,
        /// <summary>
        /// АП корресподенции счетов
        /// </summary>
        [DisplayString("АП корресподенции счетов")]
        Correspondence = 3,
        /// <summary>
        /// Статический АП
        /// </summary>
        [DisplayString("Статический АП")]
        Static = 4,
    }
}
