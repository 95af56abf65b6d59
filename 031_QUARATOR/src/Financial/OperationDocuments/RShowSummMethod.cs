using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Способ задания признака отображения
    /// </summary>
    public enum RShowSummMethod
    {
        /// <summary>
        /// Не отображается
        /// </summary>
        [DisplayString("Не отображается")]
        NotShow = 0,

        /// <summary>
        /// Отображается ненулевая сумма
        /// </summary>
        [DisplayString("Отображается ненулевая сумма")]
        ShowIfNotNull = 1,

        /// <summary>
        /// Отображается всегда
        /// </summary>
        [DisplayString("Отображается всегда")]
        ShowAllways = 2
    }
}
