/*
 * Creates a standard payment template object that is marked as new and tagged with the
 * common-payment-template business type id.
 */
namespace QUARATOR.Business.PaymentTemplate
{
    /// <summary>
    /// Стандартный шаблон
    /// </summary>
    public class RCommonTemplate : Common.RObject
    {

        public RCommonTemplate()
        {
            Initialization();
        }

        private void Initialization()
        {
            this.TypeID = (long)BusinessFactoryTypes.CommonPaymentTemplate;
            this.New = true;
        }
    }
}
