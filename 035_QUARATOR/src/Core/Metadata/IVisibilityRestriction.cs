namespace QUARATOR.Core.Metadata {
    using System;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;

    /// <summary>
    /// A rule that decides whether an attribute is visible for an object in a context.
    /// </summary>
    public interface IVisibilityRestriction {
        bool GetResult(IObjectReference obj, Object context, IAttributeValue contextValue);
    }
}
