using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.Views;
using QUARATOR.Interfaces;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Activities {
	/// <summary>
	/// Класс представляет действие, отображающее форму редактирования метрики
	/// </summary>
	public class MetricActivity : RBasePhaseActivity, IMetricActivity {
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="scriptState">Состояние сценария</param>
		public MetricActivity(IScriptState scriptState)
			: base(scriptState) {
		}

		/// <summary>
		/// Возвращает действие, задаваемое классом
		/// </summary>
		/// <returns>Действие</returns>
		protected override IViewModel OnGetViewModel() {
			// The view model reads the identifier and mode properties below through this activity.
			return new MetricViewModel(this);
		}

		/// <summary>
		/// Возвращает представление
		/// </summary>
		/// <returns>Представление</returns>
		protected override IView OnGetView() {
			// Shared with the view activity, which supplies the same view.
			return new MetricView();
		}
		#region Properties
		/// <summary>
		/// Идентификатор редактируемой метрики
		/// </summary>
		public NumberWrapper IdMetric { get; set; }
		/// <summary>
		/// Режим удаления метрики
		/// </summary>
		public NumberWrapper DeleteMode { get; set; }
		/// <summary>
		/// Режим сохранения метрики как копия существующей
		/// </summary>
		public NumberWrapper SaveAsCopyMode { get; set; }
		/// <summary>
		/// Режим создания новой метрики
		/// </summary>
		public NumberWrapper NewMode { get; set; }
		/// <summary>
		/// Выходной параметр, содержащий  ID метрики
		/// </summary>
		public NumberWrapper IdMetricResult { get; set; }
		/// <summary>
		/// Выходной параметр, содержащий типа метрики
		/// </summary>
		public NumberWrapper MetricTypeId { get; set; }
		#endregion
		/// <summary>
		/// Признак режима "Только для просмотра"
		/// </summary>
		public QUARATOR.Core.BoolWrapper IsReadOnlyMode { get; set; }
	}


}
