using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Источник получения обьекта
    /// </summary>
    public enum ObjectSource
    {
        /// <summary>
        /// Введен операционистом
        /// </summary>
        [DisplayString("Введен операционистом")]
        User,
        /// <summary>
        /// Получен по системе удаленного доступа
        /// </summary>
        [DisplayString("Получен по системе удаленного доступа")]
        RemoteSystem,
        /// <summary>
        /// Импортирован из файла
        /// </summary>
        [DisplayString("Импортирован из файла")]
        ImportedFromFile,
        /// <summary>
        /// Сформирован в системе
        /// </summary>
        [DisplayString("Сформирован в системе")]
        MadeInSystem,
        /// <summary>
        /// Сформирован системой длительных поручений
        /// </summary>
        [DisplayString("Сформирован системой длительных поручений")]
        StandingOrders
    };
}
