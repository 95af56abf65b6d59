/*
 * Describes a range restriction whose lower and upper bounds are each single-value restrictions
 * rather than raw values.
 */
namespace QUARATOR.Core.Metadata {
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Principal;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Common;
    using QUARATOR.Business.Core;

    public interface IRangeValueRestriction: IValueRestriction {
        IOneValueRestriction MinValue { get;}
        IOneValueRestriction MaxValue { get;}
    }
}
