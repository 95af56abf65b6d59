/*
 * A placeholder view model that starts in long-action state, with waiting text and a startup
 * title.
 */
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// Заглушка для ускорения показа.
	/// </summary>
	public class RAccountCardViewModelStub : RBaseEditablePhaseViewModel
	{
		public RAccountCardViewModelStub(IActivity activity)
			: base(activity)
		{
			this.IsLongAction = true;
			this.LongActionText = "Подождите...";
			this.Title = "Запуск...";
		}
	}
}
