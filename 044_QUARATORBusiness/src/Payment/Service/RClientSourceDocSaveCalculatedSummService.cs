/*
 * Sends a client source document's id, its main, fee and small-currency amounts in minimal units,
 * and the main and fee currency ids to SOURCEDOC.Save_N03SummService. It is the only adapter here
 * with AutoAddErrorParam enabled.
 */
#region Using Directives

using QUARATOR.Common;

#endregion

namespace QUARATOR.Business.Payment.Service
{
    [RServiceName("SOURCEDOC.Save_N03SummService", AutoAddErrorParam = true)]
    class RClientSourceDocSaveCalculatedSummService : RExecServiceAdapter
    {
        public RClientSourceDocSaveCalculatedSummService(RClientSourceDoc sourceDoc)
        {
            SourceDoc = sourceDoc;
        }

        /// <summary>
        /// Excluded from the service parameters. Every private getter reads through it, so a null
        /// document fails when the parameters are read.
        /// </summary>
        [RNonServiceProperty]
        public RClientSourceDoc SourceDoc { get; set; }

        [RServiceProperty("p_nSEID")]
        private decimal? SEID
        {
            get { return SourceDoc.ID; }
        }

        [RServiceProperty("p_nSUMM")]
        private decimal? SUMM
        {
            get { return SourceDoc.Sum.AmountInMinimalUnit; }
        }

        [RServiceProperty("p_nAMNC")]
        private decimal? AMNC
        {
            get { return SourceDoc.OperationFeeSum.AmountInMinimalUnit; }
        }

        [RServiceProperty("p_nAMCV")]
        private decimal? AMCV
        {
            // Only the small-currency amount is sent, without its currency id.
            get { return SourceDoc.SmallCurrency.AmountInMinimalUnit; }
        }

        [RServiceProperty("p_nCURC")]
        private decimal? CURC
        {
            get { return SourceDoc.Sum.Currency.ID; }
        }

        [RServiceProperty("p_nFCUR")]
        private decimal? FCUR
        {
            get { return SourceDoc.OperationFeeSum.Currency.ID; }
        }
    }
}
