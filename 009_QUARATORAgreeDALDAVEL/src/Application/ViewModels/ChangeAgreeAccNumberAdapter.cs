/*
 * Packs an agreement id, an mbst value, a date and an integer flag into an adapter for the
 * AC.ChangeAgreeAccNumber service named in its attribute, each value going out under the parameter
 * name in its RServiceProperty attribute.
 */
using System;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    using QUARATOR.Common;

    [RServiceName("AC.ChangeAgreeAccNumber", AutoAddErrorParam = true, ThisOnly = true)]
    public class ChangeAgreeAccNumberAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// All four values are required; the constructor only copies them, and the public setters
        /// can change them later.
        /// </summary>
        public ChangeAgreeAccNumberAdapter(decimal agid, decimal mbst, DateTime dtex, int flag)
        {
            Agid = agid;
            Mbst = mbst;
            Dtex = dtex;
            Flag = flag;
        }

        [RServiceProperty("p_AGID")]
        public decimal Agid { get; set; }

        [RServiceProperty("p_MBST")]
        public decimal Mbst { get; set; }

        [RServiceProperty("p_DTEX")]
        public DateTime Dtex { get; set; }

        [RServiceProperty("p_FLAG")]
        public int Flag { get; set; }
    }
}
