using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Legal;
using QUARATOR.Money;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Договор предоставления обеспечения юридическому лицу
    /// </summary>
    public class RLegalProvisionAgree : RLegalDependDepositAgree
    {
        /// <param name="baseAgree">основной договор</param>
        /// <param name="product">тип договора</param>
        public RLegalProvisionAgree(RBaseAgree baseAgree, RProductBase product)
            : base(baseAgree, product)
        {
        }

        /// <param name="baseAgree">основной договор</param>
        public RLegalProvisionAgree(RBaseAgree baseAgree)
            : base(baseAgree)
        {
        }

        /// <summary>
        /// Unlike the other constructors, this one takes no base agreement, only an id, which SetID
        /// assigns after the base constructor has run.
        /// </summary>
        public RLegalProvisionAgree(decimal id)
            : base(id,false)
        {
            SetID(id);
        }


    }
}
