using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Common
{
    /// <summary>
    /// Интерфейс службы информации о подключениях
    /// Сервер+Логин агрегируется в ConnectionInfoProvider
    /// </summary>
    public interface IRConnectionInfoProvider
    {
        /// <summary>
        /// Вызывается при установке подключения
        /// </summary>
        /// <param name="conn"></param>
        void OnConnect(IRSaveProvider conn);
        /// <summary>
        /// Название сервера, к которому устанавливается подключение
        /// </summary>
        string Server { get; }
        /// <summary>
        /// Логин для подключения
        /// </summary>
        string Login { get; }
        /// <summary>
        /// Формирования строки подключения
        /// </summary>
        /// <param name="pool">Пул подключений</param>
        /// <returns>Строка подключения</returns>
        string GetConnectionString(IRSaveProviderPool pool);
    }
}
