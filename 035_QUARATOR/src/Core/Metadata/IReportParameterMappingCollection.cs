/*
 * Holds report parameter mappings as an ordered, indexable list. A single mapping can be found
 * from either side: by the report parameter's name or by the attribute's name.
 */
namespace QUARATOR.Core.Metadata {
    using System.Collections;
    using System.Collections.Generic;
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Principal;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Business.TypeManager.Report;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Common;
    using QUARATOR.Business.BankSecurity;
    using QUARATOR.Business.Core;


    public interface IReportParameterMappingCollection : IList<IReportParameterMapping>{
        IReportParameterMapping FindByReportParameterName(string paramName);
        IReportParameterMapping FindByAttributeName(string attrName);
    }
}
