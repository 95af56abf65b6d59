/*
 * Tranche credit line agreement built like the plain one, but reporting its base agreement from
 * TrushForCreditLine.
 */
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Core;

namespace QUARATOR.Business.Agree
{
    public class RLegalCreditTranshLineAgree : RCreditTranshLineAgreeBase
    {
        public RLegalCreditTranshLineAgree(RBaseAgree baseAgree, BankProduct.Product.RProductBase product = null)
            : base(baseAgree, product) { }

        public RLegalCreditTranshLineAgree(RBaseAgree baseAgree) : base(baseAgree, null) { }

        public RLegalCreditTranshLineAgree(decimal id)
            : base(id) { }

        public override RBaseAgree BaseAgree
        {
            get
            {
                // Gives null when TrushForCreditLine is unset, and also when its base agreement is
                // not an RLegalCreditLineAgree, because the as cast then yields null.
                if (TrushForCreditLine != null)
                    return TrushForCreditLine.BaseAgree as RLegalCreditLineAgree;
                else
                    return null;
            }
        }
    }
}
