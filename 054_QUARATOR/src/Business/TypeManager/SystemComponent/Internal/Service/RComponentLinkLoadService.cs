using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Загружает коллекцию UIN для указанного системного компонента
    /// </summary>

#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "LoadComponentLink")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Загружает коллекцию UIN для указанного системного компонента")] 
#endif
    [RReadCollection("COMPONENT_MANAGER.LoadComponentLink", Method = RReadMethod.Procedure)]
    internal class RComponentLinkLoadService : RCollectionServiceAdapter
    {
        public RComponentLinkLoadService(decimal componentLinkID)
        { ComponentLinkID = componentLinkID; }

        [RServicePropertyAttribute("p_nComponentLinkID")]
        public decimal ComponentLinkID { get; set; }
    }
}
