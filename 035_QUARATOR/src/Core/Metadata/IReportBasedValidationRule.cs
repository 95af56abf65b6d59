/*
 * Describes a validation rule that names the IReport it is tied to and inherits a condition tree
 * from its base interface.
 */
namespace QUARATOR.Core.Metadata {
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Principal;

    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Business.TypeManager.Report;

    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Common;

    public interface IReportBasedValidationRule : ITreeConditionValidationRule{
        IReport Report { get;}
    }
}
