using QUARATOR.ViewModel.Core;

namespace QUARATOR.Legal
{
    /// <summary>
    /// Платежные системы
    /// </summary>
    public enum GSPaymentSystems
    {
        /// <summary>
        /// Не задано.
        /// </summary>
        [DisplayString("<не задано>")]
        NONE = 0,

        /// <summary>
        /// VISA
        /// </summary>
        [DisplayString("VISA Global Customer Assistance Services")]
        VISA = 1,

        /// <summary>
        /// MasterCard
        /// </summary>
        [DisplayString("MasterCard Global Service")]
        MCI = 2,
    }
}
