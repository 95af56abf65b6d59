using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Accounting
{
    /// <summary>
    /// Перечисление для обозначения типов проводок
    /// </summary>
    public enum RAccountingTransactionSaveMode
    {
        /// <summary>
        /// Обычная проводка для коррекции
        /// </summary>
        [DisplayString("корректирующая проводка")]
        Corret,

        /// <summary>
        /// Обычная проводка для сторнирования
        /// </summary>
        [DisplayString("сторнирующая проводка")]
        Storno,

        /// <summary>
        /// Обычная проводка для удаления
        /// </summary>
        [DisplayString("удаление проводки")]
        Delete,

        /// <summary>
        /// The names the posting screens use for the same modes.
        /// </summary>
        Save = Corret,
        Reverse = Storno,
        DeleteTransaction = Delete
    }
}
