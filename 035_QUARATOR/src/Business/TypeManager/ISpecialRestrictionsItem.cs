/*
 * Exposes five read-only numeric fields, all int except MBST, which is long.
 */
namespace QUARATOR.Business.TypeManager
{
    public interface ISpecialRestrictionsItem
    {
        int INCD { get; }

        long MBST { get; }

        int RECT { get; }

        int RECV { get; }

        int REFL { get; }
    }
}
