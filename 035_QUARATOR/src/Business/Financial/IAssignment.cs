/*
 * Pairs a read-only text value with the ITemplate it is linked to.
 */
namespace QUARATOR.Business.Financial
{
    public interface IAssignment
    {
        string Value { get; }
        ITemplate Template { get; }
    }
}
