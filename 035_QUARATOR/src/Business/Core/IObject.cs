using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.BankOperation;


namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Интерфейс бизнес обьекта
    /// </summary>
    public interface IObject : IObjectReference, IName
    {
        /// <summary>
        /// Название защищенного типа обьекта
        /// </summary>
        string SafetyName { get; }

        /// <summary>
        /// Коллекция связей
        /// </summary>
        IObjectLinkCollection ObjectLinkCollection { get; }

        /// <summary>
        /// Коллекция маршрутов обработки обьекта
        /// </summary>
        IObjectRouteCollection RObjectRouteColl { get; }

        /// <summary>
        /// Коллекция синхронизаций объекта
        /// </summary>
        IExternalSystemSubscribeObjectCollection ExternalSystemSubscribeCollection { get; }

        /// <summary>
        /// Операция, которая не выполняется, блокируя
        /// задачу данного объекта
        /// </summary>
        IBankOperation GetBlockingOperation();
    }
}
