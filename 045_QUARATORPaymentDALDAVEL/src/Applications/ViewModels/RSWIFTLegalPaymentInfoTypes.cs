namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Основание платежа юридического лица в сообщении SWIFT.
    /// </summary>
    public enum RSWIFTLegalPaymentInfoTypes
    {
        REPLY_TO_THE_INVOICE,
        REPLY_TO_THE_INVOICE_PROFORMA,
        REPLY_TO_THE_PLATING_AND_DELIVERY_CONTRACT,
        REPLY_TO_THE_AGREEMENT_TO_PROVIDE_FUNDS,
        RESPONSE_BY_LYING_ON_PAYMENT_SCHEDULE
    }
}
