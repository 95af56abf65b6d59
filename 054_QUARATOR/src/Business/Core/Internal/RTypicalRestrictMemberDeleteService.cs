/*
 * Carries the member ID for the member delete routine; its InputOutput direction lets the derived
 * insert service hand back the generated ID, which RTypicalRestrictMember reads after executing.
 */
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Business.Core.Internal
{
    [RServiceName("OBJECT_LINK.TypicalRestrictMember_Delete", AutoAddErrorParam = true)]
    internal class RTypicalRestrictMemberDeleteService : RExecServiceAdapter
    {
        [RServiceProperty("p_nRestrictMemberID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal RestrictMemberID { get; set; }
    }
}
