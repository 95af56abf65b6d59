/*
 * Passes an agreement ID and an optional operation date, both fixed at construction, to the
 * service named in the attribute. The resulting date comes back in DateArrear, the only public
 * property and the one marked as the return value.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Agree.Services
{
    [RServiceName("CREDIT.GETPERCENTDATEARREAR", AutoAddErrorParam = false)]
    public class CreditAgreeDatePercentArrearService : RExecServiceAdapter
    {
        public CreditAgreeDatePercentArrearService(decimal creditAgreeID, DateTime? dateOper)
        {
            CreditAgreeID = creditAgreeID;
            DateOper = dateOper;
        }
        [RServiceProperty("AGID")]
        decimal CreditAgreeID { get; set; }

        [RServiceProperty("DOPER")]
        DateTime? DateOper { get; set; }

        [RServiceProperty(OutDbType = DbParameterType.Date, Direction = ParameterDirection.ReturnValue)]
        public DateTime? DateArrear { get; set; }
    }
}
