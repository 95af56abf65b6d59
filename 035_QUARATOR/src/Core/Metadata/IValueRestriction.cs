/*
 * Root contract for attribute value restrictions. TryCheckValue takes a collection of possible
 * values and returns an error collection. CheckValue takes no possible values and returns nothing,
 * and both receive the object, the value list and the attribute value.
 */
namespace QUARATOR.Core.Metadata {
    using System;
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
    using QUARATOR.Business.Core.AdditionalInfo;

    public interface IValueRestriction{
        IErrorCollection TryCheckValue(IObjectReference obj, ICollection<INamedValue> possibleValues, IList value, IAttributeValue attrVal);
        void CheckValue(IObjectReference obj, IList value, IAttributeValue attrVal);
        IAttribute Attribute { get; }
    }
}
