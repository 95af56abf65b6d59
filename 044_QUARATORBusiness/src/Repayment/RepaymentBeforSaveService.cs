/*
 * Wraps the before-save early-repayment validation service. It holds eight values, each tagged
 * with a parameter name and set once by the constructor; all of them may be null.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Repayment
{
    [RServiceNameAttribute("REPAY_CREATE.EarlyRepayment_BS_Validate", AutoAddErrorParam = true)]
    public class RepaymentBeforSaveService : RExecServiceAdapter
            {
                /// <summary>
                /// These properties are private and nothing in this class reads them, so they can
                /// be reached only by reflection over their attributes.
                /// </summary>
                [RServicePropertyAttribute("p_nSEID")]
                private decimal? SEID { get; set; }

                [RServicePropertyAttribute("p_nDCID")]
                private decimal? DCID { get; set; }

                [RServicePropertyAttribute("p_nDCTP")]
                private decimal? DCTP { get; set; }

                [RServicePropertyAttribute("p_nSDID")]
                private decimal? SDID { get; set; }

                [RServicePropertyAttribute("p_nSTYP")]
                private decimal? STYP { get; set; }

                [RServicePropertyAttribute("p_dtVALD")]
                private DateTime? VALD { get; set; }

                [RServicePropertyAttribute("p_sFLAG")]
                private string FLAG { get; set; }

                [RServicePropertyAttribute("p_sDNUM")]
                private string DNUM { get; set; }

                /// <summary>
                /// Each argument is stored as given, null included; ID feeds SEID and the rest feed
                /// the properties of the same name.
                /// </summary>
                public RepaymentBeforSaveService(decimal? ID, decimal? DCID, decimal? DCTP, decimal? SDID, decimal? STYP, DateTime? VALD, string FLAG, string DNUM)
                {
                    SEID = ID;
                    // The parameters shadow the properties of the same name, so this. is required.
                    // Without it each line would assign a parameter to itself and leave the
                    // property null.
                    this.DCID = DCID;
                    this.DCTP = DCTP;
                    this.SDID = SDID;
                    this.STYP = STYP;
                    this.VALD = VALD;
                    this.FLAG = FLAG;
                    this.DNUM = DNUM;
                }
            }
        }
