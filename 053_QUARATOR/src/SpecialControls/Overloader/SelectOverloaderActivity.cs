/*
 * Runs a data-grid activity for overloaders that uses the report name "Overloaders" when no name
 * is given. On start, a ReportName wrapper holding a null value is replaced before the base start
 * logic runs. When a view model is requested, the report is loaded once. Then a
 * SelectOverloaderViewModel is built from the activity, its SQL collection and that report, and
 * stored before the base method is called.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Export;
using QUARATOR.Core;
using QUARATOR.Core.Collections;
using QUARATOR.Core.OperationEngine;
using QUARATOR.LogicalOperation.Core;
using QUARATOR.PresentationCore;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Controls.Wpf;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Controls.Expression;
using QUARATOR.ExpressionEnvirontment;
using System.Xml.XPath;
using QUARATOR.Controls.XamlEditor;

namespace QUARATOR.SpecialControls.Overloader
{
    public class SelectOverloaderActivity : DataGridActivity
    {
        //-------------------constructors---------------------------------------------

        public SelectOverloaderActivity() : base(null)
        {
            // This constructor passes no script state and initialises the shared resource
            // dictionary.
            RResourceDictionary.Init();
        }

        public SelectOverloaderActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            if (ReportName != null && ReportName.IsNull)
                ReportName = new StringWrapper("Overloaders");

            base.OnStarting(parameters);
        }

        protected override IViewModel OnGetViewModel()
        {
            setReport();


            dataGridViewModel = new SelectOverloaderViewModel(this, SqlCollection, Report);

            return base.OnGetViewModel();
        }

        private void setReport()
        {
            // A report that is already set is kept, so later view-model requests do not load it
            // again.
            if (Report != null)
                return;
            string reportName = "Overloaders";
            if (ReportName != null && !ReportName.IsNull)
                reportName = ReportName.Value;
            // The container and SQL collection are passed by ref, so GetReport can replace them,
            // and OnGetViewModel reads SqlCollection only after this call.
            base.Report = Controls.Xaml.ReportHelper.GetReport(ScriptState, reportName, ref _conteiner, ref m_SqlCollection);
        }


    }
}
