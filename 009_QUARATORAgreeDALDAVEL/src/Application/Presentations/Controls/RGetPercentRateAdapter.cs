using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
    /// <summary>
    /// Reads the percent rate that a bank product gives for a rate type, currency, term, date and
    /// sum; the rate comes back as text. The code does not name the database function: its name
    /// and parameter names follow the code's conventions (the Percent package of
    /// Percent.SHEMA_IS_USED, the trailing parameters of INTEREST.RATE).
    /// </summary>
    [RServiceName("Percent.GET_PERCENT_RATE", AutoAddErrorParam = false)]
    internal class RGetPercentRateAdapter : RExecServiceAdapter
    {
        public RGetPercentRateAdapter(decimal agrc, decimal rtyp, decimal curc, DateTime? dtef, DateTime? dtex,
            DateTime? forDate, decimal agreeSum, decimal? insc, decimal expc, decimal tspc, decimal? thss)
        {
            AGRC = agrc;
            RTYP = rtyp;
            CURC = curc;
            DTEF = dtef;
            DTEX = dtex;
            ForDate = forDate;
            AgreeSum = agreeSum;
            INSC = insc;
            EXPC = expc;
            TSPC = tspc;
            THSS = thss;
        }

        /// <summary>Bank product.</summary>
        [RServiceProperty("P_AGRC")]
        public decimal AGRC { get; set; }

        /// <summary>Rate type.</summary>
        [RServiceProperty("P_RTYP")]
        public decimal RTYP { get; set; }

        /// <summary>Currency.</summary>
        [RServiceProperty("P_CURC")]
        public decimal CURC { get; set; }

        /// <summary>Start of the term.</summary>
        [RServiceProperty("P_DTEF")]
        public DateTime? DTEF { get; set; }

        /// <summary>End of the term.</summary>
        [RServiceProperty("P_DTEX")]
        public DateTime? DTEX { get; set; }

        /// <summary>Date the rate is asked for.</summary>
        [RServiceProperty("P_FOR_DATE")]
        public DateTime? ForDate { get; set; }

        /// <summary>Sum the rate depends on.</summary>
        [RServiceProperty("P_AGREE_SUM")]
        public decimal AgreeSum { get; set; }

        [RServiceProperty("P_INSC")]
        public decimal? INSC { get; set; }

        [RServiceProperty("P_EXPC")]
        public decimal EXPC { get; set; }

        /// <summary>Tariff.</summary>
        [RServiceProperty("P_TSPC")]
        public decimal TSPC { get; set; }

        [RServiceProperty("P_THSS_VAL")]
        public decimal? THSS { get; set; }

        /// <summary>The rate, as text.</summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.VarChar, Size = 4000)]
        public string PersentRate { get; set; }
    }
}
