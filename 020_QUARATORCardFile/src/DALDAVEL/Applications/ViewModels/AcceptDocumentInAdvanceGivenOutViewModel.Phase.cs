using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления добавления заранее выданного акцепта; the window binds nothing of its
    /// own, so the model carries the phase's title and names only.
    /// </summary>
    public class AcceptDocumentInAdvanceGivenOutViewModel : RBasePhaseViewModel
    {
        public AcceptDocumentInAdvanceGivenOutViewModel(AcceptDocumentInAdvanceGivenOutActivity activity)
            : base(activity)
        {
        }
    }
}
