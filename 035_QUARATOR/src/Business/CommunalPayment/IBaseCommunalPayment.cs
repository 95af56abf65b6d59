/*
 * Communal-payment business object: a recipient agreement plus four ISum amounts, namely payment,
 * payer fee, recipient fee and PeniSumm.
 */
using QUARATOR.Business.Agree;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.CommunalPayment
{
    /// <summary>
    /// Коммунальный платеж
    /// </summary>
    public interface IBaseCommunalPayment : IBusinessObject
    {
        IBaseAgree RecipientAgree { get; }

        ISum PaymentSumm { get; }

        ISum PayerFee { get; }

        ISum RecipientFee { get; }

        ISum PeniSumm { get; }
    }
}
