/*
 * Participation filter; WholeParticipation is first, so it is 0 and the default, and it carries a
 * blank caption.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum RParticipations
    {
        [ViewModel.Core.DisplayString(" ")]
        WholeParticipation,

        [ViewModel.Core.DisplayString("Участвует")]
        Participation
    }
}
