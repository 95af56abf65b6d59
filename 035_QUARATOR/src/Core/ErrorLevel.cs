using QUARATOR.ViewModel.Core;

namespace QUARATOR.Core
{
    /// <summary>
    /// Уровень ошибки
    /// </summary>
    public enum ErrorLevel
    {
        /// <summary>
        /// Информационное сообщение
        /// </summary>
        [DisplayString("Сообщение")]
        Info,
        /// <summary>
        /// Ошибка
        /// </summary>
        [DisplayString("Ошибка")]
        Error,
        /// <summary>
        /// Предупреждение
        /// </summary>
        [DisplayString("Предупреждение")]
        Warning
    };
}
