using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Загружает все таблицы для схемы
    /// </summary>

#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "AutoFillTables")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Загружает все таблицы для схемы")] 
#endif
    [RReadCollection("COMPONENT_MANAGER.AutoFillTables", Method = RReadMethod.Procedure)]
    internal class RAutoFillTablesLoadService : RCollectionServiceAdapter
    {
        public RAutoFillTablesLoadService(string schemeName)
        {
            this.SchemeName = schemeName;
        }

        [RServicePropertyAttribute("p_sSchemeName")]
        public string SchemeName { get; set; }
    }

}
