/*
 * Carries the parameters for the CREDIT.COMPLETE_GRAF service named in its attribute: an agreement
 * id and an ACNC value that every constructor sets, plus two optional identifiers that may stay
 * null.
 */
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Адаптер для выполнения процедуры добавления недостающих записей графиков
    /// </summary>   
    [RServiceName("CREDIT.COMPLETE_GRAF", AutoAddErrorParam = true, ThisOnly = true)]
    public class CompleteSchedulesAdapter : RExecServiceAdapter
    {
        public CompleteSchedulesAdapter(decimal agid, decimal acnc, decimal? frid, decimal? soid)
        {
            this.Agid = agid;
            this.Acnc = acnc;
            this.Frid = frid;
            this.Soid = soid;
        }

        /// <summary>
        /// Shorter form for callers without FRID and SOID; it chains to the full constructor, so
        /// both stay null rather than zero.
        /// </summary>
        public CompleteSchedulesAdapter(decimal agid, decimal acnc)
            : this(agid, acnc, null, null)
        {
        }

        [RServiceProperty("AGID")]
        public decimal Agid { get; set; }

        [RServiceProperty("ACNC")]
        public decimal Acnc { get; set; }

        [RServiceProperty("FRID")]
        public decimal? Frid { get; set; }

        [RServiceProperty("SOID")]
        public decimal? Soid { get; set; }
    }
}
