/*
 * Save adapter that sends one limit-activity entry of a source document as procedure parameters.
 * Each parameter is read from the entry when the adapter runs, so LimitActivity must be set before
 * execution. Enumerations are sent as their integer codes, booleans as 1 or 0, and numeric values
 * pass through as nullable decimals.
 */
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Funds;

namespace QUARATOR.Business.Card.Services
{
    [RServiceName("RCARD.N24_SAVE", AutoAddErrorParam = false)]
    class RSaveSourceDocLimitActivity : RExecServiceAdapter
    {
        public RSaveSourceDocLimitActivity(RSourceDocLimitActivity limitActivity)
            : base()
        {
            LimitActivity = limitActivity;
        }

        [RNonServiceProperty]
        public RSourceDocLimitActivity LimitActivity { get; set; }

        /// <summary>
        /// The document ID and the activity variant come from the entry and form the same key the
        /// single-entry delete adapter sends.
        /// </summary>
        [RServiceProperty("p_nSEID")]
        private decimal? SEID => LimitActivity.OperationDocumentID;
        [RServiceProperty("p_nACVR")]
        private decimal? ACVR => (int)LimitActivity.ActivityVariant;

        /// <summary>
        /// The currency parameter is always sent as null.
        /// </summary>
        [RServiceProperty("p_nCURC")]
        private decimal? CURC => null;

        [RServiceProperty("p_nAFMT")]
        private decimal? AFMT => (int)LimitActivity.LimitActivationMethodType;

        /// <summary>
        /// A reset of the control period maps true to 1 and false to 0.
        /// </summary>
        [RServiceProperty("p_nAFRS")]
        private decimal? AFRS => LimitActivity.ActivityControlPeriodReset ? 1 : 0;
        [RServiceProperty("p_nAFUN")]
        private decimal? nAFUN => (int)LimitActivity.LimitTimeUnitType;
        [RServiceProperty("p_nAFPO")]
        private decimal? AFPO => LimitActivity.ActivityPeriodPoint;
        [RServiceProperty("p_nAFLN")]
        private decimal? AFLN => LimitActivity.ActivityLengthPeriod;
        [RServiceProperty("p_nAFCA")]
        private decimal? AFCA => LimitActivity.ActivityCountAllPeriod;
        [RServiceProperty("p_nAFCC")]
        private decimal? AFCC => LimitActivity.ActualConstantCurrency;
        [RServiceProperty("p_nAFCR")]
        private decimal? AFCR => LimitActivity.ActivityCountRetailPeriod;
        [RServiceProperty("p_nAFCT")]
        private decimal? AFCT => LimitActivity.ActualCashConstant;
        [RServiceProperty("p_nAFAA")]
        private decimal? AFAA => LimitActivity.ActivityAmountAllPeriod;
        [RServiceProperty("p_nAFAC")]
        private decimal? AFAC => LimitActivity.ActivityAmountCashPeriod;
        [RServiceProperty("p_nAFAR")]
        private decimal? AFAR => LimitActivity.ActivityAmountRetailPeriod;
        [RServiceProperty("p_nAFAT")]
        private decimal? AFAT => LimitActivity.ActivityAmountTransferPeriod;
        [RServiceProperty("p_nACLF")]
        private decimal? ACLF => (int)LimitActivity.ActivityLimitValidateType;
        /// <summary>
        /// Sent as 1 when the entry's New flag is true and 0 otherwise, so the procedure receives
        /// the entry's New state.
        /// </summary>
        [RServiceProperty("p_nNew")]
        private decimal? IsNew => LimitActivity.New ? 1 : 0;
    }
}
