/*
 * Configures the base stop-list entry reference for natural persons. It sets the entry type used
 * for pre-filtering to NaturalClient and points ReportName at a new wrapper holding
 * "tblStoplistEntriesFis". Both values are set in the constructor, before the base OnStarting
 * runs.
 */
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.ORM.SQLObject;
using QUARATOR.XamlControls.Controls.DataGrid;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Справочник записей стоп-листа, по физ.лицам
    /// </summary>
    public class StoplistSubjectFisReferenceActivity : StoplistSubjectReferenceActivity
    {

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState"></param>
        public StoplistSubjectFisReferenceActivity(IScriptState scriptState)
            :base (scriptState)
        {
            StoplistSubjectType = RObjectStandardTypes.NaturalClient;

            // A new StringWrapper replaces whatever ReportName held, so only this report name is
            // used.
            ReportName = new StringWrapper();
            ReportName.Value = "tblStoplistEntriesFis";
        }
    }
}
