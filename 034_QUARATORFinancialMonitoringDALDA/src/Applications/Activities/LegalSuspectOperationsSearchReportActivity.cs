using System;
using QUARATOR.View.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.Controls.Xaml;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.ESB.DataBinding;
using QUARATOR.Business.ESB;
using QUARATOR.Business.Correspondence;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Form.Core;
namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Grid of suspicious legal-entity operations built on a fixed report, with a custom filter
	/// form.
	/// </summary>
	public class LegalSuspectOperationsSearchReportActivity : DataGridActivity
	{
		#region Служебные методы
		public LegalSuspectOperationsSearchReportActivity(IScriptState scriptState) : base(scriptState)
		{
		}

		protected override void OnStarting(IActivityParameters parameters)
		{
			//Указываем имя 'клиентского' отчета для активности
			ReportName = new StringWrapper();
			// The report name is fixed here and replaces any value passed as a phase parameter.
			ReportName.Value = "stkh065";
			// The filter activity needs Report and SqlCollection as they stand at this point, so
			// it is created before base.OnStarting.
			CustomFilterFormAcivity = new LegalSuspectOperationsSearchFilterActivity(Report, SqlCollection, this);
			//Проставляем параметр 'Открывать форму фильтра'
			FilterBehavior = new NumberWrapper();
			// A value of 1 opens the filter form before the grid is shown.
			this.FilterBehavior.Value = 1;
			// Called last so the base class sees the report name, filter and behaviour set above.
			base.OnStarting(parameters);
		}
		#endregion
		#region Вспомогательные методы
		/// <summary>
		/// Создание ViewModel'и для работы с данными активности
		/// <returns>ViewModel фазы</returns>
		/// </summary>
		protected override IViewModel OnGetViewModel()
		{
			// Report setup failures become a script error and end the phase; no view model is
			// returned.
			try
			{
				SetReportAndCollection();
			}
			catch(Exception ex)
			{
				ScriptState.AddError("ERROR_PARAMS", ex.Message);
				Terminate();
				return null;
			}
			// Created only once; later calls reuse the existing instance.
			if (this.dataGridViewModel == null)
			{
				this.dataGridViewModel = new ViewModels.LegalSuspectOperationsSearchReportViewModel(this, null, SqlCollection, Report);
			}
			//Проставляем заголовок окна в соответствии с заголовком фазы, если значение передано в параметр фазы 'Заголовок'
			if (PhaseWindowHeader != null && !PhaseWindowHeader.IsNull && this.dataGridViewModel != null && !String.IsNullOrWhiteSpace(PhaseWindowHeader.Value))
			{
				dataGridViewModel.Title = PhaseWindowHeader.Value;
			}
			return this.dataGridViewModel;
		}
		#endregion

		/// <summary>
		/// Если значение этого параметра равно 0, то при редактировании словаря компонент сам его сохраняет, 
		/// если равно 1 - то для его сохранения он запускает сбалансированную активность.
		/// </summary> 
		[ActivityParameter(AlternativeName = "РедактироватьСловарьВнешнимЭтапом")] 
		public NumberWrapper DoUseExternalPhaseForEditVocabularyProperty { get; set; }

		/// <summary>
		/// Если значение этого параметра равно 0, то при редактировании словаря компонент сам его сохраняет, 
		/// если равно 1 - то для его сохранения он запускает сбалансированную активность.
		/// </summary>
		public Boolean DoUseExternalPhaseForEditVocabulary
		{
			get 
			{
				// An unset parameter counts as false.
				if (DoUseExternalPhaseForEditVocabularyProperty.Value == null)
				{
					return false;
				}
				return DoUseExternalPhaseForEditVocabularyProperty.Value == 1; 
			}
			set { DoUseExternalPhaseForEditVocabularyProperty.Value = value ? 1 : 0; }
		}

		[ActivityParameter(AlternativeName = "НовыйСоставСловаря")] 
		public StringWrapper NewVocabularyContentsProperty { get; set; }
		
		public String NewVocabularyContents
		{
			get { return NewVocabularyContentsProperty.Value; }
			set { NewVocabularyContentsProperty.Value = value; }
		}

		[ActivityParameter(AlternativeName = "НеобходимостьСохраненияСловаря")] 
		public NumberWrapper NeedToSaveVocabularyProperty { get; set; }

		public Boolean NeedToSaveVocabulary
		{
			// Any value other than 1, including null, reads as false.
			get { return NeedToSaveVocabularyProperty.Value == 1; }
			set { NeedToSaveVocabularyProperty.Value = value ? 1 : 0; }
		}
}
}
