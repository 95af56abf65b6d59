namespace QUARATOR.Core.Metadata {
    using System.Collections.Generic;

    /// <summary>
    /// Attributes that a restriction's parameters depend on.
    /// </summary>
    public interface IParameterAttributeCollection : IList<IParameterAttribute> {
    }
}
