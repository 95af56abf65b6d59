/*
 * Reads StreamRepayment records from the CREDIT.GET_POSTPONEHISTORY collection named in its
 * attribute, filtered by an agreement id and a schedule-record id that go out as numeric input
 * parameters.
 */
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    using System.Data;
    using QUARATOR.Agree.Agree;

    [RReadCollection("CREDIT.GET_POSTPONEHISTORY", AutoAddErrorParam = false, ThisOnly = true)]
    public class HistoryPostponeCollection : RBaseObjectCollection<StreamRepayment>
    {
        #region Constructors

        /// <summary>
        /// The constructor is the only place that sets both ids, which go out as P_AGID and P_MBST.
        /// </summary>
        public HistoryPostponeCollection(decimal agid, decimal mbst)
        {
            this.agid = agid;
            this.mbst = mbst;
        }

        #endregion

        #region Properties
        /// <summary>
        /// ИД кредитного договора
        /// </summary>
        [RServiceProperty("P_AGID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal agid { get; set; }

        /// <summary>
        /// ИД записи в графике
        /// </summary>
        [RServiceProperty("P_MBST", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal mbst { get; set; }

        #endregion
    }
}
