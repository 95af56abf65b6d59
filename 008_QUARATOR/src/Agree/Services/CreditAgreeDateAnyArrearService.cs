/*
 * Holds the agreement ID, operation date, type and flag for the service named in the attribute,
 * all set once in the constructor. The date result arrives in DateArrear, the only public property
 * and the return value. Every input except the agreement ID may be null.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Agree.Services
{
    [RServiceName("CREDIT.GET_NEXT_N46EXPD", AutoAddErrorParam = false)]
    public class CreditAgreeDateAnyArrearService : RExecServiceAdapter
    {
        public CreditAgreeDateAnyArrearService(decimal creditAgreeID, DateTime? dateOper, decimal? typeArrear, decimal? flag)
        {
            CreditAgreeID = creditAgreeID;
            DateOper = dateOper;
            TypeArrear = typeArrear;
            Flag = flag;
        }

        [RServiceProperty("P_AGID")]
        decimal CreditAgreeID { get; set; }

        [RServiceProperty("P_DATE")]
        DateTime? DateOper { get; set; }

        [RServiceProperty("P_TYPE")]
        decimal? TypeArrear { get; set; }

        [RServiceProperty("P_FLAG")]
        decimal? Flag { get; set; }

        [RServiceProperty(OutDbType = DbParameterType.Date, Direction = ParameterDirection.ReturnValue)]
        public DateTime? DateArrear { get; set; }
    }
}
