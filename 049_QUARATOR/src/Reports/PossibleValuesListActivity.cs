/*
 * Shows the list of possible values in a data grid. OnStarting assigns the report name
 * "PossibleValuesList" before the base start. OnGetViewModel makes sure the grid view model exists
 * and then defers to the base implementation. BeforeTerminate copies the grid's result into the
 * activity's result.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ReportGeneration;
using QUARATOR.Collection.SQL;
using ICSharpCode.AvalonEdit.CodeCompletion;
using QUARATOR.AvalonEdit.Description;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Controls.Xaml;
using QUARATOR.Composer.SQLControls;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Business.TypeManager.Report;
namespace QUARATOR.Reports
{
    public class PossibleValuesListActivity : DataGridActivity
    {
        NumberWrapper ParamId { get; set; }
        public PossibleValuesListActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            base.ReportName = new StringWrapper("PossibleValuesList");
            base.OnStarting(parameters);
        }

        protected override IViewModel OnGetViewModel()
        {
            GetValue();
            // The base implementation runs only after GetValue has set dataGridViewModel.
            return base.OnGetViewModel();
        }
        void GetValue()
        {
            // Runs only on the first call: ReportHelper.GetReport fills _conteiner and
            // m_SqlCollection through ref and returns the report, and the view model is built from
            // them with an empty string as its second argument. Exceptions from loading are not
            // caught here.
            if (this.dataGridViewModel == null)
            {
                this.Report = ReportHelper.GetReport(this.ScriptState, ReportName.Value, ref _conteiner, ref this.m_SqlCollection);
                dataGridViewModel = new PossibleValuesListViewModel(this, "", this.SqlCollection, this.Report);
            }
        }

        /// <summary>
        /// Runs before termination so the grid's result is stored as the activity result. Without a
        /// grid view model (loading failed) the result already set stays.
        /// </summary>
        protected override void BeforeTerminate()
        {
            if (this.dataGridViewModel != null)
            {
                RActivityResult res = this.dataGridViewModel.GetResult() as RActivityResult;
                this.SetResult(res);
            }
        }
    }
}
