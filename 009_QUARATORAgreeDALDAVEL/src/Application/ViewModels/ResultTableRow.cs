/*
 * A plain data row with no logic: the constructor sets nothing and every property is an
 * auto-property without change notification, so values start null and bound views are not told of
 * later changes.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    public class ResultTableRow : RBaseObject
    {
        #region Constructors

        public ResultTableRow()
        {
        }

        #endregion


        #region Properties

        public DateTime? DateEnd { get; set; }

        public DateTime? Begd { get; set; }

        /// <summary>
        /// The S, P and C suffixed properties keep separate date, sum and status-code values side
        /// by side in one row.
        /// </summary>
        public DateTime? PerdS { get; set; }

        public DateTime? PerdP { get; set; }

        public DateTime? PerdC { get; set; }

        public DateTime? Fixd { get; set; }

        public decimal? SummS { get; set; }

        public decimal? SummP { get; set; }

        public decimal? SummC { get; set; }

        public decimal? Nros { get; set; }

        public string Status { get; set; }

        public int? ScdeS { get; set; }

        public int? ScdeP { get; set; }

        public int? ScdeC { get; set; }

        #endregion
    }
}
