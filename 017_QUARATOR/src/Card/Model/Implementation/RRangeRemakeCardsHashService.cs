/*
 * Call description for RCARD.CardHash_RemakeForBinRange. It sends the card range's ID and receives
 * error text and error parameters in two output strings.
 */
using System;
using QUARATOR.Common;
using System.Data;


namespace QUARATOR.Card.Model.Implementation
{
    [RServiceName("RCARD.CardHash_RemakeForBinRange", AutoAddErrorParam = false)]
    internal class RRangeRemakeCardsHashService : RExecServiceAdapter
    {
        public RRangeRemakeCardsHashService(RCardRange cardRange) : base()
        {
            this.CardRange = cardRange;
        }

        [RNonServiceProperty]
        public RCardRange CardRange { get; set; }

        /// <summary>
        /// Named p_IBRC here, unlike the p_nIBRC used by the other range services.
        /// </summary>
        [RServiceProperty("p_IBRC")]
        private decimal CardRangeID { get { return this.CardRange.ID; } }

        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 32000)]
        public string Errors { get; set; }

        [RServiceProperty("p_sErrorParameters", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 32000)]
        public string ErrorParameters { get; set; }
    }
}
