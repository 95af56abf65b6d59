using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Загружает дочерние системные компоненты
    /// </summary>

#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "LoadSubComponents")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Загружает дочерние системные компоненты")] 
#endif
    [RReadCollection("COMPONENT_MANAGER.LoadSubComponents", Method = RReadMethod.Procedure)]
    internal class RSubComponentsLoadService : RCollectionServiceAdapter
    {
        public RSubComponentsLoadService(IObject owner)
        {
            this.ComponentID = owner.ID;
            this.ComponentTypeID = (decimal)owner.TypeID;
        }

        [RServicePropertyAttribute("p_nComponentID")]
        public decimal ComponentID { get; set; }

        [RServicePropertyAttribute("p_nComponentTypeID")]
        public decimal ComponentTypeID { get; set; }
    }
}
