using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.ORM.SQLObject;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.XamlControls.Controls.DataGrid;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Базовый справочник записей стоп-листа
    /// </summary>
    public class StoplistSubjectReferenceActivity : DataGridActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState"></param>
        public StoplistSubjectReferenceActivity(IScriptState scriptState )
            : base (scriptState)
        {
        }

        /// <summary>
        /// Тип записи стоп-листа, для предотобора в БВизируемое св-во
        /// </summary>
        protected RObjectStandardTypes StoplistSubjectType { get; set; }

        /// <summary>
        /// Метод вызывается перед отображением представления, наполняет предотборы
        /// </summary>
        /// <param name="parameters"></param>
        protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters parameters)
        {
            // A new FilterBehavior value of 1 is set on every start, replacing anything set
            // before, and must be in place before the base start reads it.
            this.FilterBehavior = new NumberWrapper();
            this.FilterBehavior.Value = 1;

            base.OnStarting(parameters);
        }
    }
}
