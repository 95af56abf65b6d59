/*
 * Base contract for restrictions that offer possible values. It adds flags for whether the value
 * is editable and whether several values may be selected.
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
    using QUARATOR.Business.Core.AdditionalInfo;

    public interface IMultiValueRestriction : IValueRestriction, IHavePossibleValues {
        bool IsEditable {get;}
        bool IsMultiSelection { get; }
    }
}
