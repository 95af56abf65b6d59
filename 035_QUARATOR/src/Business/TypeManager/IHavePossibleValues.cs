/*
 * Lets a domain or description offer allowed values, either as a fixed set or computed from
 * optional named parameters.
 */
namespace QUARATOR.Business.TypeManager
{
    using System.Collections.Generic;
    using QUARATOR.Core;

    public interface IHavePossibleValues
    {
        bool HasPossibleValues { get; }
        INamedValueCollection PossibleValues { get; }
        INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters = null);
    }
}
