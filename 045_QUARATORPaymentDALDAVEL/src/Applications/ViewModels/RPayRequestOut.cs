using QUARATOR.Business.Payment;
using QUARATOR.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Outgoing payment request: the pay request that the bank sends on, told apart from the incoming
    /// one by its type
    /// </summary>
    public class RPayRequestOut : RPayRequest
    {
        /// <summary>
        /// The object type of an outgoing payment request
        /// </summary>
        public const long TypeIDConst = (long)RObjectStandardTypes.PaymentRequestOut;
    }
}
