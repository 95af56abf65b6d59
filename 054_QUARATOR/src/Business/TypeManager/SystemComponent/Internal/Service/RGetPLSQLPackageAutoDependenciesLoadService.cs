using System;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Получить список зависимостей для указанного PLSQL пакета
    /// </summary>

#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "GetPLSQLPackageDependencies")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Получить список зависимостей для указанного PLSQL пакета")] 
#endif
    [RReadCollection("COMPONENT_MANAGER.GetPLSQLPackageDependencies", Method = RReadMethod.Procedure)]
    internal class RGetPLSQLPackageAutoDependenciesLoadService : RCollectionServiceAdapter
    {
        public RGetPLSQLPackageAutoDependenciesLoadService(string schemeName, string packageName)
        {
            this.SchemeName = schemeName.ToUpper();
            this.PackageName = packageName.ToUpper();
        }

        [RServicePropertyAttribute("p_sSchemeName")]
        public string SchemeName { get; set; }

        [RServicePropertyAttribute("p_sPackageName")]
        public string PackageName { get; set; }
    }

}
