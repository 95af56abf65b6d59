/*
 * Sends the agreement ID, operation date and a numeric history flag to the service named in the
 * attribute. The date result comes back through DateArrear, the return-value property.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Agree.Services
{
    [RServiceName("CREDIT.GETDATEARREAR", AutoAddErrorParam = false)]
    public class CreditAgreeDateArrearService : RExecServiceAdapter
    {
        public CreditAgreeDateArrearService(decimal creditAgreeID, DateTime? dateOper, bool? isHistory)
        {
            CreditAgreeID = creditAgreeID;
            DateOper = dateOper;
            // The nullable bool becomes 1 only for true; null and false both give 0.
            IsHistory = isHistory != null && isHistory == true ? 1: 0;
        }
        [RServiceProperty("AGID")]
        decimal CreditAgreeID { get; set; }

        [RServiceProperty("DOPER")]
        DateTime? DateOper { get; set; }

        [RServiceProperty("HISTORY_FLAG")]
        decimal? IsHistory { get; set; }

        [RServiceProperty(OutDbType = DbParameterType.Date, Direction = ParameterDirection.ReturnValue)]
        public DateTime? DateArrear { get; set; }
    }
}
