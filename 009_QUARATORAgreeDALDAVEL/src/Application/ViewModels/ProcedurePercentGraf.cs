/*
 * Holds the parameters for the CREDIT.PERCENT_GRAF_PROXY service named in its attribute. The
 * constructor copies its arguments into properties bound to P_ parameter names. Protocol and
 * Recount are declared InputOutput, so the call can return new values in them, while the rest are
 * inputs only.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Адаптер для выполнения процедуры формирования графика
    /// гашения начисленных процентов("%%")
    /// </summary>
    [RServiceName("CREDIT.PERCENT_GRAF_PROXY",AutoAddErrorParam=true,ThisOnly=true)]
    public class ProcedurePercentGraf : RExecServiceAdapter
    {
        public ProcedurePercentGraf(decimal agid, decimal acnc, DateTime doper, string protocol, int recount, decimal? summ, DateTime? dend, int? flag, decimal? osum1, long? opid, decimal? prpp, decimal? part, string param)
        {
            this.Agid = agid;
            this.Acnc = acnc;
            this.Doper = doper;
            this.Protocol = protocol;
            // The int recount is widened into the decimal? property that backs the numeric
            // InputOutput parameter.
            this.Recount = recount;
            // A null sum or flag becomes 0 rather than null, so P_SUMM is always a number and
            // P_FLAG is 0 when the caller gives none.
            this.Summ = summ ?? 0;
            this.Dend = dend;
            this.Flag = flag ?? 0;
            this.Osum1 = osum1;
            // Opid arrives as long? and is stored as decimal?, with null staying null.
            this.Opid = opid;
            this.Prpp = prpp;
            this.Part = part;
            this.Param = param;
        }

        [RServiceProperty("P_AGID")]
        public decimal Agid { get; set; }

        [RServiceProperty("P_ACNC")]
        public decimal Acnc { get; set; }

        [RServiceProperty("P_DOPER")]
        public DateTime Doper { get; set; }

        [RServiceProperty("P_PROTOCOL", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar)]
        public string Protocol { get; set; }

        [RServiceProperty("P_RECOUNT", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal? Recount { get; set; }

        [RServiceProperty("P_SUMM")]
        public decimal Summ { get; set; }

        [RServiceProperty("P_DEND")]
        public DateTime? Dend { get; set; }

        [RServiceProperty("P_FLAG")]
        public decimal? Flag { get; set; }

        [RServiceProperty("P_OSUM1")]
        public decimal? Osum1 { get; set; }

        [RServiceProperty("P_OPID")]
        public decimal? Opid { get; set; }

        [RServiceProperty("P_PRPP")]
        public decimal? Prpp { get; set; }

        [RServiceProperty("P_PART")]
        public decimal? Part { get; set; }

        [RServiceProperty("P_PARAM")]
        public string Param { get; set; }
    }
}
