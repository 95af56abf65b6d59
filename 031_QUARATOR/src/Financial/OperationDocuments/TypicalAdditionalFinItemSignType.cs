using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Тип аналит. признака
    /// </summary>
    public enum TypicalAdditionalFinItemSignType
    {
        /// <summary>
        /// Ссылка на аналит. признак
        /// </summary>
        [DisplayString("Ссылка на аналитический признак")]
        RefAnaliticalSign,

        /// <summary>
        /// Ссылка на сумму
        /// </summary>
        [DisplayString("Ссылка на сумму")]
        RefSumm,

        /// <summary>
        /// Ссылка на счет
        /// </summary>
        [DisplayString("Ссылка на счет")]
        RefAccount,

        /// <summary>
        /// Функция
        /// </summary>
        [DisplayString("Pl-выражение, возвращающее строку")]
        Function,
    }
}
