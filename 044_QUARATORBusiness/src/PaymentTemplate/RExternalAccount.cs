/*
 * Creates an external account object that is marked as new and tagged with the external-account
 * business type id.
 */
using QUARATOR.Business;

namespace QUARATOR.Business.PaymentTemplate
{
    public class RExternalAccount : Common.RObject
    {
        public RExternalAccount()
        {
            Initialization();
        }

        private void Initialization()
        {
            this.TypeID = (long)BusinessFactoryTypes.ExternalAccount;
            this.New = true;
        }
    }
}
