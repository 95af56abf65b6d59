namespace QUARATOR.Core.Metadata {
    using System;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;

    /// <summary>
    /// A rule that decides whether an attribute is mandatory for an object in a context.
    /// </summary>
    public interface IMandatoryRestriction {
        bool GetResult(IObjectReference obj, Object context, IAttributeValue contextValue);
    }
}
