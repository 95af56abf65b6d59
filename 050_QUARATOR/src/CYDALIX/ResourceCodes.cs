/*
 * Declares one internal resource code, ORACLE_DATAACCESS.
 */
namespace QUARATOR.CYDALIX
{
    using System.Resources;

    internal enum ResourceCodes
    {
        ORACLE_DATAACCESS
    }
}
