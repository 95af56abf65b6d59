using System;
using System.Collections.Generic;
using QUARATOR.Collection;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Интерфейс сообщения маршрута обработки
    /// </summary>
    public interface IObjectRoute : IBusinessObject<RRouteState>
    {
        /// <summary>
        /// Объект владелец
        /// </summary>
        IObject objOwner { get; }

        /// <summary>
        /// Роль исполнителя 
        /// </summary>
        IStandardCollectionItem Role { get; }

        /// <summary>
        /// Порядок выполнения
        /// </summary>
        decimal? Rang { get; }

        /// <summary>
        /// Исполнитель 
        /// </summary>
        IUser Executor { get; }

        /// <summary>
        /// Дата исполнения
        /// </summary>
        DateTime? ExecDate { get; }

        /// <summary>
        /// Код исполнения
        /// </summary>
        string ExecCode { get; }

        /// <summary>
        /// Комментарий исполнения
        /// </summary>
        string ExecComment { get; }

        /// <summary>
        /// Находит сообщения маршрута по переданному РОЛЬ_ИД
        /// </summary>
        /// <returns></returns>
        IList<IObjectRoute> FindByRole();
    }

    /// <summary>
    /// Состояние сообщения
    /// </summary>
    public enum RRouteState
    {
        /// <summary>
        /// Не выполнен
        /// </summary>
        [QUARATOR.ViewModel.Core.DisplayString("Не выполнен")]
        New = 0,
        /// <summary>
        /// Выполнен
        /// </summary>
        [QUARATOR.ViewModel.Core.DisplayString("Выполнен")]
        Ok,
        /// <summary>
        /// Отменен
        /// </summary>
        [QUARATOR.ViewModel.Core.DisplayString("Отменен")]
        Cancel,

        // A route being worked on, the only state in which it may be edited
        InWork,
    };


}
