/*
 * Describes a call to CREDIT.GetPostponeForEditSchd that sends an agreement id and an operation
 * date and reads back eleven output parameters: one non-nullable number, six nullable numbers and
 * four nullable dates. The class and all its members are internal, so only code in the same
 * assembly can build it or read its results.
 */
using System;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Interface;
using QUARATOR.Business.Objects;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    [RServiceName("CREDIT.GetPostponeForEditSchd",
       ThisOnly = true, AutoAddErrorParam = false)]
    internal class GetPostponeAdapter : RExecServiceAdapter
    {
        internal GetPostponeAdapter(decimal agid, DateTime opdt)
        {
            Agid = agid;
            Opdt = opdt;
        }

        [RServiceProperty("P_AGID")]
        internal decimal Agid { get; set; }

        [RServiceProperty("P_OPDT")]
        internal DateTime Opdt { get; set; }

        /// <summary>
        /// Unlike the other outputs, Nk is declared non-nullable, so it cannot hold a missing value
        /// and reads 0 until it is assigned.
        /// </summary>
        [RServiceProperty("P_NK", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        internal decimal Nk { get; set; }

        /// <summary>
        /// The six numeric outputs, P_PPN0 to P_PPN5, are nullable, so an absent value stays
        /// distinguishable from zero.
        /// </summary>
        [RServiceProperty("P_PPN0", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        internal decimal? Ppn0 { get; set; }

        [RServiceProperty("P_PPN1", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        internal decimal? Ppn1 { get; set; }

        [RServiceProperty("P_PPN2", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        internal decimal? Ppn2 { get; set; }

        [RServiceProperty("P_PPN3", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        internal decimal? Ppn3 { get; set; }

        [RServiceProperty("P_PPN4", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        internal decimal? Ppn4 { get; set; }

        [RServiceProperty("P_PPN5", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        internal decimal? Ppn5 { get; set; }

        /// <summary>
        /// The date outputs are nullable DateTime values declared with the Date database type, and
        /// they are numbered only from 0 to 3.
        /// </summary>
        [RServiceProperty("P_PPD0", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Date)]
        internal DateTime? Ppd0 { get; set; }

        [RServiceProperty("P_PPD1", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Date)]
        internal DateTime? Ppd1 { get; set; }

        [RServiceProperty("P_PPD2", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Date)]
        internal DateTime? Ppd2 { get; set; }

        [RServiceProperty("P_PPD3", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Date)]
        internal DateTime? Ppd3 { get; set; }
    }
}
