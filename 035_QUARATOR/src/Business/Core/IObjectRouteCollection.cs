using System.Collections.Generic;
using QUARATOR.Collection;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Интерфейс коллекции маршрутов обработки
    /// </summary>
    public interface IObjectRouteCollection : IObjectCollection<IObjectRoute>
    {
        /// <summary>
        /// Находит сообщения маршрута по роли
        /// </summary>
        /// <param name="PRoleID"></param>
        /// <returns></returns>
        IList<IObjectRoute> FindByRole(decimal? PRoleID);

        /// <summary>
        /// Поиск пользователя по роли
        /// </summary>
        /// <param name="PRoleID">Идентифиактор роли</param>
        IUser RoleExecutor(decimal? PRoleID);

        /// <summary>
        /// оперист
        /// </summary>
        IUser Operator { get; }
        /// <summary>
        /// контролер
        /// </summary>
        IUser Inspector { get; }
        /// <summary>
        /// кассир
        /// </summary>
        IUser Cashier { get; }
        /// <summary>
        /// Объект-владелец
        /// </summary>
        IObject Owner { get; set; }
    }
}
