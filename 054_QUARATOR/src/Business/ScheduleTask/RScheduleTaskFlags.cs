using System;

namespace QUARATOR.Business.ScheduleTask
{
    /// <summary>
    /// Флаги выполнения задачи
    /// </summary>
    [Flags()]
    public enum RScheduleTaskFlags : uint
    {
        /// <summary>
        /// Не установлен ни один бит.
        /// </summary>
        NoBits = 0U,
        /// <summary>
        /// Не оповещать об ошибках
        /// </summary>
        NotRaiseException = 1U,
        /// <summary>
        /// Вести подробный журнал
        /// </summary>
        Logging = 2U,
        /// <summary>
        /// Запрет перезапуска 
        /// </summary>
        ProhibitionOfRestart = 4U,
        /// <summary>
        /// Корректировать дату запуска 
        /// </summary>
        CorrectLaunchDate = 8U,
        /// <summary>
        /// Подтверждение запуска 
        /// </summary>
        ConfirmLaunch = 16U,
        /// <summary>
        /// Запуск на клиенте 
        /// </summary>
        StartOnClient = 32U,
        /// <summary>
        /// Установлены все биты 
        /// </summary>
        AllBits = 4294967295U
    }
}
