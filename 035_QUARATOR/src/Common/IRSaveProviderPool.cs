using System;

namespace QUARATOR.Common
{
    /// <summary>
    /// Интерфейса пула подключений
    /// </summary>
    public interface IRSaveProviderPool : IDisposable
    {
        /// <summary>
        /// Освобождает подключение, сохраняя его в пуле
        /// </summary>
        /// <param name="conn"></param>
        void ReleaseProvider(IRSaveProvider conn);

        /// <summary>
        /// Получение подключения
        /// </summary>
        /// <returns></returns>
        IRSaveProvider GetProvider();

        /// <summary>
        /// Обновляет подключения пула
        /// </summary>
        void Refresh();

        /// <summary>
        /// Включение/выключение трассировки
        /// </summary>
        bool SQLTrace { get; set; }

        /// <summary>
        /// Сервис, предоставляющий строку подключения
        /// </summary>
        IRConnectionInfoProvider ConnectionInfoProvider { get; }

        /// <summary>
        /// Часовой пояс
        /// </summary>
        string TimeZone { get; }

        /// <summary>
        /// Время жизни неиспользованного соединения
        /// </summary>
        int LiveTimeUnusedConnection { get; }
    }
}
