using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Загружает коллекцию UIN типовых операций
    /// </summary>

#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "LoadComponentLinks")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Загружает коллекцию UIN типовых операций")] 
#endif
    [RReadCollection("COMPONENT_MANAGER.LoadComponentLinks", Method = RReadMethod.Procedure)]
    internal class RComponentLinksLoadService : RCollectionServiceAdapter
    {
        public RComponentLinksLoadService(decimal componentID, decimal componentTypeID)
        {
            this.ComponentID = componentID;
            this.ComponentTypeID = componentTypeID;
        }

        [RServicePropertyAttribute("p_nComponentID")]
        public decimal ComponentID { get; set; }

        [RServicePropertyAttribute("p_nComponentTypeID")]
        public decimal ComponentTypeID { get; set; }

    }
}
