using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Controls.Xaml;
using QUARATOR.Collection;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Активность формы фильтра для поиска подозрительных операций юридических лиц
	/// </summary>
	public class LegalSuspectOperationsSearchFilterActivity : FilterActivity
	{
		#region Переменные экземпляра
		/// <summary>
		/// Grid activity passed on to the filter view model.
		/// </summary>
		private LegalSuspectOperationsSearchReportActivity m_PhaseActivity;
		#endregion

		#region Конструкторы
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="report">отчет</param>
		/// <param name="sqlCollection">коллекция отчета</param>
		/// <param name="gridActivity">активность отчета</param>
		public LegalSuspectOperationsSearchFilterActivity(CydaLixReport report, CYDALIXCollection sqlCollection, LegalSuspectOperationsSearchReportActivity gridActivity) : base(report, null, sqlCollection, null)
		{
			// Stored before the view model is read, since OnGetViewModel uses it.
			m_PhaseActivity = gridActivity;
			// Null if the base view model is not of this type.
			ParameterViewModel = ViewModel as LegalSuspectOperationsSearchFilterViewModel;
		}
		#endregion

		#region Служебные методы
		/// <summary>
		/// Создание визуального представления
		/// <returns>Визуальное представление</returns>
		/// </summary>
		protected override IView OnGetView()
		{
			return new LegalSuspectOperationsSearchFilterView();
		}

		/// <summary>
		/// Создание ViewModel'и для работы с данными активности
		/// <returns>ViewModel фазы</returns>
		/// </summary>
		protected override IViewModel OnGetViewModel()
		{
			// The filter view model gets the grid activity and the report collection.
			return new LegalSuspectOperationsSearchFilterViewModel(m_PhaseActivity) { SqlCollection = SqlCollection };
		}
		#endregion
	}
}
