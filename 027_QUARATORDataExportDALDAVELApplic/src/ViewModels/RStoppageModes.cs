/*
 * Restriction modes with Russian captions and a blank-captioned None; the implicit values run None
 * 0, WithoutRestrictions 1, FullRestriction 2, PartialRestriction 3.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum RStoppageModes
    {
        [ViewModel.Core.DisplayString(" ")]
        None,

        [ViewModel.Core.DisplayString("Без ограничений")]
        WithoutRestrictions,

        [ViewModel.Core.DisplayString("Полное ограничение")]
        FullRestriction,

        [ViewModel.Core.DisplayString("Частичное ограничение")]
        PartialRestriction
    }
}
