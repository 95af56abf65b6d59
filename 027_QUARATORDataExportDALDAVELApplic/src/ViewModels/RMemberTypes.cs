/*
 * Participant categories a filter can pick, each with a Russian caption; the values are implicit,
 * from None at 0 to AURDepBankOfRussia at 5, so reordering members renumbers them.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum RMemberTypes
    {
        [ViewModel.Core.DisplayString(" ")]
        None,

        [ViewModel.Core.DisplayString("АУР")]
        AUR,

        [ViewModel.Core.DisplayString("ПУР")]
        PUR,

        [ViewModel.Core.DisplayString("ОУР")]
        OUR,

        [ViewModel.Core.DisplayString("Все")]
        Whole,
        
        [ViewModel.Core.DisplayString("АУР - Подразделение Банка России")]
        AURDepBankOfRussia

    }
}
