/*
 * Inherits every insert parameter; only the routine name differs.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Core.Internal
{
    [RServiceName("OBJECT_LINK.TypicalRestrict_Update", AutoAddErrorParam = true)]
    internal class RTypicalRestrictUpdateService : RTypicalRestrictInsertService
    {
    }
}
