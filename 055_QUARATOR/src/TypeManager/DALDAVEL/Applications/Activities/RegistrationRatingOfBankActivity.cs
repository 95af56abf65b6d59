using QUARATOR.Core;
using QUARATOR.Utility;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
using QUARATOR.TypeManager.DALDAVEL.Applications.Views;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Activities
{
	/// <summary> Класс предназначен для организации работы с формой списка привязки рейтингов для санации банка
	/// </summary>
	public class RegistrationRatingOfBankActivity : RBasePhaseActivity
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="scriptState">Состояние сценария</param>
		public RegistrationRatingOfBankActivity( IScriptState scriptState )
			: base( scriptState )
		{
		}

		/// <summary>
		/// Возвращает действие, задаваемое классом
		/// </summary>
		/// <returns>Действие</returns>
		protected override IViewModel OnGetViewModel()
		{
			// The view model takes this activity as owner to reach the scenario state.
			return new RegistrationRatingOfBankViewModel( this );
		}

		/// <summary>
		/// Возвращает представление
		/// </summary>
		/// <returns>Представление</returns>
		protected override IView OnGetView()
		{
			// A new view on each call, paired with the rating link view model.
			return new RegistrationRatingOfBankView();
		}
	}
}
