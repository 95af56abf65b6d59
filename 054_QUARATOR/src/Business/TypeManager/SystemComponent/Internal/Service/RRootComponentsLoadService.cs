using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Загружает корневые системные компоненты
    /// </summary>

#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "LoadRootComponents")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Загружает корневые системные компоненты")] 
#endif
    [RReadCollection("COMPONENT_MANAGER.LoadRootComponents", Method = RReadMethod.Procedure)]
    internal class RRootComponentsLoadService : RCollectionServiceAdapter
    {
        public RRootComponentsLoadService(RObjectStandardTypes componentTypeID)
        {
            this.ComponentTypeID = (decimal)componentTypeID;
        }

        [RServiceProperty("p_nComponentTypeID")]
        public decimal ComponentTypeID { get; set; }
    }
}
