/*
 * Describes a single-value restriction that adds a constant value, exposed as a string through
 * Value, to the single-value restriction contract.
 */
namespace QUARATOR.Core.Metadata {
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Principal;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Common;
    using QUARATOR.Business.Core.Query;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.Core;

    public interface IConstantValueRestriction : IOneValueRestriction{
        string Value { get;}
    }
}
