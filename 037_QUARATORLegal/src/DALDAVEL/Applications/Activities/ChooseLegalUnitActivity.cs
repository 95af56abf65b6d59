using System;
using QUARATOR.Activity.Core;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Legal.DALDAVEL.Applications.ViewModels;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml.Grid;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.View.Core;
using QUARATOR.Collection.Builder;
using QUARATOR.ViewModel.Core;
using QUARATOR.Collection;
using QUARATOR.BankOperation;
using System.Text;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Legal.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Класс программного интерфейса прикладного кода для выбора юр. лица, организации и договора.
	/// </summary>
	public class ChooseLegalUnitActivity : DataGridActivity
	{
		/// <summary>
		/// Конструктор нового экземпляра класса ChooseLegalUnitActivity.
		/// </summary>
		/// <param name="scriptState">Состояние скрипт-процесса, на котором выполняется активность.</param>
		public ChooseLegalUnitActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}

		/// <summary>
		/// Получает или задает выходное значение.
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдВыбранногоЮрЛица")]
		public virtual NumberWrapper OutLegalID { get; set; }


		/// <summary>
		/// Получает или задает выходное значение.
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдВыбраннойОрганизации")]
		public virtual NumberWrapper OutLegalUnitID { get; set; }


		/// <summary>
		/// Получает или задает выходное значение.
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдВыбранногоДоговора")]
		public virtual NumberWrapper OutLegalAgreeID { get; set; }


		#region InParams

		/// <summary>
		/// Получает или задает входное значение.
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдЗаданногоЮрЛица")]
		protected virtual StringWrapper InLegalID { get; set; }

		/// <summary>
		/// Получает или задает входное значение.
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдЗаданнойОрганизации")]
		protected virtual StringWrapper InLegalUnitID { get; set; }

		/// <summary>
		/// Получает или задает входное значение.
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдЗаданногоДоговора")]
		protected virtual StringWrapper InLegalAgreeID { get; set; }

		/// <summary>
		/// Получает или задает входное значение.
		/// </summary>
		[ActivityParameter(AlternativeName = "ТолькоЮрЛицоПродажаПокупка")]
		protected virtual StringWrapper InOnlyLegalBuySellCredit { get; set; }

		#endregion


		/// <summary>
		/// При запуске активности.
		/// </summary>
		/// <param name="parameters">Параметры операции.</param>
		protected override void OnStarting(IActivityParameters parameters)
		{
			// Only fills in the report name when the caller gave none, so an explicitly passed
			// report always wins over this default.
			if (ReportName.IsNull)
			{
				ReportName.Value = "tblChooseAgreeCMPClist";
			}
			
			// The base start runs after the default is set, so it already sees the final report
			// name.
			base.OnStarting(parameters);
		}
			
		/// <summary>
		/// Appends "name=value;" for a non-empty input; a leading '~' is stripped and the name gets
		/// the "^R" suffix, e.g. "~15" for ogr_code gives "ogr_code^R=15;". Null or empty inputs
		/// add nothing.
		/// </summary>
		private void getParameterString(StringBuilder sb, string paramName, StringWrapper paramValue)
		{
			if (paramValue.Value != null && !String.IsNullOrEmpty(paramValue.Value.ToString()))
			{
				string pValue = paramValue.Value.ToString();
				bool inverce = false;
				if (pValue[0]=='~')
				{
					pValue = pValue.Substring(1);
					inverce = true;
				}
				string addParam = paramName + (inverce ? "^R" : "") + "=" + pValue + ";";
				sb.Append(addParam);
			}
		}
		
		/// <summary>
		/// Возвращает получая ссылку на модель типа представления.
		/// </summary>
		/// <returns>Модель типа представления.</returns>
		protected override IViewModel OnGetViewModel()
		{
			// Set before the base builds the grid, so the list opens in selection mode and reloads
			// when parameters change.
			SelectObject = new BoolWrapper(true);
			ResetCollectionWhenParameterChanged = new BoolWrapper(true);
			
			string addParam = String.Empty;
			StringBuilder addParamBuilder = new StringBuilder();
			getParameterString(addParamBuilder, "ogr_code", InLegalID);
			getParameterString(addParamBuilder, "sub_org_code", InLegalUnitID);
			getParameterString(addParamBuilder, "agree_id", InLegalAgreeID);
			getParameterString(addParamBuilder, "action_type", InOnlyLegalBuySellCredit);
			addParam = addParamBuilder.ToString();
			// Caller-supplied report parameters are kept and the input filters are appended after
			// a ';' separator.
			if (ReportParameters.IsNull)
			{
				ReportParameters.Value = addParam;
			}
			else
			{
				ReportParameters.Value += ";" + addParam;
			}
			
			// Report, collection and view model are created only once; later calls reuse what
			// already exists.
			if (Report == null)
			{
				Report = ReportHelper.GetReport(ReportName.Value, ref m_SqlCollection);
			}

			// A collection is built from the report's SQL only if the lookup did not already
			// return one through the ref argument.
			if (m_SqlCollection == null && Report != null)
			{
				m_SqlCollection = new CYDALIXCollection(Report.SqlExpression);
			}

			if (dataGridViewModel == null)
			{
				// Ties the grid to the view model that writes the three selected ids back into
				// this activity on OK.
				dataGridViewModel = new ChooseLegalUnitViewModel(this, m_SqlCollection, Report);
			}
			
			return base.OnGetViewModel();
		}
	}
}
