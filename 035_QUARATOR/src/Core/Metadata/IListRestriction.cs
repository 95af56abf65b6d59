/*
 * Describes a multi-value restriction that also offers possible values. It exposes its entries as
 * an ordered, indexable list of named values.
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

    public interface IListRestriction : IMultiValueRestriction, IHavePossibleValues {
        IList<INamedValue> List{get;}
    }
}
