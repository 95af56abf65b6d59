/*
 * Adds the owning restriction ID, the member type and the serialized selector text to the
 * inherited InputOutput member ID; RTypicalRestrictMember.VirtSave fills all four before
 * executing.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Core.Internal
{
    [RServiceName("OBJECT_LINK.TypicalRestrictMember_Insert", AutoAddErrorParam = true)]
    internal class RTypicalRestrictMemberInsertService : RTypicalRestrictMemberDeleteService
    {
        [RServiceProperty("p_nRestrictID")]
        public decimal RestrictID { get; set; }

        [RServiceProperty("p_nObjectType")]
        public long MemberTypeID { get; set; }

        [RServiceProperty("p_sObjectFindMethod")]
        public string ObjectFindMethod { get; set; }
    }
}
