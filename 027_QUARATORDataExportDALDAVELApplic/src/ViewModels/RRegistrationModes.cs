/*
 * Registration-state filter with a blank-captioned None at 0, then Registrated at 1 and Excluded
 * at 2.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum RRegistrationModes
    {
        [ViewModel.Core.DisplayString(" ")]
        None,

        [ViewModel.Core.DisplayString("Зарегистрированные")]
        Registrated,

        [ViewModel.Core.DisplayString("Исключенные")]
        Excluded
    }
}
