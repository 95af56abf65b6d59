/*
 * Sets up a data grid journal over the report named TypicalOperationDocumentList and attaches an
 * OperDocListViewModel to it. The report name is fixed during start-up. The report and its SQL
 * collection are fetched on the first view-model request and then reused, while a new view model
 * is built on every request.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Payment.RDocument;
using QUARATOR.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.DataAccess;
using QUARATOR.ViewModel.Core;
using QUARATOR.Collection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.Financial.DALDAVEL.EditOperationDocument
{
    /// <summary>
    /// Журнал типовых операционных документов
    /// </summary>
    public class OperDocListActivity : DataGridActivity
    {

        public OperDocListActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            // The report name is assigned before base.OnStarting runs, so the base start-up
            // already sees it.
            ReportName = new StringWrapper("TypicalOperationDocumentList");
            base.OnStarting(parameters);
        }

        protected override IViewModel OnGetViewModel()
        {
            if (Report == null)
            {
                // The helper fills _conteiner and m_SqlCollection through ref, and the new view
                // model is then built from m_SqlCollection.
                Report = ReportHelper.GetReport(ScriptState, "TypicalOperationDocumentList", ref _conteiner, ref m_SqlCollection);
            }
            this.dataGridViewModel = new OperDocListViewModel(this, string.Empty, this.m_SqlCollection, this.Report);

            return base.OnGetViewModel();
        }
    }
}
