using QUARATOR.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Параметры фазы ввода операции, которые читает модель представления фазы.
    /// </summary>
    public interface IBaseOperPhaseActivity
    {
        /// <summary>
        /// Код клиента
        /// </summary>
        NumberWrapper ClientID { get; set; }

        /// <summary>
        /// Закрытие с откатом
        /// </summary>
        BoolWrapper RollbackOnClose { get; set; }

        /// <summary>
        /// Запрет редактирования назначения
        /// </summary>
        BoolWrapper DisableEditDestination { get; set; }

        /// <summary>
        /// Режим просмотра
        /// </summary>
        BoolWrapper IsReadOnly { get; set; }
    }
}
