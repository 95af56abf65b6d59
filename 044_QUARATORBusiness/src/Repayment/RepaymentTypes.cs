using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Repayment
{
    /// <summary>
    /// Тип досрочного погашения
    /// </summary>
    public enum RepaymentTypes
    {
        /// <summary>
        /// Не определен
        /// </summary>
        [DisplayString("Не определен")]
        None = -1,

        /// <summary>
        /// Частичное досрочное погашение
        /// </summary>
        [DisplayString("Частичное досрочное погашение")]
        Partial = 0,

        /// <summary>
        /// Полное досрочное погашение
        /// </summary>
        [DisplayString("Полное досрочное погашение")]
        Full = 1,

        /// <summary>
        /// A flag digit that is no member (the repayment type read back from FLAGS); not listed.
        /// </summary>
        [NoDisplay]
        Error = -2
    }
}
