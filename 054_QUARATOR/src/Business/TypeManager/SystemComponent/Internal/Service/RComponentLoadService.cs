using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Загружает коллекцию UIN для указанного системного компонента
    /// </summary>
#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "LoadComponent")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Загружает коллекцию UIN для указанного системного компонента")] 
#endif
    [RReadCollection("COMPONENT_MANAGER.LoadComponent", Method = RReadMethod.Procedure)]
    internal class RComponentLoadService : RCollectionServiceAdapter
    {
        public RComponentLoadService(decimal componentID)
        { m_ComponentID = componentID; }

        private decimal m_ComponentID;
        [RServicePropertyAttribute("p_nComponentID")]
        public decimal ComponentID { get { return m_ComponentID; } }
    }
}
