/*
 * Collects validation rules and finds one by decimal id or by name. Two flags report whether the
 * collection has rules for checking before saving and rules for checking after saving.
 */
namespace QUARATOR.Core.Metadata {
    using System.Collections;
    using System.Collections.Generic;
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Principal;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Common;
    using QUARATOR.Business.Core;


    public interface IValidationRuleCollection : ICollection<IValidationRule>{
        IValidationRule FindByID(decimal id);
        IValidationRule FindByName(string name);
        bool IsHasBeforeSavingRules { get;}
        bool IsHasAfterSavingRules { get;}

    }
}
