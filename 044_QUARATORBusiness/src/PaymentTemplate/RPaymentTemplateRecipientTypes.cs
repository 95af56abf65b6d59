namespace QUARATOR.Business.PaymentTemplate
{
    /// <summary>
    /// Empty is 99999, not 0, so default(RPaymentTemplateRecipientTypes) matches no member.
    /// </summary>
    public enum RPaymentTemplateRecipientTypes
    {
        /// <summary>
        /// Пустой тип
        /// </summary>
        Empty = 99999,

        /// <summary>
        /// Физическое лицо (собственное).
        /// </summary>
        Person = 1,

        /// <summary>
        /// Юридическое лицо.
        /// </summary>
        Legal = 2,

        /// <summary>
        /// Оплата коммунальных услуг.
        /// </summary>
        CommunalPayment = 3,

        /// <summary>
        /// Бюджетный платеж.
        /// </summary>
        BudgetPayment = 4,

        /// <summary>
        /// Обследование поставщика услуг.
        /// </summary>
        ProviderService = 5,

        // A template whose recipient is the agreement of a recipient bank common to all payers; a placeholder
        // for the database's key
        CommonRecipientBank = -22909
    }
}
