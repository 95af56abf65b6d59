/*
 * Chooses the benchmark day: the planned fixation day (0) or the last day of the fixation period
 * (1).
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    public enum RBindRegulationPeriodBenchmark
    {
        [DisplayString("день плановой фиксации")]
        plan = 0,
        [DisplayString("последний день периода фиксации")]
        lastday = 1,
    }
}
