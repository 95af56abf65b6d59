/*
 * Calls LIMITS.Get_AddSum_By_Agid for one agreement, with an optional date, and receives the
 * Decimal return value in SUMM.
 */
using System;
using QUARATOR.Business.Agree;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Agree.Services
{
    [RServiceName("LIMITS.Get_AddSum_By_Agid",AutoAddErrorParam=false)]
    public class RGetAddSumAdapter : RExecServiceAdapter
    {
        #region Service Properties

        /// <summary>
        /// Leaves ODDT null; the two-argument constructor sets it.
        /// </summary>
        public RGetAddSumAdapter(decimal agid)
        {
            this.AGID = agid;
        }
        
        public RGetAddSumAdapter(decimal agid,DateTime operDate)
        {
            this.AGID   = agid;
            this.ODDT   = operDate;
        }
        
        [RServiceProperty("AGID")]
        public decimal AGID
        {
            get;
            set;
        }

        /// <summary>
        /// The property is named ODDT, but its parameter tag is VALD.
        /// </summary>
        [RServiceProperty("VALD")]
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
