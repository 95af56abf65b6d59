/*
 * Sets up a data-grid report activity that lists blocked objects. On start it sets the window
 * header and the report name. When an operation number was supplied, it passes that number on as a
 * report parameter, and only then lets the base activity continue the start.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.CoreActivities.ExportableDataGrid;
using QUARATOR.Utility;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// Активность "Список заблокированных объектов".
    /// </summary>
    public class BlockingListActivity : DataGridActivity
    {
        /// <summary>
        /// Конструктор активности.
        /// </summary>
        /// <param name="scriptState">Состояние операции.</param>
        public BlockingListActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Вызывается при запуске активности на выполнение.
        /// </summary>
        /// <param name="parameters">Параметры активности <see cref="IActivityParameters"/>.</param>
        protected override void OnStarting(IActivityParameters parameters)
        {
            this.PhaseWindowHeader = new QUARATOR.Core.StringWrapper();
            this.PhaseWindowHeader.Value = "Список заблокированных объектов";

            // The report name wrapper is created only when absent, so an existing instance is
            // reused and just has its value overwritten.
            if (this.ReportName == null)
            {
                this.ReportName = new QUARATOR.Core.StringWrapper();
            }
            this.ReportName.Value = "BlockingList";
            // Without an operation number the report parameters are left as they were; with one
            // whose value formats as 1234 they become "SS_OPID=1234".
            if (!this.OPID.IsNull)
            {
                string sqlParams = String.Format("SS_OPID={0}", OPID.Value);
                this.ReportParameters.Value = sqlParams;
            } 
            // The base start runs last, after the header, report name and parameters have been set
            // on this activity.
            base.OnStarting(parameters);
        }

        /// <summary>
        /// Уникальный порядковый номер банковской операции.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторОперации")]
        public QUARATOR.Core.NumberWrapper OPID { get; set; }
    }
}
