/*
 * Describes a call to CREDIT.GET_DEBTSFIX_DATE that sends an agreement id, an operation date and
 * two numeric flags, and receives a nullable date as the function result. The constructors chain:
 * each longer overload first applies the defaults of the shorter one, then overrides one more
 * flag.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    [RServiceName("CREDIT.GET_DEBTSFIX_DATE",
    ThisOnly = true, AutoAddErrorParam = false)]
    public class GetDebtFixDateAdapter : RExecServiceAdapter
    {
        public GetDebtFixDateAdapter(decimal agid, DateTime begd)
        {
            Agid = agid;
            Begd = begd;
            // These are the defaults every overload starts from, CalcFlag 0 and DayFlag 1. For
            // example, new GetDebtFixDateAdapter(a, d, 2) ends with CalcFlag 2 and DayFlag 1.
            CalcFlag = 0;
            DayFlag = 1;
        }

        public GetDebtFixDateAdapter(decimal agid, DateTime begd, decimal calcFlag)
            : this(agid, begd)
        {
            CalcFlag = calcFlag;
        }


        public GetDebtFixDateAdapter(decimal agid, DateTime begd, decimal calcFlag, decimal dayFlag)
            : this(agid, begd, calcFlag)
        {
            DayFlag = dayFlag;
        }

        [RServiceProperty("AGID")]
        public decimal Agid { get; set; }

        [RServiceProperty("DOPER")]
        public DateTime Begd { get; set; }

        [RServiceProperty("P_CALFLAG")]
        public decimal CalcFlag { get; set; }

        [RServiceProperty("P_DAYFLAG")]
        public decimal DayFlag { get; set; }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue,
        OutDbType = DbParameterType.Date)]
        public DateTime? RetValue { get; set; }
    }
}
