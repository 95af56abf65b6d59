/*
 * Chooses whether a period starts at the beginning of the current one (0) or the next one (1).
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    public enum RDateStartPeriod
    {
        [DisplayString("начало текущего(ей)")]
        current = 0,
        [DisplayString("начало следующего(ей)")]
        next = 1,
    }
}
