/*
 * Two delete adapters for the limit-activity data of a card source document.
 * RDeleteSourceDocLimitActivity removes one entry, identified by its operation document ID and its
 * activity variant, with the variant enum passed as its integer code.
 * RDeleteAllSourceDocLimitActivity passes only the source document's ID, under a parameter named
 * SEID without the p_n prefix the other parameters use.
 */
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Funds;

namespace QUARATOR.Business.Card.Services
{
    [RServiceName("RCARD.N24_DELETE", AutoAddErrorParam = false)]
    class RDeleteSourceDocLimitActivity : RExecServiceAdapter
    {
        public RDeleteSourceDocLimitActivity(RSourceDocLimitActivity limitActivity)
            : base()
        {
            LimitActivity = limitActivity;
        }

        [RNonServiceProperty]
        public RSourceDocLimitActivity LimitActivity { get; set; }

        [RServiceProperty("p_nSEID")]
        private decimal? SEID => LimitActivity.OperationDocumentID;
        [RServiceProperty("p_nACVR")]
        private decimal? ACVR => (int)LimitActivity.ActivityVariant;
    }

    [RServiceName("RCARD.ARH_DELETE_N24", AutoAddErrorParam = false)]
    class RDeleteAllSourceDocLimitActivity : RExecServiceAdapter
    {
        public RDeleteAllSourceDocLimitActivity(RCardSourceDoc sourceDoc)
            : base()
        {
            SourceDoc = sourceDoc;
        }

        [RNonServiceProperty]
        public RCardSourceDoc SourceDoc { get; set; }

        [RServiceProperty("SEID")]
        private decimal SEID => SourceDoc.ID;
    }
}
