using System;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Получить список зависимостей для указанного ADT_TYPE
    /// </summary>

#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "GetTypeDependencies")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Получить список зависимостей для указанного ADT_TYPE")] 
#endif
    [RReadCollection("COMPONENT_MANAGER.GetTypeDependencies", Method = RReadMethod.Procedure)]
    internal class RGetOracleTypeAutoDependenciesLoadService : RCollectionServiceAdapter
    {
        public RGetOracleTypeAutoDependenciesLoadService(string schemeName, string typeName)
        {
            this.SchemeName = schemeName.ToUpper();
            this.TypeName = typeName.ToUpper();
        }

        [RServicePropertyAttribute("p_sSchemeName")]
        public string SchemeName { get; set; }

        [RServicePropertyAttribute("p_sTypeName")]
        public string TypeName { get; set; }
    }

}
