/*
 * Extends the base named-value description with text, a group name and executing expressions, plus
 * a comparability check against another description.
 */
namespace QUARATOR.Business.TypeManager
{
    using System.Collections.Generic;
    using QUARATOR.Business.Core;

    public interface INamedValueDescription : INamedValueDescriptionBase, IName, IHavePossibleValues
    {
        string Description { get; }

        ICollection<IExecutingExpression> Expressions { get; }

        string GroupName { get; }

        bool IsComparableWith(INamedValueDescription namedValueDescription);
    }
}
