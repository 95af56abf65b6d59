/*
 * Describes a call to CREDIT.CREATE_GRAF_PROXY with sixteen parameters; unlike the other adapters
 * here, it sets AutoAddErrorParam to true. There are nine constructors, and each shorter one
 * forwards straight to the full sixteen-argument one. The shorter ones fill the arguments they
 * lack with defaults: Flag 0, the later nullable numbers null and Param an empty string. Only the
 * full constructor assigns properties, so a new parameter has to be added there and its default
 * supplied in every shorter overload.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    [RServiceName("CREDIT.CREATE_GRAF_PROXY",
    AutoAddErrorParam = true, ThisOnly = true)]
    public class ProcedureCreateGraf : RExecServiceAdapter
    {
        /// <summary>
        /// This is the shortest form. For example, new ProcedureCreateGraf(id, acc, date, 1000m,
        /// null, 12, null, "") reaches the full constructor with Flag 0, MaxIter through Day null
        /// and Param set to string.Empty.
        /// </summary>
        public ProcedureCreateGraf(decimal agid, decimal acnc, DateTime doper, decimal summ,
        DateTime? dend, decimal nrp, decimal? part, string protocol)
            : this(agid, acnc, doper, summ, dend, nrp, part, protocol, 0, null, null, null, null, null, null, string.Empty)
        {
        }

        /// <summary>
        /// Each longer overload takes one more argument, in the same position it has in the full
        /// constructor, and keeps the remaining defaults.
        /// </summary>
        public ProcedureCreateGraf(decimal agid, decimal acnc, DateTime doper, decimal summ,
        DateTime? dend, decimal nrp, decimal? part, string protocol, decimal flag)
            : this(agid, acnc, doper, summ, dend, nrp, part, protocol, flag, null, null, null, null, null, null, string.Empty)
        {
        }

        public ProcedureCreateGraf(decimal agid, decimal acnc, DateTime doper, decimal summ,
        DateTime? dend, decimal nrp, decimal? part, string protocol, decimal flag, decimal? maxIter)
            : this(agid, acnc, doper, summ, dend, nrp, part, protocol, flag, maxIter, null, null, null, null, null, string.Empty)
        {
        }

        public ProcedureCreateGraf(decimal agid, decimal acnc, DateTime doper, decimal summ,
        DateTime? dend, decimal nrp, decimal? part, string protocol, decimal flag,
        decimal? maxIter, decimal? osum1)
            : this(agid, acnc, doper, summ, dend, nrp, part, protocol, flag, maxIter, osum1, null, null, null, null, string.Empty)
        {
        }

        public ProcedureCreateGraf(decimal agid, decimal acnc, DateTime doper, decimal summ,
        DateTime? dend, decimal nrp, decimal? part, string protocol, decimal flag,
        decimal? maxIter, decimal? osum1, decimal? opid)
            : this(agid, acnc, doper, summ, dend, nrp, part, protocol, flag, maxIter, osum1, opid, null, null, null, string.Empty)
        {
        }

        public ProcedureCreateGraf(decimal agid, decimal acnc, DateTime doper, decimal summ,
        DateTime? dend, decimal nrp, decimal? part, string protocol, decimal flag,
        decimal? maxIter, decimal? osum1, decimal? opid, decimal? prpp)
            : this(agid, acnc, doper, summ, dend, nrp, part, protocol, flag, maxIter, osum1, opid, prpp, null, null, string.Empty)
        {
        }

        public ProcedureCreateGraf(decimal agid, decimal acnc, DateTime doper, decimal summ
        , DateTime? dend, decimal nrp, decimal? part, string protocol, decimal flag,
        decimal? maxIter, decimal? osum1, decimal? opid, decimal? prpp, decimal? srpp)
            : this(agid, acnc, doper, summ, dend, nrp, part, protocol, flag, maxIter, osum1, opid, prpp, srpp, null, string.Empty)
        {
        }

        public ProcedureCreateGraf(decimal agid, decimal acnc, DateTime doper, decimal summ, DateTime? dend, decimal nrp, 
        decimal? part, string protocol, decimal flag,
        decimal? maxIter, decimal? osum1, decimal?opid, 
        decimal? prpp, decimal? srpp, decimal? day)
            : this(agid, acnc, doper, summ, dend, nrp, part,
            protocol, flag, maxIter, osum1, opid, prpp, srpp, day, string.Empty)
        {
        }

        /// <summary>
        /// The flag argument is a non-nullable decimal but is stored in the nullable Flag property,
        /// so Flag is never null when built through these constructors.
        /// </summary>
        public ProcedureCreateGraf(decimal agid, decimal acnc, DateTime doper, decimal summ, DateTime? dend, decimal nrp,
        decimal? part, string protocol, decimal flag,
        decimal? maxIter, decimal? osum1, decimal? opid,
        decimal? prpp, decimal? srpp, decimal? day, string param)
        {
            Agid = agid;
            Acnc = acnc;
            Doper = doper;
            Summ = summ;
            Dend = dend;
            Nrp = nrp;
            Part = part;
            Protocol = protocol;
            Flag = flag;
            MaxIter = maxIter;
            Osum1 = osum1;
            Opid = opid;
            Prpp = prpp;
            Srpp = srpp;
            Day = day;
            Param = param;
        }

        [RServiceProperty("P_AGID")]
        public decimal Agid { get; set; }

        [RServiceProperty("P_ACNC")]
        public decimal Acnc { get; set; }

        [RServiceProperty("P_DOPER")]
        public DateTime Doper { get; set; }

        [RServiceProperty("P_SUMM")]
        public decimal Summ { get; set; }

        /// <summary>
        /// Dend, Nrp, Part and Protocol are InputOutput parameters, so each one carries a value
        /// both into and out of the procedure.
        /// </summary>
        [RServiceProperty("P_DEND", Direction = ParameterDirection.InputOutput,
        OutDbType = DbParameterType.Date)]
        public DateTime? Dend { get; set; }

        [RServiceProperty("P_NRP", Direction = ParameterDirection.InputOutput,
        OutDbType = DbParameterType.Number)]
        public decimal Nrp { get; set; }

        [RServiceProperty("P_PART", Direction = ParameterDirection.InputOutput,
        OutDbType = DbParameterType.Number)]
        public decimal? Part { get; set; }

        /// <summary>
        /// Protocol is a Varchar2 text parameter, and every constructor requires it explicitly
        /// instead of giving it a default.
        /// </summary>
        [RServiceProperty("P_PROTOCOL", Direction = ParameterDirection.InputOutput,
        OutDbType = DbParameterType.Varchar2)]
        public string Protocol { get; set; }

        /// <summary>
        /// From this parameter on, every parameter is input only.
        /// </summary>
        [RServiceProperty("P_FLAG")]
        public decimal? Flag { get; set; }

        [RServiceProperty("P_MAX_ITER")]
        public decimal? MaxIter { get; set; }

        [RServiceProperty("P_OSUM1")]
        public decimal? Osum1 { get; set; }

        [RServiceProperty("P_OPID")]
        public decimal? Opid { get; set; }

        [RServiceProperty("P_PRPP")]
        public decimal? Prpp { get; set; }

        [RServiceProperty("P_SRPP")]
        public decimal? Srpp { get; set; }

        [RServiceProperty("P_DAY")]
        public decimal? Day { get; set; }

        /// <summary>
        /// Param is the only parameter whose default in the shorter constructors is an empty string
        /// rather than null.
        /// </summary>
        [RServiceProperty("P_PARAM")]
        public string Param { get; set; }
    }
}
