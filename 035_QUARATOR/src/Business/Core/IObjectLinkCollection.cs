using QUARATOR.Collection;
using QUARATOR.Business.ExternalSystem;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Интерфейс кoлекции связей бизнес-объектов
    /// </summary>
    /// <remarks>
    /// Коллекция. представляющая связи обрабатываемого объекта
    /// с другими
    /// </remarks>
    public interface IObjectLinkCollection : IObjectCollection<IObjectLink>
    {
        /// <summary>
        /// Ищет связь по идентификатору, объекту - члену, идентификатору роли объекта в типовой связи
        /// </summary>
        /// <param name="typicalLinkMemberID">Идентификатор роли объекта в типовой связи</param>
        /// <param name="objMember">Объект - член</param>
        /// <returns>Найденная связь</returns>
        IObjectLink FindLink(decimal typicalLinkMemberID, IObjectReference objMember);

        /// <summary>
        /// Ищет действующую связь по идентификатору, объекту - члену, идентификатору роли объекта в типовой связи
        /// </summary>
        /// <param name="typicalLinkMemberID">Идентификатор роли объекта в типовой связи</param>
        /// <param name="objMember">Объект - член (владелец)</param>
        /// <returns>Найденная действующая связь</returns>
        IObjectLink FindActiveLink(decimal typicalLinkMemberID, IObjectReference objMember);

        /// <summary>
        /// Ищет действующую связь по идентификатору, объекту - члену, идентификатору роли
        /// объекта в типовой связи и роли типового свойства
        /// </summary>
        /// <param name="typicalLinkMemberID">Идентификатор роли объекта в типовой связи</param>
        /// <param name="objMember">Объект - член (владелец)</param>
        /// <param name="p_RoleID">Идентификатор роли типового свойства</param>
        /// <returns>Найденная действующая связь</returns>
        IObjectLink FindActiveLink(decimal typicalLinkMemberID, IObjectReference objMember, decimal p_RoleID);
    }
}
