/*
 * Tranche credit line agreement with no behaviour of its own; each constructor passes a base
 * agreement (with an optional product) or an id to RCreditTranshLineAgreeBase.
 */
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Core;

namespace QUARATOR.Business.Agree
{
    public class RCreditTranshLineAgree : RCreditTranshLineAgreeBase
    {
        public RCreditTranshLineAgree(RBaseAgree baseAgree, BankProduct.Product.RProductBase product = null)
            : base(baseAgree, product) { }

        /// <summary>
        /// A one-argument call binds here rather than to the optional-product overload, and the
        /// product is null.
        /// </summary>
        public RCreditTranshLineAgree(RBaseAgree baseAgree) : base(baseAgree, null) { }

        public RCreditTranshLineAgree(decimal id)
            : base(id) { }
    }
}
