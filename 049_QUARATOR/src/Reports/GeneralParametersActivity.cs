/*
 * Shows the report's general parameters in a data grid. OnStarting assigns the report name
 * "GeneralParameters" and then runs the base start. OnGetViewModel loads the report and its
 * collection and builds a GeneralParametersViewModel once. It also sets the grid's title from
 * PhaseWindowHeader or a default. On termination the grid's result becomes the activity's result.
 */
using System;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using ICSharpCode.AvalonEdit.CodeCompletion;
using QUARATOR.AvalonEdit.Description;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Controls.Xaml;
using QUARATOR.CoreActivities.DataGrid;
namespace QUARATOR.Reports
{
    public class GeneralParametersActivity : DataGridActivity
    {
        NumberWrapper ParamId { get; set; }
        public GeneralParametersActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            // The name is assigned before base.OnStarting runs, so it is already in place during
            // the base start.
            this.ReportName = new StringWrapper("GeneralParameters");
            base.OnStarting(parameters);
        }

        protected override IViewModel OnGetViewModel()
        {
            try
            {
                // This reload runs on every call, even when the grid view model already exists and
                // is reused.
                SetReportAndCollection();
            }
            catch (Exception e)
            {
                // A load failure is recorded under ERROR_PARAMS with the exception message, the
                // activity is terminated, and no view model is returned.
                ScriptState.AddError("ERROR_PARAMS", e.Message);
                Terminate();
                return null;
            }
            if (this.dataGridViewModel == null)
            {
                dataGridViewModel = new GeneralParametersViewModel(this, this.SqlCollection, Report);
            }
            // The header is used only when it exists, is not null and is not blank; otherwise the
            // fixed default title is applied.
            if (PhaseWindowHeader != null && !PhaseWindowHeader.IsNull && dataGridViewModel != null && !string.IsNullOrWhiteSpace(PhaseWindowHeader.Value))
            {
                dataGridViewModel.Title = PhaseWindowHeader.Value;
            }
            else
            {
                dataGridViewModel.Title = "Общие параметры отчета";
            }
            return dataGridViewModel;


        }

        protected override void OnTerminating()
        {
            base.OnTerminating();
            // The base termination runs first, then the grid's result becomes the activity result;
            // the cast leaves it null when the result is not an RActivityResult. Without a grid
            // view model (loading failed) the result already set stays.
            if (this.dataGridViewModel != null)
            {
                RActivityResult res = this.dataGridViewModel.GetResult() as RActivityResult;
                this.SetResult(res);
            }
        }
    }
}
