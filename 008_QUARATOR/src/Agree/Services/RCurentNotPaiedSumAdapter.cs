/*
 * Calls AGREE.GET_CURRENT_DEBT for one agreement, optionally as of an operation date, and receives
 * the Decimal return value in SUMM.
 */
using System;
using QUARATOR.Business.Agree;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Agree.Services
{
    [RServiceName("AGREE.GET_CURRENT_DEBT",AutoAddErrorParam=false)]
    public class RCurentNotPaiedSumAdapter : RExecServiceAdapter
    {
        #region Service Properties
        /// <summary>
        /// Leaves ODDT null, so P_ODDT carries no date; the second constructor supplies one.
        /// </summary>
        public RCurentNotPaiedSumAdapter(decimal agid)
        {
            this.AGID = agid;
        }
        public RCurentNotPaiedSumAdapter(decimal agid, DateTime operDate)
        {
            this.AGID   = agid;
            this.ODDT   = operDate;
        }
        [RServiceProperty("P_AGID")]
        public decimal AGID
        {
            get;
            set;
        }

        [RServiceProperty("P_ODDT")]
        public DateTime? ODDT
        {
            get;
            set;
        }
        
        /// <summary>
        /// Reads 0 until the return value is stored.
        /// </summary>
        [RServiceProperty("SUMM",Direction=ParameterDirection.ReturnValue,OutDbType=DbParameterType.Decimal)]
        public decimal SUMM
        {
            get;
            set;
        }
        #endregion
    }
}
