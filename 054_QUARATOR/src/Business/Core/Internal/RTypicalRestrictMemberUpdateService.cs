/*
 * Same parameters as the insert service, under the update routine name.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Core.Internal
{
    [RServiceName("OBJECT_LINK.TypicalRestrictMember_Update", AutoAddErrorParam = true)]
    internal class RTypicalRestrictMemberUpdateService : RTypicalRestrictMemberInsertService
    {
    }
}
