/*
 * Codes for the system's developers; members get values from zero in declaration order, so
 * inserting one shifts every later code.
 */
namespace QUARATOR.Core
{
    /// <summary>
    /// Кодификатор разработчиков, участвующих в системе
    /// </summary>
    public enum Developer
    {
        Seliverstov,
        Shestakov,
        Ezhov,
        Neelov,
        Khataev,
        Kudryavtsev,
        Ostanin,
        Vlasenko,
        Gusarov,
        Molchanov,
        Sadretdinov,
        Zherebtcov,
        Pavlenko,
        Egorov,
        Mann
    }
}
