/*
 * Two period variants for activity limits; Second is implicitly 1.
 */
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
    public enum LimitActivityVariants
    {
        [DisplayString("1 вариант (период)")]
        First = 0,
        [DisplayString("2 вариант (период)")]
        Second
    }
}
