/*
 * Extends the base payment template with a settable bank on the recipient side.
 */
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Business.PaymentTemplate
{
    public interface IRetailPaymentTemplate: IBasePaymentTemplate
    {

        /// <summary>
        /// Банк получателя платежа
        /// </summary>
        IBank RecipientBank { get; set; }
    }
}
