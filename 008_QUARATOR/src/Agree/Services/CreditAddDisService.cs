/*
 * Packs the inputs for the service named in the class attribute into private properties. Each
 * property's attribute binds it to a parameter name. The only thing exposed is the date that comes
 * back as the return value, and every input is set once, in the constructor.
 */
using QUARATOR.Common;
using System;
using System.Data;

namespace QUARATOR.Agree.Services
{
    [RServiceName("CREDIT.ADD_DIS", AutoAddErrorParam = false)]
    public class CreditAddDisService : RExecServiceAdapter
    {
        /// <summary>
        /// Only benchmark, count, pun and addDays are required. sing_flag defaults to 0 and the
        /// last three default to null, so they go out empty unless the caller gives them.
        /// </summary>
        public CreditAddDisService(DateTime benchmark, decimal count, string pun, decimal addDays, decimal sing_flag = 0, DateTime? startdate = null, string bench = null, decimal? startDay = null)
        {
            Benchmark = benchmark;
            Count = count;
            Pun = pun;
            AddDays = addDays;
            SingFlag = sing_flag;
            StartDate = startdate;
            Bench = bench;
            StartDay = startDay;
        }

        [RServiceProperty("BENCHMARK")]
        DateTime Benchmark { get; set; }

        [RServiceProperty("PUV")]
        string Pun { get; set; }

        [RServiceProperty("P_PUN")]
        decimal Count { get; set; }

        [RServiceProperty("P_AD")]
        decimal AddDays { get; set; }

        [RServiceProperty("P_SIGN_FLAG")]
        decimal SingFlag { get; set; }

        [RServiceProperty("P_STARTDATE")]
        DateTime? StartDate { get; set; }

        [RServiceProperty("P_BENCH")]
        string Bench { get; set; }

        [RServiceProperty("P_STARTDAY")]
        decimal? StartDay { get; set; }

        [RServiceProperty(OutDbType = DbParameterType.Date, Direction = ParameterDirection.ReturnValue)]
        public DateTime? Date { get; set; }
    }
}
