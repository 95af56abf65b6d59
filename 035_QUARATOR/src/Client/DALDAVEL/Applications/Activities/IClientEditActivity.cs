/*
 * A client activity that returns its view model edit mode when asked.
 */
namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
	using QUARATOR.ViewModel.Core;

	public interface IClientEditActivity : IClientActivity
	{
		ViewModelEditMode GetEditMode();
	}
}
