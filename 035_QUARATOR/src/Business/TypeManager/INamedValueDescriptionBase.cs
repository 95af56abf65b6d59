/*
 * The minimal named-value contract: a name, possible values and the domain of the value.
 */
namespace QUARATOR.Business.TypeManager
{
    using QUARATOR.Business.Core;

    public interface INamedValueDescriptionBase : IName, IHavePossibleValues
    {
        IDomain Domain { get; }
    }
}
