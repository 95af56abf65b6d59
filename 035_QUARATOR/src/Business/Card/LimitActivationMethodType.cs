using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Stored by numeric value; do not renumber.
    /// </summary>
    public enum LimitActivationMethodType
    {
        [DisplayString("Первая транзакция")]
        DoNotValidate = 0,
        [DisplayString("Прием параметров в ЦА")]
        ReceivingFile = 1,
        /// <summary>
        /// After the end of the period (placeholder: the stored code is not in the code; not offered in lists)
        /// </summary>
        [NoDisplay]
        AfterPeriodEnd = -24018
    }
}
