/*
 * Activity that opens a report grid for picking an object. It exposes the chosen object's type and
 * ID as script parameters under alternative names. Its constructor turns on object selection. When
 * it builds its view model, it copies the script's OPID into the report parameter "Операция", if
 * the report declares that parameter.
 */
using System.Linq.Expressions;
using System.Windows.Controls;
using QUARATOR;
using QUARATOR.Activity;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Navigation;
using QUARATOR.Business.Core;
using QUARATOR.Business.LicenseSystem;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.TypeManager.CreateParameters;
using QUARATOR.Protocol.Core;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Types;
using QUARATOR.ViewModel.Core;
using QUARATOR.Reports.Sql;
using QUARATOR.XmlReport;
using QUARATOR.DataExport;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Script;
using QUARATOR.ViewModel.XamlControls;

namespace QUARATOR.CoreActivities.DataGrid
{	
	public class SelectObjectOnReportActivity : DataGridActivity
	{
		[ActivityParameter(AlternativeName="ТипОбъекта")]
		public override NumberWrapper TypeSelectedObject
		{
			get { return base.TypeSelectedObject; }
			set { base.TypeSelectedObject = value; }
		}

		[ActivityParameter(AlternativeName="ИдентификаторОбъекта")]
		public override NumberWrapper IdSelectedObject
		{
			get { return base.IdSelectedObject; }
			set { base.IdSelectedObject = value; }
		}

		public SelectObjectOnReportActivity(IScriptState scriptState) : base(scriptState)
		{
			SelectObject = new BoolWrapper(true);
		}

        protected override IViewModel OnGetViewModel()
        {
			IViewModel viewModel = base.OnGetViewModel();
			DataGridViewModel dataGridViewModel = viewModel as DataGridViewModel;

			if(dataGridViewModel != null && dataGridViewModel.Report != null &&
				dataGridViewModel.SqlCollection != null)
				{
					// Looked up with false as the second argument; a report without this parameter
					// is shown unchanged.
					CydaLixParameter operationParameter = dataGridViewModel.SqlCollection.Parameters.GetByName("Операция", false);
					if(operationParameter != null)
					{
						operationParameter.Value = ScriptState.OPID;
					}
				}
			
			return viewModel;
        }
	}
}
