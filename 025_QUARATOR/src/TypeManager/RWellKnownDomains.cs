/*
 * Maps well-known domain names to fixed numeric codes; the declaration order does not follow the
 * numbers.
 */
namespace QUARATOR.TypeManager
{
    public enum RWellKnownDomains
    {
        Binary = 14,
        Boolean = 13,
        Date = 3,
        Number = 1,
        Object = 12,
        String = 2,
        Image = 22,
        Summa = 8,
        Currency = 4
    }
}
