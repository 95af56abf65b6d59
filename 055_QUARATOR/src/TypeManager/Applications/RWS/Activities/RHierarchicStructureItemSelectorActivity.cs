using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
using QUARATOR.TypeManager.DALDAVEL.Applications.Views;

namespace QUARATOR.TypeManager.Applications.RWS.Activities
{
	/// <summary>
	/// Класс предназначен для организации работы с формой 
	/// выбора элементов иерархической структуры
	/// </summary>
	internal class RHierarchicStructureItemSelectorActivity : RBasePhaseActivity
	{
		/// <summary> 
		/// Конструктор 
		/// </summary>
		/// <param name="scriptState">Состояние сценария</param>
		public RHierarchicStructureItemSelectorActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}

		/// <summary>
		/// Возвращает действие, задаваемое классом
		/// </summary>
		/// <returns>Действие</returns>
		protected override IViewModel OnGetViewModel()
		{
			// SelectedItems, HierarchicalStructureTypeID and SelectionMode are read through this
			// activity, which the view model holds as owner.
			return new RHierarchicStructureItemSelectorViewModel(this);
		}

		/// <summary>
		/// Возвращает представление
		/// </summary>
		/// <returns>Представление</returns>
		protected override IView OnGetView()
		{
			// A new selector view on each call, paired with the selector view model.
			return new RHierarchicStructureItemSelectorView();
		}

		/// <summary>
		/// Выбранные элементы иерархической структуры
		/// </summary>
		public StringWrapper SelectedItems { get; set; }

		/// <summary>
		/// Идентификатор иерархической структуры
		/// </summary>
		public NumberWrapper HierarchicalStructureTypeID { get; set; }

		/// <summary>
		/// Режим выбора
		/// </summary>
		public NumberWrapper SelectionMode { get; set; }
	}
}
