/*
 * Lists three chargeback kinds, each with a display label. They are numbered from 1, so a default
 * zero value matches no member.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
    public enum TypeChargeback
    {
        [DisplayString("возврат платежа по оригинальной транзакции")]
        CHBC_ORIGINAL = 1,
        [DisplayString("возврат платежа процессора")]
        CHBC_PROCESSOR = 2,
        [DisplayString("повторный возврат платежа на принятый отказ")]
        CHBC_POSTREJECT = 3,
    }
}
