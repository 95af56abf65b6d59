namespace QUARATOR.Address.DALDAVEL.Presentation
{
	/// <summary>
	/// Пример активности для редактирования графика заполнения системных адресов
	/// </summary>
	public class RScheduleContentEditRangeActivity : QUARATOR.Activity.Core.RBaseEditableVisualActivity
	{
        /// <summary>
        /// Keeps the schedule content view so the view model created in OnGetViewModel can be built
        /// around it.
        /// </summary>
        public RScheduleContentEditRangeActivity(RScheduleContentView vM)
		{
			this.VM = vM;
		}
        public RScheduleContentView VM { get; set; }


		/// <summary>
		/// Виртуальный метод получения внешнего представления активности
		/// </summary>
		/// <returns>внешнее представление активности</returns>
		protected override QUARATOR.View.Core.IView OnGetView()
		{ 
			// Returns a new view instance on every call, with no caching here.
			return new RScheduleContentEditRangeView();
		}
		/// <summary>
		/// Виртуальный метод получения модели представления активности
		/// </summary>
		/// <returns>модели представления активности</returns>
		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
            // Passes this activity and the stored VM, so the view model edits the same schedule
            // content that was passed to the constructor.
            return new QUARATOR.Address.DALDAVEL.Applications.ViewModels.RScheduleContentEditRangeViewModel(this, VM);
		}
	}
}
