using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.Views;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Activities {
	/// <summary>
	/// Класс представляет действие, отображающее форму редактирования конфигурационного параметра банка
	/// </summary>
	internal class EditSingleConfigurationParametersActivity : RBaseEditableVisualActivity {
		/// <summary>
		/// Возвращает действие, задаваемое классом
		/// </summary>
		/// <returns>Действие</returns>
		protected override IViewModel OnGetViewModel() {
			// All five property values are handed over at creation, so they must be set before the
			// view model is requested; later changes do not reach it.
			return new EditConfigurationParametersViewModel(this, IdConfigurationParameters, NumberKeyConfigurationParameter, StringKeyConfigurationParameter, FlagNewConfigurationParameter, FlagReadOnlyConfigurationParameter);
		}

		/// <summary>
		/// Возвращает представление
		/// </summary>
		/// <returns>Представление</returns>
		protected override IView OnGetView() {
			// The same edit view as the bank activity; only the view model construction differs.
			return new EditConfigurationParametersView();
		}

		#region Properties
		/// <summary>
		/// Идентификатор конфигурационного параметра
		/// </summary>
		public decimal IdConfigurationParameters { get; set; }

		/// <summary>
		/// Значение для числового ключа конфигурационного параметра
		/// </summary>
		public decimal? NumberKeyConfigurationParameter { get; set; }

		/// <summary>
		/// Значение для строкового ключа конфигурационного параметра
		/// </summary>
		public string StringKeyConfigurationParameter { get; set; }

		/// <summary>
		/// Значение для флага создания нового конфигурационного параметра
		/// </summary>
		public bool FlagNewConfigurationParameter { get; set; }

		/// <summary>
		/// Значение для флага открытия только для чтения
		/// </summary>
		public bool FlagReadOnlyConfigurationParameter { get; set; }
		#endregion

	}
}
