using System;
using System.Collections.Generic;
using QUARATOR.Business.BankTopology;
using QUARATOR.Core.Security;
using QUARATOR.Core.AdditionalInfo.Attribute;
using QUARATOR.Business.Core;
using QUARATOR.Collection;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Описывает типовую связь в системе
    /// </summary>
    public interface ITypicalLink : IObject, IRightSubject
    {
        /// <summary>
        /// получить представление ролей данной типовой связи
        /// </summary>
        ITypicalLinkRoleCollection RoleCollection { get; }
        /// <summary>
        /// The member structures of this link. Each one fixes the type and role on both sides, and
        /// a link can have several alternative structures.
        /// </summary>
        ITypicalLinkMemberCollection MemberCollection { get; }
        /// <summary>
        /// Получить тэг для ограничения доступа к ссылочному объекту
        /// </summary>
        IStandardCollectionItem AccessTag { get; }
        /// <summary>
        /// Получить тэг ограничивающий доступ к исправлению данного ссылочного объекта
        /// </summary>
        IStandardCollectionItem EditTag { get; }
        /// <summary>
        /// Получить ссылку на единственный объект набора данного типа 
        /// </summary>
        long StructID { get; }
        /// <summary>
        /// Указывает, можно ли исправлять данный ссылочный объект сразу после его создания
        /// </summary>
        bool HasRightOnEdit { get; }
        /// <summary>
        /// Получить ссылку на объект
        /// </summary>
        /// <returns>возвращается значение - ссылка на объект</returns>
        IObjectLink GetLink(long objectType1, decimal idObject1, long оbjectType2, decimal idObject2, DateTime? DBEG, DateTime? DEND, decimal EMID, string COMM, int STAT);
        /// <summary>
        /// Получить ссылку на объект
        /// </summary>
        /// <returns>возвращается значение - ссылка на объект</returns>
        IObjectLink TryCreateLink(IObject firstObject, IObject secondObject, DateTime? DBEG, DateTime? DEND, IUser user, string comment, RTypicalLinkMemberState linkState);
        /// <summary>
        /// Создать ссылку
        /// </summary>
        /// <param name="firstObject">Первый объект</param>
        /// <param name="secondObject">Второй объект</param>
        /// <param name="comment">Комментарий</param>
        /// <returns></returns>
        IObjectLink TryCreateLink(IObject firstObject, IObject secondObject, string comment);
        /// <summary>
        /// Попытаться получить ссылку между двумя объектами
        /// </summary>
        /// <param name="firstObject">Первый объект</param>
        /// <param name="secondObject">Второй объект</param>
        /// /// <param name="linkState">действующая или не действующая ссылка</param>
        /// <returns></returns>
        IObjectLink GetLink(IObject firstObject, IObject secondObject, RTypicalLinkMemberState linkState);
        /// <summary>
        /// Попытаться получить ссылку на объект
        /// </summary>
        /// <param name="firstObject">Первый объект</param>
        /// <param name="secondObject">Второй объект</param>
        /// <param name="dbeg">Дата начала</param>
        /// <param name="dend">Дата окончания</param>
        /// <param name="user">Пользователь</param>
        /// <param name="COMM">Комментарий</param>
        /// <returns></returns>
        IObjectLink GetLink(IObject firstObject, IObject secondObject, DateTime? DBEG, DateTime? DEND, IUser user, string COMM, RTypicalLinkMemberState linkState);
        /// <summary>
        /// Попытаться получить ссылку на объект
        /// </summary>
        /// <param name="firstObject">Первый объект</param>
        /// <param name="secondObject">Второй объект</param>
        /// <param name="dbeg">Дата начала</param>
        /// <param name="dend">Дата окончания</param>
        /// <param name="user">Пользователь</param>
        /// <param name="COMM">Комментарий</param>
        /// <returns></returns>
        IObjectLink GetLink(IObject firstObject, IObject secondObject, DateTime? DBEG, DateTime? DEND, IUser user, string COMM, ITypicalLinkMember SecondMember);

        /// <summary>
        /// Получить признак, является ли данная ссылка видимой, т.е. нужно ли на нее отображать ссылки
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Обозначает, является ли ссылка стандартной. Нестандартные ссылки создаются пользователем из интерфейса администрирования системы.
        /// </summary>
        bool IsStandard { get; }
    }

    /// <summary>
    /// The typical links known to the system. Links can be found by a raw ID or by a
    /// StandardTypicalLink code.
    /// </summary>
    public interface ITypicalLinkCollection : ICollection<ITypicalLink>
    {
        /// <summary>
        /// Looks a link up by its ID, which is decimal to match the database keys.
        /// </summary>
        ITypicalLink FindByID(decimal typicalLinkID);
        /// <summary>
        /// An overload that takes a standard link code, so callers do not have to convert the enum
        /// to a number.
        /// </summary>
        ITypicalLink FindByID(StandardTypicalLink typicalLinkID);
    }
}
