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
        Warning,
        /// <summary>
        /// No level; its stored value is not given in the code.
        /// </summary>
        [NoDisplay]
        None = -23872
    };
}
