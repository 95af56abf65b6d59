/*
 * Subclass of RLegalAgreeBase with constructors only: new instances get the base RKO type, and an
 * id loads an existing one.
 */
using QUARATOR.Business.Document;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Agree.LegalAgree
{
    public class RMoneyTransferAgree : RLegalAgreeBase
    {
        public RMoneyTransferAgree(bool isNew = true)
            : base(isNew)
        {
        }

        public RMoneyTransferAgree(decimal id)
            : base(id)
        {
        }
    }
}
