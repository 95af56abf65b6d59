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
	/// Класс представляет действие, отображающее форму просмотра метрики
	/// </summary>
	public class MetricViewActivity : RBaseEditableVisualActivity, IMetricActivity, IMetricViewActivity {
		/// <summary>
		/// Конструктор
		/// </summary>
		public MetricViewActivity() {
		}

		/// <summary>
		/// Возвращает действие, задаваемое классом
		/// </summary>
		/// <returns>Действие</returns>
		protected override IViewModel OnGetViewModel() {
			return new MetricViewModel(this);
		}

		/// <summary>
		/// Возвращает представление
		/// </summary>
		/// <returns>Представление</returns>
		protected override IView OnGetView() {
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

		public QUARATOR.Core.BoolWrapper IsReadOnlyMode
		{
			// Always read only: every get returns a new true wrapper and the setter drops any
			// value, so callers cannot switch this form to editing.
			get { return new BoolWrapper(true); }
			set { }
		}
		/// <summary>
		/// Свойство для Привязки через контейнер
		/// </summary>
		public decimal IdViewMetric {
			get {
				// A null wrapper, a null-marked wrapper or an empty value all read as 0, so
				// binding never gets null.
				return (IdMetric == null || IdMetric.IsNull || !IdMetric.Value.HasValue) ? 0 : IdMetric.Value.Value;
			}
			set {
				// Replaces the wrapper rather than changing it, so earlier holders of the old
				// IdMetric keep the old value.
				IdMetric = new NumberWrapper(value);
			}
		}
	}
}
