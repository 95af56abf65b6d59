/*
 * Spouse status: none (0), or present and working (1), not working (2), or retired or on maternity
 * leave (3).
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Client
{
    public enum SpouseState
    {
        [DisplayString("нет")]
        no = 0,
        [DisplayString("есть (работает)")]
        HaveWorking = 1,
        [DisplayString("есть (не работает)")]
        HaveNotWorking = 2,
        [DisplayString("есть (пенсия/декрет)")]
        HavePension = 3,
    }
}
