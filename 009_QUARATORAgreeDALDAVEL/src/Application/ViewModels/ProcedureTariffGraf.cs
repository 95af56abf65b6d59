/*
 * Holds the parameters for the CREDIT.TARIFF_GRAF_PROXY service named in its attribute. It has the
 * same shape as ProcedurePercentGraf but carries INSC and RATE in place of PRPP, PART and PARAM.
 * Protocol and Recount are InputOutput, so the call may return new values in them.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Адаптер для выполнения процедуры формирования графика
    /// списания комиссий("COM")
    /// </summary>   
    [RServiceName("CREDIT.TARIFF_GRAF_PROXY", AutoAddErrorParam = true, ThisOnly = true)]
    public class ProcedureTariffGraf : RExecServiceAdapter
    {
        /// <summary>
        /// insc, rate and osum1 are all decimal?, so passing them in the wrong order still
        /// compiles; keep the order insc, rate, osum1.
        /// </summary>
        public ProcedureTariffGraf(decimal agid, decimal acnc, DateTime doper, string protocol, int recount, decimal? summ, DateTime? dend, int? flag, decimal? insc, decimal? rate, decimal? osum1, long? opid)
        {
            this.Agid = agid;
            this.Acnc = acnc;
            this.Doper = doper;
            this.Protocol = protocol;
            // Recount is taken as int and stored in a decimal? property.
            this.Recount = recount;
            // As in the percent adapter, a null sum or flag is sent as 0, never as null.
            this.Summ = summ ?? 0;
            this.Dend = dend;
            this.Flag = flag ?? 0;
            this.Insc = insc;
            this.Rate = rate;
            this.Osum1 = osum1;
            // A long? operation id becomes decimal?; null stays null.
            this.Opid = opid;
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

        [RServiceProperty("P_INSC")]
        public decimal? Insc { get; set; } 

        [RServiceProperty("P_RATE")]
        public decimal? Rate { get; set; }

        [RServiceProperty("P_OSUM1")]
        public decimal? Osum1 { get; set; }

        [RServiceProperty("P_OPID")]
        public decimal? Opid { get; set; }
    }
}
