using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Загружает все пакеты для схемы
    /// </summary>

#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "AutoFillPLSQLPackages")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Загружает все пакеты для схемы")] 
#endif
    [RReadCollection("COMPONENT_MANAGER.AutoFillPLSQLPackages", Method = RReadMethod.Procedure)]
    internal class RAutoFillPLSQLPackagesLoadService : RCollectionServiceAdapter
    {
        public RAutoFillPLSQLPackagesLoadService(string schemeName)
        {
            this.SchemeName = schemeName;
        }

        [RServicePropertyAttribute("p_sSchemeName")]
        public string SchemeName { get; set; }
    }

}
