/*
 * Describes a validation rule as a metadata object with a base rule, a declaring type and a state.
 * It also has flags for dynamic checks before and after saving, an enabled flag and a check
 * method.
 */
namespace QUARATOR.Core.Metadata {
    using System.Windows;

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

    public interface IValidationRule : IMetadataObject {
        IValidationRule BaseValidationRule{get;}
        IType TypeDeclaration { get;}
        ValidationRuleState State { get;}

        bool IsCheckBeforeSavingDynamic { get;}
        bool IsCheckAfterSavingDynamic { get;}
        /// <summary>
        /// Checks the referenced object with the given save provider and returns the errors found
        /// as an IErrorCollection.
        /// </summary>
        IErrorCollection CheckObject(IObjectReference obj, IRSaveProvider provider);

        bool IsEnabled { get;}
    }
}
