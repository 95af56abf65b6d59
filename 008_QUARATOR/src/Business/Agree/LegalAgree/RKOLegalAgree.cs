/*
 * Subclass of RLegalAgreeBase with constructors only: a new instance takes the base RKO type, and
 * an ID loads an existing one.
 */
using QUARATOR.Business.Document;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Agree.LegalAgree
{
    public class RKOLegalAgree : RLegalAgreeBase
    {
        public RKOLegalAgree(bool isNew = true)
            : base(isNew)
        {
        }

        public RKOLegalAgree(decimal ID)
            : base(ID)
        {
        }
    }
}
