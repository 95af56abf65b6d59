/*
 * Defines a dependent agreement with three ways to build it: from a base agreement with a product,
 * from a base agreement alone, or from an id. It reports that it always needs saving.
 */
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Legal;
using QUARATOR.Money;

namespace QUARATOR.Business.Agree
{
    public class RInsuranceAgree:RDependAgree
    {
        public RInsuranceAgree(RBaseAgree baseAgree, RProductBase product)
            : base(baseAgree, product)
        {
        }

        public RInsuranceAgree(RBaseAgree baseAgree)
            : base(baseAgree)
        {
            // Only the constructor without a product rejects a null base agreement here, by
            // throwing RGeneralException.
            if (baseAgree == null)
                throw new RGeneralException("Для подчиненного договора не задан базовый договор");
        }

        public RInsuranceAgree(decimal id)
            : base(id, false)
        {
            SetID(id);
        }


        public override bool NeedToSave
        {
            get
            {
                // Returns true whatever the object's state.
                return true;
            }
        }
    }
}
