using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Изменяет компонент в базе данных
    /// </summary>
#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "Component_Update")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Изменяет компонент в базе данных")] 
#endif
    [RServiceName("COMPONENT_MANAGER.Component_Update", AutoAddErrorParam = true)]
    internal class RComponentUpdateService : RComponentInsertService
    {

    }
}
