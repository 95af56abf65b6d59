using QUARATOR.Card.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления окна лимитов по карте; the window binds nothing of its own, so the
    /// model carries the phase's title and names only.
    /// </summary>
    public class CardLimitsViewModel : RBasePhaseViewModel
    {
        public CardLimitsViewModel(CardLimitsActivity activity)
            : base(activity)
        {
        }
    }
}
