/*
 * Declares an audit rule as a metadata object. It exposes another audit rule as its base, the
 * IType it is declared for, and its state as an AuditRuleState, either enabled or disabled.
 */
namespace QUARATOR.Core.Metadata.Audit {
    using QUARATOR.Data;
    using System.Security;
    using System.Security.Principal;
    using System.Runtime.Serialization.Formatters.Binary;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core.Metadata;
    using QUARATOR.Common;
    using QUARATOR.Business.UserObject;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Business.Core;
    
    public interface IAuditRule : IMetadataObject {
        IAuditRule BaseAuditRule { get;}
        IType TypeDeclaration { get;}
        AuditRuleState State { get;}
    }
}
