/*
 * Carries a snapshot of one product option item to the service named in the attribute below. The
 * constructor copies every value once, and the private setters keep them fixed afterwards.
 * RProductOptionsItem builds one for each save and each delete and runs it through Execute with
 * the save provider.
 */
using QUARATOR.Common;

namespace QUARATOR.BankProduct.ProductOptions
{    
    /// <summary>
    /// Each property's attribute gives the parameter name it is sent under, which here is always
    /// the property's own name.
    /// </summary>
    [RServiceNameAttribute("Product.Save_ProductCorrectionSetItem", AutoAddErrorParam = true)]
    internal class SaveBancProductOptionsItemAdapter : RExecServiceAdapter
    {
        #region Properties

        [RServicePropertyAttribute("CorrectionSetId")]
        public decimal CorrectionSetId { get; private set; }

        [RServicePropertyAttribute("AgreeCurrencyCode")]
        public decimal AgreeCurrencyCode { get; private set; }

        [RServicePropertyAttribute("AgreementMinDuration")]
        public decimal AgreementMinDuration { get; private set; }

        [RServicePropertyAttribute("AgreementSumMinValue")]
        public decimal AgreementSumMinValue { get; private set; }

        [RServicePropertyAttribute("AttrNam")]
        public string AttrNam { get; private set; }

        [RServicePropertyAttribute("AttributeValue")]
        public string AttributeValue { get; private set; }

        [RServicePropertyAttribute("InterestRateCorrection")]
        public decimal InterestRateCorrection { get; private set; }

        [RServicePropertyAttribute("InterestConstantSumCorrection")]
        public decimal InterestConstantSumCorrection { get; private set; }

        [RServicePropertyAttribute("CorrectionComment")]
        public string CorrectionComment { get; private set; }

        /// <summary>
        /// This is the only value that separates the save path from the delete path; VirtDelete
        /// sets it on the item before the adapter is built.
        /// </summary>
        [RServicePropertyAttribute("Deleted")]
        public bool Deleted { get; private set; }

        #endregion

        /// <summary>
        /// Reading the item's getters here can trigger its CheckLoad, and a zero currency code is
        /// replaced by the product's currency before it is copied.
        /// </summary>
        public SaveBancProductOptionsItemAdapter(RProductOptionsItem productOptionsItem)
        { 
            CorrectionSetId = productOptionsItem.CorrectionSetId;
            AgreeCurrencyCode = productOptionsItem.AgreeCurrencyCode;
            AgreementMinDuration = productOptionsItem.AgreementMinDuration;
            AgreementSumMinValue = productOptionsItem.AgreementSumMinValue;
            AttrNam = productOptionsItem.AttrNam;
            AttributeValue = productOptionsItem.AttributeValue;
            InterestRateCorrection = productOptionsItem.InterestRateCorrection;
            InterestConstantSumCorrection = productOptionsItem.InterestConstantSumCorrection;
            CorrectionComment = productOptionsItem.CorrectionComment;
            Deleted = productOptionsItem.Deleted;
        }
    }
}
