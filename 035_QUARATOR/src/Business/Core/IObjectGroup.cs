using System;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Группа обьектов присвоения баланссового счета, условие 
    /// </summary>
    public interface IObjectGroup : IBusinessObject<RObjectGroupState>
    {
        /// <summary>
        /// Типовая связь, на основе которой формируется группа
        /// </summary>
        ITypicalLink TypicalLink { get; }

        /// <summary>
        /// Создатель группы
        /// </summary>
        IUser Creator { get; }

        /// <summary>
        /// Дата создания
        /// </summary>
        DateTime? CreateDate { get; }

        /// <summary>
        /// Дата заверешения
        /// </summary>
        DateTime? EndDate { get; }
        /// <summary>
        /// Start date of the group; like the other dates it is nullable and may be unset.
        /// </summary>
        DateTime? BegDate { get; }

        /// <summary>
        /// Счет
        /// </summary>
        string BankNumber { get; }

        /// <summary>
        /// Кода
        /// </summary>
        decimal? EndEmid { get; }

        /// <summary>
        /// кол-во объектов в группе.
        /// </summary>
        decimal Count { get; }
    }

    /// <summary>
    /// Состояние группы 
    /// </summary>
    public enum RObjectGroupState
    {
        /// <summary>
        /// Определено пользователем
        /// </summary>
        UserDefined = -1,
        /// <summary>
        /// Сформирован трг
        /// </summary>
        Created,
        /// <summary>
        /// Актуальна 
        /// </summary>
        [QUARATOR.ViewModel.Core.DisplayString("Актуальна")]
        Activ,
        /// <summary>
        /// Закрыта
        /// </summary>
        [QUARATOR.ViewModel.Core.DisplayString("Закрыта")]
        Close
    };
}
