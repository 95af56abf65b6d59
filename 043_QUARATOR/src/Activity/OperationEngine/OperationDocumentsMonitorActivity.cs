/*
 * Runs a report-based monitor of operation documents for the current script step. Starting forces
 * the report name to "OperDocsMonitor" and the filter behaviour to 0, and the report parameters
 * are always built from the script state's OPID and PHID. When the view is requested, the report
 * and SQL collection are prepared first and then handed to a dedicated data-grid view model.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.View.Core;

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// Мониторинг операционных документов
    /// </summary>
    internal class OperationDocumentsMonitorActivity :
        RMonitorActivity, IOperationDocumentsMonitorActivity
    {
        /// <summary>
        /// Конструктор класса активности
        /// </summary>
        /// <param name="scriptState">Состояние сеанса скрипта</param>
        public OperationDocumentsMonitorActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Получить модель отображения активности
        /// </summary>
        /// <returns>Модель отображения активности</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // Must come before the constructor call below, which reads SqlCollection and Report.
            base.SetReportAndCollection();
            this.dataGridViewModel = 
                new ViewModel.OperationEngine.OperationDocumentsMonitorViewModel(this, string.Empty, this.SqlCollection, this.Report);
            return base.OnGetViewModel();
        }

        #region << RActivity.OnStarting >>

        /// <summary>
        /// Параметры отчета
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыОтчета")]
        public override QUARATOR.Core.StringWrapper ReportParameters
        {
            get
            {
                // Ignores any assigned value and rebuilds the string on each read, e.g. OPID 15
                // and PHID 3 give "OPID=15;PHID=3".
                return new QUARATOR.Core.StringWrapper(
                    string.Format(
                    "OPID={0};PHID={1}",
                    System.Convert.ToInt64(base.ScriptState.OPID),
                    base.ScriptState.PHID));
            }
            set
            {
                // Stored by the base, but the getter above never reads it back.
                base.ReportParameters = value;
            }
        }

        /// <summary>
        /// Действия при старте активности
        /// </summary>
        /// <param name="parameters">Параметры активности</param>
        protected override void OnStarting(IActivityParameters parameters)
        {
            // Created when absent so that Value can be set; any name the caller supplied is
            // overwritten.
            if (ReportName == null)
            {
                ReportName = new QUARATOR.Core.StringWrapper();
            }
            ReportName.Value = "OperDocsMonitor";

            if (FilterBehavior == null)
            {
                FilterBehavior = new NumberWrapper();
            }
            FilterBehavior.Value = 0;

            // Called last so that the base start sees the fixed report name and filter value.
            base.OnStarting(parameters);
        }

        #endregion
    }
}
