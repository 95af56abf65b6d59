namespace QUARATOR.Business.PaymentTemplate
{
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// The values are not in sequence (0, 101, 109, 33). They must match stored codes, so do not
    /// renumber them.
    /// </summary>
    public enum RPaymentTemplateRecipientObjectType
    {
        None = 0,

        /// <summary>
        /// По соглашению с ФЛ
        /// </summary>
        PersonAgree = 101,

        /// <summary>
        /// По соглашению с ЮЛ
        /// </summary>
        LegalAgree = 109,

        /// <summary>
        /// Регистрация в подразделении банка
        /// </summary>
        PointOfService = 33
    }
}
