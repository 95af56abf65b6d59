using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.Views;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Activities {
	/// <summary>
	/// Класс представляет действие, отображающее форму редактирования именованного списка
	/// </summary>
	public class RNamedListOfChoiceActivity : RBasePhaseActivity {
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="scriptState">Состояние сценария</param>
		public RNamedListOfChoiceActivity(IScriptState scriptState)
			: base(scriptState) {
		}

		/// <summary>
		/// Возвращает действие, задаваемое классом
		/// </summary>
		/// <returns>Действие</returns>
		protected override IViewModel OnGetViewModel() {
			// The view model reads the list identifier and the mode flags, each active when equal
			// to 1, through this activity.
			return new RNamedListOfChoiceViewModel(this);
		}

		/// <summary>
		/// Возвращает представление
		/// </summary>
		/// <returns>Представление</returns>
		protected override IView OnGetView() {
			// A new view on each call, paired with the named list view model.
			return new RNamedListOfChoiceView();
		}

		/// <summary>
		/// Id именованного списка, который будет открыт на форме 
		/// </summary>
		public NumberWrapper IdNamedListOfChoice { get; set; }

		/// <summary>
		/// Режим удаления (если === 1)
		/// </summary>
		public NumberWrapper DeleteMode { get; set; }

		/// <summary>
		/// Режим сохранения в качестве копии (если === 1)
		/// </summary>
		public NumberWrapper SaveAsCopyMode { get; set; }

		/// <summary>
		/// Id результирующего именованного списка
		/// </summary>
		public NumberWrapper IdNamedListOfChoiceResult { get; set; }

		/// <summary>
		/// Режим создания (если === 1)
		/// </summary>
		public NumberWrapper NewMode { get; set; }
	}
}
