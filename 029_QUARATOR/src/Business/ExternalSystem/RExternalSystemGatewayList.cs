using QUARATOR.Common;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// Коллекция шлюзов внешней системы.
    /// </summary>
    [RReadCollection("EXTERNAL_SYSTEM.ExternalSystemGateways_GetCRS", ColID = "i31gtid", AutoAddErrorParam = false)]
    public class RExternalSystemGatewayList : RObjectCollection<RExternalSystemGateway>
    {
        /// <summary>
        /// Ищет объект по идентификатору.
        /// </summary>
        /// <param name="p_nID">Идентификатор объекта.</param>
        /// <returns>Объект.</returns>
        public RExternalSystemGateway Find(decimal p_nID)
        {
            // Linear scan in collection order; if several items share the ID, the first one wins,
            // and null means no item matched.
            foreach (RExternalSystemGateway l_objItem in this)
            {
                if (l_objItem.ID == p_nID)
                {
                    return l_objItem;
                }
            }
            
            return null;
        }
    }
}
