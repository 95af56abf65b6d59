/*
 * Wraps the after-save early-repayment validation service and holds one nullable ID under
 * parameter p_nSEID, set only by the constructor.
 */
using QUARATOR.Common;
namespace QUARATOR.Business.Repayment
{
    [RServiceNameAttribute("REPAY_CREATE.EarlyRepayment_AS_Validate", AutoAddErrorParam = true)]
    public class RepaymentAfterSaveService : RExecServiceAdapter
        {
            [RServicePropertyAttribute("p_nSEID")]
            private decimal? SEID { get; set; }

            public RepaymentAfterSaveService(decimal? ID)
            {
                SEID = ID;
            }
        }
    }
