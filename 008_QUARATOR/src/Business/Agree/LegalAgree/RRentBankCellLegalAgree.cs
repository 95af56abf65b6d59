/*
 * Subclass of RLegalAgreeBase with only constructors: bNew gives an RKO-typed instance through the
 * base, and Id loads an existing one.
 */
using QUARATOR.Business.Document;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Agree.LegalAgree
{
    public class RRentBankCellLegalAgree : RLegalAgreeBase
    {
        public RRentBankCellLegalAgree(bool bNew = true)
            : base(bNew)
        {
        }

        public RRentBankCellLegalAgree(decimal Id)
            : base(Id)
        {
        }
    }
}
