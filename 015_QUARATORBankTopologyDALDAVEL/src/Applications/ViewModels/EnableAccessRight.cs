/*
 * Three-state access-right flag whose values carry display strings via DisplayString; All renders
 * as a blank.
 */
using QUARATOR.Utils;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public enum EnableAccessRight
    {
        [DisplayString("Нет")]
        No = 0,
        [DisplayString("Да")]
        Yes = 1,
        [DisplayString(" ")]
        All = 2
    }
}
