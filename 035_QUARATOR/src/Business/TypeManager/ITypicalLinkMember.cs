using System;
using System.Collections.Generic;
using QUARATOR.Collection;
using QUARATOR.Core.AdditionalInfo.Attribute;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Описывает участника в типовой связи
    /// </summary>
    public interface ITypicalLinkMember : IObject
    {
        /// <summary>
        /// The typical link that this member structure belongs to.
        /// </summary>
        ITypicalLink TypicalLink { get; }
        /// <summary>
        /// Для типовой связи между локальным объектом и проxи-объектом указывается хак - тип локального объекта.
        /// Необходимо для корректного построения бизнес-объекта (приведение IObject в ILocalObject).
        /// </summary>
        IStandardCollectionItem PrimaryMemberType { get; }
        /// <summary>
        /// Ссылка на роль второго участника
        /// </summary>
        long SecondaryMemberTypeID { get; }
        /// <summary>
        /// Для типовой связи между элементом и набором указывается роль. Обязателен первичный ключ.
        /// </summary>
        decimal SecondaryMemberRoleID { get; }
        /// <summary>
        /// The type and role of the owning (first) participant. These pair with
        /// SecondaryMemberTypeID and SecondaryMemberRoleID when FindLinkMember searches.
        /// </summary>
        long PrimaryMemberTypeID { get; }
        /// <summary>
        /// The role ID of the first participant. It is decimal to match the role keys used by
        /// FindLinkRole.
        /// </summary>
        decimal PrimaryMemberRoleID { get; }
        /// <summary>
        /// Тип(ы) объектов (объект) которые могут быть напротив указанного типа объекта с указанной ролью в иерархии системы 
        /// указывается через десятичную запятую
        /// </summary>
        string PrimaryMemberAdjacentFilter { get; }
        /// <summary>
        /// The flag string for the primary side of the link. Its format is not defined here.
        /// </summary>
        string PrimaryMemberFlags { get; }
        /// <summary>
        /// Для типовой связи между локальным объектом и проxи-объектом указывается хак - тип локального объекта.
        /// Необходимо для корректного построения бизнес-объекта (приведение IObject в ILocalObject).
        /// </summary>
        IStandardCollectionItem SecondaryMemberType { get; }
        /// <summary>
        /// The flag string for the secondary side of the link. Its format is not defined here.
        /// </summary>
        string SecondaryMemberFlags { get; }
        /// <summary>
        /// Типовая связь может иметь несколько альтернативных структур
        /// отличающихся типом первого объекта и ролью, в которой он выступает.
        /// а SecondMemberAdjacentFilter указывает тип напротив и поэтом вы должны его указать
        /// причем отличный от OwnerType, поскольку мы не можем и так опиисывать типовую связь между одним и тем же типом ролями деревом.
        /// 
        /// Получить тип(ы) объектов (объект) которые могут быть напротив указанного типа объекта с указанной ролью в иерархии системы 
        /// указывается через десятичную запятую
        /// </summary>
        string SecondaryMemberAdjacentFilter { get; }
        /// <summary>
        /// Указывает тип объекта который объект соседнего владельца, который предоставляет себя для пробрасывания параметра функции
        /// GetAdjacent. Существует standard-параметр THIS, который указывает на объект владельца-сосед, а не
        /// который получается непосредственно из БД из-за ссылочной структуры.
        /// </summary>
        string PrimaryMemberAdjacent { get; }
        /// <summary>
        /// The counterpart of PrimaryMemberAdjacent for the secondary side. It names the object
        /// that gives the adjacent value for that side.
        /// </summary>
        string SecondaryMemberAdjacent { get; }
        /// <summary>
        /// Получить признак состояния ссылки, определяющий ее действующее \ не действующее состояние, либо признак 
        /// пользовательской ссылки
        /// </summary>
        RTypicalLinkMemberState State { get; }

        /// <summary>
        /// Получить объект типовых ролей типовой связи для первого участника, если есть.
        /// Если роли нет то типовая связь была открыта в обратную сторону, по второму участнику к первому.
        /// </summary>
        ITypicalLinkRole PrimaryMemberRole { get; }
        /// <summary>
        /// Получить объект типовых ролей типовой связи для второго участника.
        /// </summary>
        ITypicalLinkRole SecondaryMemberRole { get; }
        /// <summary>
        /// Получить ссылку на текущий объект
        /// </summary>
        /// <param name="firstObject">первый объект</param>
        /// <param name="secondObject">второй объект</param>
        /// <returns>возвращается значение -ссылка на данный объект</returns>
        IObjectLink GetLink(IObject firstObject, IObject secondObject);
        /// <summary>
        /// Получить ссылку на текущий объект
        /// Владельцем ссылки всегда выступает первый объект(объект который владеет)
        /// </summary>
        /// <param name="firstObject">первый объект</param>
        /// <param name="secondObject">второй объект</param>
        /// <param name="DBeg">дата начала</param>
        /// <param name="DEND">дата окончания</param>
        /// <returns>объект ссылка</returns>
        /// <param name="user">Вводящий пользователь</param>
        /// <param name="comment">комментарий</param>
        IObjectLink GetLink(IObject firstObject, IObject secondObject, DateTime? DBEG, DateTime? DEND, IUser user, string comment);
        /// <summary>
        /// Получить идентификатор состояния объекта по символьному опеределению состояния;
        /// вполне возможно, что опредление состояния объекта будет задаваться по другому, например new object[]{"SYSTEM_DOCUMENT_STATES"."NAME"}, или по номер стадии. Это потребует доработки
        /// </summary>
        /// <returns>идентификатор состояния определенного объекта; либо null, если объект не найдем, либо пустой результат</returns>
        decimal? GetMemberFindOperationID(string opdef, INamedNullableValueList param);
        /// <summary>
        /// An overload that finds the operation from the owner type ID instead of a symbolic state
        /// definition. Like the other overload, it returns null when nothing is found.
        /// </summary>
        decimal? GetMemberFindOperationID(long OwnerTypeID, INamedNullableValueList param);
    }
    /// <summary>
    /// A collection of link members that also implements the non-generic ICollection, so code that
    /// does not use generics can still work with it.
    /// </summary>
    public interface ITypicalLinkMemberCollection : ICollection<ITypicalLinkMember>, System.Collections.ICollection
    {
        new int Count { get; }

        /// <summary>
        /// Looks a member up by its own ID.
        /// </summary>
        ITypicalLinkMember FindLinkMember(decimal typicalLinkMemberID);

        /// <summary>
        /// Находит участника, соответствующего передаваемым параметрам
        /// </summary>
        /// <param name="OwnerType"></param>
        /// <param name="MemberType"></param>
        /// <param name="OwnerRole"></param>
        /// <param name="MemberRole"></param>
        /// <returns></returns>
        ITypicalLinkMember FindLinkMember(long OwnerType, long MemberType, decimal? OwnerRole, decimal? MemberRole);
    }

    /// <summary>
    /// Описывает половину типовой связи со стороны второго объекта (не владеющую), либо со стороны первого объекта (владеющую) - в зависимости от точки зрения.
    /// </summary>
    public interface ITypicalLinkMemberHalf
    {
        /// <summary>
        /// Класс соседнего объекта (физический тип объекта)
        /// </summary>
        long MemberTypeID { get; }
        /// <summary>
        /// Содержит список разделенных ";" типов объектов, которые могут быть напротив текущего объекта. При обращении к объекту-своду будет возвращен пустой массив.
        /// </summary>
        string MemberAdjacentFilter { get; }
        /// <summary>
        /// The flag string for this half of the link.
        /// </summary>
        string MemberFlags { get; }
        /// <summary>
        /// Ссылка на документ, которая определяет сосед-объект для текущего типового объекта. Класс соседнего объекта определется в MEMBER_ADJACENT_FILTER
        /// При этом FormulaCode может быть НЕ заполнен, но REFERENTITY должно быть заполнено
        /// </summary>
        string MemberAdjacent { get; }
        /// <summary>
        /// Роль данного объекта в типовой связи. Должна отличаться от роли соседнего объекта (кроме случая, когда данный объект - системная коллекция, а соседний объект - элемент этой коллекции)
        /// </summary>
        ITypicalLinkRole MemberRole { get; }

    }

    /// <summary>
    /// Описывает роль в типовой связи
    /// </summary>
    public interface ITypicalLinkRole : IObject, IName
    {
        /// <summary>
        /// Получить объект типовой связи владеющий данной ролью
        /// </summary>
        ITypicalLink TypicalLink { get; }
    }
    /// <summary>
    /// The roles of one typical link, searchable by role ID.
    /// </summary>
    public interface ITypicalLinkRoleCollection : ICollection<ITypicalLinkRole>, System.Collections.ICollection
    {
        new int Count { get; }

        /// <summary>
        /// Looks a role up by its ID. The ID is decimal, like SecondaryMemberRoleID and
        /// PrimaryMemberRoleID.
        /// </summary>
        ITypicalLinkRole FindLinkRole(decimal typicalLinkRoleID);
    }
}
