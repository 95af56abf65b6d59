using System.Collections.Generic;

namespace QUARATOR.Business.Client
{
    /// <summary>
    /// Менеджер Видов Удостоверений Личности клиентов
    /// </summary>
    public interface IClientIdentDocTypeManager
    {
        /// <summary>
        /// Коллекция видов удостоверений клиентов
        /// </summary>
        List<INaturalIdentDocType> ClientIdentDocTypeCollection { get; }

        /// <summary>
        /// Коллекция видов удостоверений клиентов по основным видам
        /// </summary>
        List<INaturalIdentDocType> ClientBaseIdentDocTypeCollection { get; }

        /// <summary>
        /// Вернуть вид удостоверения личности клиента по идентификатору
        /// </summary>
        /// <param name="p_nDCTP">Номер - идентификатор</param>
        /// <returns></returns>
        INaturalIdentDocType Find(decimal p_nDCTP);
    }
}
