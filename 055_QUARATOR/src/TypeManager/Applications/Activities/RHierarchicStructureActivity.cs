using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.Applications.ViewModels;
using QUARATOR.TypeManager.Applications.Views;

namespace QUARATOR.TypeManager.Applications.Activities
{
    /// <summary>
    /// Класс предназначен для организации работы с формой создания загрузка иерархической структуры
    /// </summary>
    public class RHierarchicStructureActivity : RBasePhaseActivity
    {
        /// <summary> Конструктор </summary>
        /// <param name="scriptState">Состояние сценария</param>
        public RHierarchicStructureActivity( IScriptState scriptState )
            : base( scriptState )
        {
        }

        /// <summary>
        /// Возвращает действие, задаваемое классом
        /// </summary>
        /// <returns>Действие</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // The view model reads WorkMode and HierarchicalStructureTypeID through this activity,
            // so they should be set before it is requested.
            return new RHierarchicStructureViewModel( this );
        }

        /// <summary>
        /// Возвращает представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            // A new hierarchy view on every call, paired with the view model above.
            return new RHierarchicStructureView();
        }

		/// <summary>
		/// Режим работы активности
		/// </summary>
		public NumberWrapper WorkMode { get; set; }

		/// <summary>
		/// Идентификатор иерархической структуры
		/// </summary>
		public NumberWrapper HierarchicalStructureTypeID { get; set; }
	}
}
