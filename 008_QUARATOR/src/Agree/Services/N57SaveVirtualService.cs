/*
 * Passes one RPaymentSettingsLegalAgree to VIRTUAL_TABLES.ADD_VIRTUAL_N57 as tagged parameters.
 * Each private property reads its value from the settings object at the moment it is read, so
 * edits made after construction are picked up, and the object must be non-null by then. The
 * settings object itself is marked RNonServiceProperty and is not sent.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Business.Agree.LegalAgree;

namespace QUARATOR.Agree.Services
{
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_N57", AutoAddErrorParam = false)]
    internal class N57SaveVirtualService : RExecServiceAdapter
    {
        public N57SaveVirtualService(RPaymentSettingsLegalAgree paymentSettingsLegalAgree)
        {
            PaymentSettingsLegalAgree = paymentSettingsLegalAgree;
            
        }

        /// <summary>
        /// Public setter: replacing this object changes every parameter value below at once.
        /// </summary>
        [RNonServiceProperty]
        public RPaymentSettingsLegalAgree PaymentSettingsLegalAgree { get; set; }

        /// <summary>
        /// AGID is the only non-nullable parameter here and comes from the settings' ID.
        /// </summary>
        [RServiceProperty("AGID")]
        private decimal AGID
        {
            get { return PaymentSettingsLegalAgree.ID; }
        }

        [RServiceProperty("PMOD")]
        private decimal? PMOD
        {
            get { return PaymentSettingsLegalAgree.PaymentMode; }
        }
        
        /// <summary>
        /// DP00 takes DataPaymentY and DP01 takes DataPaymentN.
        /// </summary>
        [RServiceProperty("DP00")]
        private decimal? DP00
        {
            get { return PaymentSettingsLegalAgree.DataPaymentY; }
        }
        
        [RServiceProperty("DP01")]
        private decimal? DP01
        {
            get { return PaymentSettingsLegalAgree.DataPaymentN; }
        }
        
        [RServiceProperty("SMIN")]
        private decimal? SMIN
        {
            get { return PaymentSettingsLegalAgree.SummMin; }
        }

        [RServiceProperty("SMAX")]
        private decimal? SMAX
        {
            get { return PaymentSettingsLegalAgree.SummMax; }
        }
        [RServiceProperty("DCFC")]
        private string DCFC
        {
            get { return PaymentSettingsLegalAgree.DocumentFormCode; }
        }
        [RServiceProperty("COMM")]
        private string COMM
        {
            get { return PaymentSettingsLegalAgree.PaymentComment; }
        }
        [RServiceProperty("TEMP")]
        private decimal? TEMP
        {
            get { return PaymentSettingsLegalAgree.Template; }
        }
        /// <summary>
        /// Tag names differ from the settings' property names: MRBR reads MerchantBranchCode and
        /// TEMP reads Template, so match each tag to its getter and not by name.
        /// </summary>
        [RServiceProperty("MRBR")]
        private decimal? MRBR
        {
            get { return PaymentSettingsLegalAgree.MerchantBranchCode; }
        }
        [RServiceProperty("DFEE")]
        private decimal? DFEE
        {
            get { return PaymentSettingsLegalAgree.DirectionFee; }
        }

        [RServiceProperty("PMIN")]
        private decimal? PMIN
        {
            get { return PaymentSettingsLegalAgree.PeriodPaymentMin; }
        }
    }
}
