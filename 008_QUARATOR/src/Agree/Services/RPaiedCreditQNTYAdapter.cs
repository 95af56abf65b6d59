/*
 * Calls AGREE.GET_PAYED_CREDIT_QNTY for one agreement, sent as P_AGID, and receives the Decimal
 * return value in SUMM.
 */
using System;
using QUARATOR.Business.Agree;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Agree.Services
{
    [RServiceName("AGREE.GET_PAYED_CREDIT_QNTY",AutoAddErrorParam=false)]
    public class RPaiedCreditQNTYAdapter : RExecServiceAdapter
    {
        #region Service Properties
        public RPaiedCreditQNTYAdapter(decimal agid)
        {
            this.AGID = agid;
        }

        [RServiceProperty("P_AGID")]
        public decimal AGID
        {
            get;
            set;
        }
             
        /// <summary>
        /// Nothing here assigns SUMM, so it reads 0 until the return value is stored.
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
