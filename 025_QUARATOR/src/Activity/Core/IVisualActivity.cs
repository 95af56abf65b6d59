using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Деятельность с пользовательским интерфейсом
	/// </summary>
	public interface IVisualActivity : IActivity
	{
		IView View { get; }

		IViewModel ViewModel { get; }

		bool IsViewValid { get; }
	}
}
