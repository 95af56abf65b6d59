using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Обновляет связь между компонентами
    /// </summary>

#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "ComponentLink_Update")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Обновляет связь между компонентами")] 
#endif
    [RServiceName("COMPONENT_MANAGER.ComponentLink_Update", AutoAddErrorParam = true)]
    internal class RComponentLinkUpdateService : RComponentLinkInsertService
    {
    }
}
