/*
 * Extends a generic collection of audit rules with two lookups, one by decimal identifier and one
 * by name. Each lookup returns a single IAuditRule, while counting, adding, removing and
 * enumerating come from ICollection.
 */
namespace QUARATOR.Core.Metadata.Audit {
    using System.Collections.Generic;
    using QUARATOR.Data;
    using System.Security;
    using System.Security.Principal;
    using System.Security.Permissions;
    using System.Runtime.Serialization.Formatters.Binary;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Common;
    using QUARATOR.Core.Metadata;
    using QUARATOR.Business.UserObject;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Business.Core;
   
    public interface IAuditRuleCollection : ICollection<IAuditRule>{
        IAuditRule FindByID(decimal id);
        IAuditRule FindByName(string name);
    }
}
