using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.TypeManager.Applications.ViewModels;
using QUARATOR.View.Core;
using QUARATOR.TypeManager.Applications.Views;

namespace QUARATOR.TypeManager.Applications.Activities
{
	/// <summary>
	/// Класс представляет действие, отображающее форму работы с системными бизнес-объектами и константами
	/// </summary>
	public class RSystemBusinessObjectsConstantsDictionaryActivity : RBasePhaseActivity
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="scriptState">Состояние сценария</param>
		public RSystemBusinessObjectsConstantsDictionaryActivity( IScriptState scriptState )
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
			return new RSystemBusinessObjectsConstantsDictionaryViewModel( this );
		}

		/// <summary>
		/// Возвращает представление
		/// </summary>
		/// <returns>Представление</returns>
		protected override IView OnGetView()
		{
			// A new view on each call, paired with the dictionary view model.
			return new RSystemBusinessObjectsConstantsDictionaryView();
		}
	}
}
