/*
 * Carries the restriction ID for the delete routine; its InputOutput direction is inherited by the
 * insert and update services built on this class.
 */
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Business.Core.Internal
{
    [RServiceName("OBJECT_LINK.TypicalRestrict_Delete", AutoAddErrorParam = true)]
    internal class RTypicalRestrictDeleteService : RExecServiceAdapter
    {
        [RServiceProperty("p_nRestrictID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal TypicalRestrictID { get; set; }
    }
}
