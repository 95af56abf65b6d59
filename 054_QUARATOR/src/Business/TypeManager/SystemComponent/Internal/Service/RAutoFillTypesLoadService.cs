using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Загружает все типы для схемы
    /// </summary>

#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "AutoFillTypes")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Загружает все типы для схемы")] 
#endif
    [RReadCollection("COMPONENT_MANAGER.AutoFillTypes", Method = RReadMethod.Procedure)]
    internal class RAutoFillTypesLoadService : RCollectionServiceAdapter
    {
        public RAutoFillTypesLoadService(string schemeName)
        {
            this.SchemeName = schemeName;
        }

        [RServicePropertyAttribute("p_sSchemeName")]
        public string SchemeName { get; set; }
    }
}
