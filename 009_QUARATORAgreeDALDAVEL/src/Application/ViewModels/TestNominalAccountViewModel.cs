using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// View model of the nominal account test phase. Its view declares no content, so the model holds
    /// only what the phase gives: the title and the operation and phase names.
    /// </summary>
    public class TestNominalAccountViewModel : RBasePhaseViewModel
    {
        public TestNominalAccountViewModel(IActivity activity)
            : base(activity)
        { }
    }
}
