using System;

namespace QUARATOR.Core
{
    /// <summary>
    /// Состояние компонента
    /// </summary>
    public enum SystemComponentStatus { 
        /// <summary>
        /// Компонент доступен
        /// </summary>
        Ok, 
        /// <summary>
        /// Ошибка в компоненте
        /// </summary>
        Error, 
        /// <summary>
        /// Версия компонента не соответствует актуальным
        /// </summary>
        VersionIncompatible, 
        /// <summary>
        /// Компонент ожидает информации
        /// </summary>
        WaitingInfo 
    }

    /// <summary>
    /// Интерфейс для определения компонентов, входящих в данную систему.
    /// </summary>
    /// <remarks>
    /// Каждый компонент должен поддерживать этот интерфейс и быть зарегистрирован
    /// в контроллере системы. Контроллер проверяет полноту (комплектность) системы,
    /// а именно, по данному интерфейсу, наличие компонентов в необходимом количестве и
    /// необходимом значении в номере версии.
    /// </remarks>
    public interface ISystemComponent
    {
        /// <summary>
        /// Имя компонента.
        /// </summary>
        /// <remarks>
        /// Тоже всегда должно читаться из сборки или из конфига.
        /// </remarks>
        string Name { get; }
        /// <summary>
        /// Версия компонента.
        /// </summary>
        /// <remarks>
        /// Всегда должна читаться из сборки или из конфига.
        /// </remarks>
        string Version { get; }
        /// <summary>
        /// Минимальная версия.
        /// </summary>
        string MinimalVersion { get; }
        /// <summary>
        /// Комментарий.
        /// </summary>
        string Comment { get; }
        /// <summary>
        /// Статус компонента.
        /// </summary>
        SystemComponentStatus Status { get; }
    }
}
