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
        ReceivingFile = 1
    }
}
