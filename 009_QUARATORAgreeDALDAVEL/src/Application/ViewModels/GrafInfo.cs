/*
 * Holds one repayment-schedule row for display: its completion date and, for each of the loan
 * part, interest and commission, an optional date and sum, plus the row total. The s* properties
 * format those dates as current-culture short date strings for the grid. These auto-properties
 * never call NotifyPropertyChanged, so a change made after binding is not announced.
 */
using System;
using QUARATOR.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    public class GrafInfo : ObservableObject
    {
        public GrafInfo()
        {
        }

        /// <summary>
        /// Only the completion date and the total are required, and each date and sum pair may be
        /// null when that part has no payment in the row.
        /// </summary>
        public GrafInfo(DateTime expd,
            DateTime? dateFixLoan,
            decimal? sumPartLoan,
            DateTime? dateFixPerc,
            decimal? sumPerc,
            DateTime? dateFixComm,
            decimal? sumComm,
            decimal totalSum)
        {
            DateComplRepay = expd;
            DateFixLoan = dateFixLoan;
            SumPartLoan = sumPartLoan;
            DateFixPerc = dateFixPerc;
            SumPerc = sumPerc;
            DateFixComm = dateFixComm;
            SumComm = sumComm;
            TotalSum = totalSum;
        }

        public DateTime DateComplRepay { get; set; }
        public string sDateComplRepay { get { return DateComplRepay.ToShortDateString(); } }

        public DateTime? DateFixLoan { get; set; }
        /// <summary>
        /// A null date gives an empty string, so the cell stays blank rather than showing a default
        /// date; the other two s* dates below work the same way.
        /// </summary>
        public string sDateFixLoan { get { return (!DateFixLoan.HasValue) ? string.Empty : DateFixLoan.Value.ToShortDateString(); } }

        public decimal? SumPartLoan { get; set; }

        public DateTime? DateFixPerc { get; set; }
        public string sDateFixPerc { get { return (!DateFixPerc.HasValue) ? string.Empty : DateFixPerc.Value.ToShortDateString(); } }

        public decimal? SumPerc { get; set; }

        public DateTime? DateFixComm { get; set; }
        public string sDateFixComm { get { return (!DateFixComm.HasValue) ? string.Empty : DateFixComm.Value.ToShortDateString(); } }

        public decimal? SumComm { get; set; }

        public decimal TotalSum { get; set; }

    }
}
