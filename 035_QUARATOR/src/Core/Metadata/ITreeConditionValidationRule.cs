/*
 * Describes a validation rule that adds a condition tree to the base validation rule contract. The
 * report-based rule interface builds on this one.
 */
namespace QUARATOR.Core.Metadata {
    using System.Security;
    using System.Security.Principal;
    using System.Security.Permissions;

    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core.Metadata;
    using QUARATOR.Common;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.Core;

    public interface ITreeConditionValidationRule : IValidationRule {
        IConditionTree ConditionTree {get;}
    }
}
