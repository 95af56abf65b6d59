using System;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Интерфейс связи между объектами
    /// </summary>
    public interface IObjectLink : IBusinessObject<RTypicalLinkMemberState>
    {
        /// <summary>
        /// Типовая связь
        /// </summary>
        ITypicalLink TypicalLink { get; }

        /// <summary>
        /// Типовая связь
        /// </summary>
        ITypicalLinkMember TypicalLinkMember { get; }

        /// <summary>
        /// Объект-владелец
        /// </summary>
        IObject Owner { get; }

        /// <summary>
        /// Роль Владельца в связи
        /// </summary>
        ITypicalLinkRole OwnerTypicalRole { get; }

        /// <summary>
        /// Объект-член
        /// </summary>
        IObject Member { get; }

        /// <summary>
        /// Роль Члена в связи
        /// </summary>
        ITypicalLinkRole MemberTypicalRole { get;}

        /// <summary>
        /// Дата начала 
        /// </summary>
        DateTime? StartDate { get; }

        /// <summary>
        /// Дата завершения
        /// </summary>
        DateTime? EndDate { get; }

        /// <summary>
        ///  Идентификатор юзера который добавил этот член
        /// </summary>
        IUser User { get; }

        /// <summary>
        /// Коментарии
        /// </summary>
        string Comment { get; }

        /// <summary>
        /// Флаг, указывает что связь запрещена к использованию
        /// </summary>
        bool IsDenied { get; }

        /// <summary>
        /// Структурный объект, на котором была создана данная связь
        /// </summary>
        IStructureBaseObject StructObj { get; }

        /// <summary>
        /// Ссылка на типовое свойство исходящей связи
        /// </summary>
        ITypicalLinkMemberHalf OwnerTypicalProperties { get;  }

        /// <summary>
        /// Ссылка на типовое свойство входящей связи
        /// </summary>
        ITypicalLinkMemberHalf MemberTypicalProperties { get;  }
    }
}
