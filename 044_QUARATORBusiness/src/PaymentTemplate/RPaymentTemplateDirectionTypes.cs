/*
 * Direction codes for payment templates, with Other set apart at 9999.
 */
namespace QUARATOR.Business.PaymentTemplate
{
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;

    public enum RPaymentTemplateDirectionTypes
    {
        /// <summary>
        /// Внутрибанковский
        /// </summary>
        IntraBank = 1,

        /// <summary>
        /// Межофис
        /// </summary>
        BetweenDepartment = 2,

        /// <summary>
        /// A member added after Other without a value would get 10000.
        /// </summary>
        Other = 9999
    }
}
