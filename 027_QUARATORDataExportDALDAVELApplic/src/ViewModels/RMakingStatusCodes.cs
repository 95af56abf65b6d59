/*
 * Chooses between an archived form and a newly built one; FormIsFromArchive is 0, so it is the
 * default.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum RMakingStatusCodes
    {
        [ViewModel.Core.DisplayString("Форма из архива")]
        FormIsFromArchive,

        [ViewModel.Core.DisplayString("Новое формирование формы")]
        NewForm
    }
}
