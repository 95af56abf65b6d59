/*
 * Declares three collections of repayment-stream rows, each read by the stored procedure named in
 * its attribute, with the RServiceProperty properties sent as that procedure's input parameters.
 * StreamsRepaymentCollection reads an agreement's current rows, optionally of one type, and
 * RBaseScheduleRepayment calls Load on it to fill its schedule. HistStreamsRepaymentCollection
 * reads the rows of one history record. ListStreamsRepayment reads an agreement's schedule rows
 * with two optional account parameters. The constructors only set these parameters.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business;
using QUARATOR.Core.Collection;

namespace QUARATOR.Agree.Agree
{
    /// <summary>
    /// Коллекция элементарных записей финансового потока по типу
    /// </summary>
    [RReadCollection("CREDIT.GET_STRM_REPAY", AutoAddErrorParam = false, ThisOnly = true)]
    public class StreamsRepaymentCollection : RBaseObjectCollection<StreamRepayment>
    {
        #region Параметры

        [RServiceProperty("P_AGID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.rInt32)]
        public decimal AgreementId { get; set; }

        /// <summary>
        /// Left null by the one-argument constructor, which is the form RBaseScheduleRepayment
        /// uses, so its read passes no type.
        /// </summary>
        [RServiceProperty("P_TYPE", Direction = ParameterDirection.Input, OutDbType = DbParameterType.rInt16)]
        public int? Type { get; set; }

        #endregion

        public StreamsRepaymentCollection(decimal agid)
        {
            AgreementId = agid;
        }

        /// <summary>
        /// Chains so AgreementId is set before Type; passing null here matches the one-argument
        /// form.
        /// </summary>
        public StreamsRepaymentCollection(decimal agid, int? type) : this(agid) { Type = type; }
    }

    /// <summary>
    /// Коллекция элементарных записей из истории финансового потока
    /// </summary>
    [RReadCollection("CREDIT.GET_HSTRM_REPAY", AutoAddErrorParam = false, ThisOnly = true)]
    public class HistStreamsRepaymentCollection : RBaseObjectCollection<HistStreamRepayment>
    {
        #region Параметры

        /// <summary>
        /// Sent as rInt32 here, while StreamsRepaymentCollection sends its Type as rInt16.
        /// </summary>
        [RServiceProperty("P_TYPE", Direction = ParameterDirection.Input, OutDbType = DbParameterType.rInt32)]
        public int? Type { get; set; }

        [RServiceProperty("P_HTID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.rInt32)]
        public decimal Htid { get; set; }
        #endregion

        /// <summary>
        /// Chains to the htid constructor, so Htid is set before Type.
        /// </summary>
        public HistStreamsRepaymentCollection(decimal htid, int? type)
            : this(htid)
        {
            Type = type;
        }

        public HistStreamsRepaymentCollection(decimal htid)
        {
            Htid = htid;
        }
    }

    /// <summary>
    /// Коллекция строчек графика погашения по-основному долгу и процентам для договора. 
    /// Источник: D035_DEBT, D017_RESERVE
    /// </summary>
    [RReadCollection("CREDIT.GET_N46_REPAYMENT", AutoAddErrorParam = false, ThisOnly = true)]
    public class ListStreamsRepayment : RBaseObjectCollection<StreamRepayment>
    {
        #region Параметры

        /// <summary>
        /// идентификатор договора
        /// </summary>
        [RServiceProperty("P_AGID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.rInt32)]
        public decimal AgreementId { get; set; }

        /// <summary>
        /// acnc_debt goes to P_SSUD_ACNC and acnc_comm to P_OVERDUE_ACNC; match them by attribute,
        /// not by name.
        /// </summary>
        [RServiceProperty("P_SSUD_ACNC", Direction = ParameterDirection.Input, OutDbType = DbParameterType.rInt32)]
        public decimal? acnc_debt { get; set; }

        [RServiceProperty("P_OVERDUE_ACNC", Direction = ParameterDirection.Input, OutDbType = DbParameterType.rInt32)]
        public decimal? acnc_comm { get; set; }

        #endregion

        public ListStreamsRepayment(decimal agid)
        {
            AgreementId = agid;
            // Both account parameters are set to null explicitly, so callers passing only an
            // agreement ID send neither account.
            acnc_debt = null;
            acnc_comm = null;
        }

        public ListStreamsRepayment(decimal agid, decimal? acnc_debt, decimal? acnc_comm)
            : this(agid)
        {
            // The this. prefix is needed because the parameters share the property names.
            this.acnc_debt = acnc_debt;
            this.acnc_comm = acnc_comm;
        }
    }
}
