/*
 * Adds one row for an agreement through VIRTUAL_TABLES.ADD_VIRTUAL_N58. It passes eleven
 * parameters, each set once in the constructor, and since their setters are private they do not
 * change afterward.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Agree.Services
{
    /// <summary>
    /// Добавление ЭС ВЗ Прочие условия для документа
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_N58", AutoAddErrorParam = false)]
    internal class N58SaveVirtualService : RExecServiceAdapter
    {
        /// <summary>
        /// The last three arguments are optional and default to null, so a caller that passes eight
        /// arguments leaves OFDT, DTTP and OVDT null.
        /// </summary>
        public N58SaveVirtualService(decimal agid, decimal? tcnt, decimal? tgid, DateTime? dtef, decimal? summ, decimal? agtp, decimal? seid, decimal? bacp, decimal? ofdt = null, string dttp = null, decimal? ovdt = null)
        {
            AGID = agid;
            TCNT = tcnt;
            TGID = tgid;
            DTEF = dtef;
            SUMM = summ;
            AGTP = agtp;
            SEID = seid;
            BACP = bacp;
            OFDT = ofdt;
            DTTP = dttp;
            OVDT = ovdt;

        }

        /// <summary>
        /// AGID is the only non-nullable parameter, so a value is always sent for it, even when it
        /// is 0.
        /// </summary>
        [RServiceProperty("AGID")]
        private decimal AGID { get; set; }


        [RServiceProperty("TCNT")]
        private decimal? TCNT { get; set; }


        [RServiceProperty("TGID")]
        private decimal? TGID { get; set; }


        [RServiceProperty("DTEF")]
        private DateTime? DTEF { get; set; }


        [RServiceProperty("SUMM")]
        private decimal? SUMM { get; set; }


        [RServiceProperty("AGTP")]
        private decimal? AGTP { get; set; }


        [RServiceProperty("SEID")]
        private decimal? SEID { get; set; }


        [RServiceProperty("BACP")]
        private decimal? BACP { get; set; }


        /// <summary>
        /// OFDT and OVDT are numbers and DTTP is text; DTEF is the only date parameter.
        /// </summary>
        [RServiceProperty("OFDT")]
        private decimal? OFDT { get; set; }


        [RServiceProperty("DTTP")]
        private string DTTP { get; set; }


        [RServiceProperty("OVDT")]
        private decimal? OVDT { get; set; }

    }
}
