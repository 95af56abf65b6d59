/*
 * Runs a data-grid report for one credit agreement. OnStarting works out the agreement id, taking
 * it from the first operation document when the parameter is -1, and appends it to
 * Report_Parameters before the base start runs. OnGetViewModel then loads the report definition
 * once through setReport and builds the grid view model on it. Failures while building the view
 * model or the view are written to the environment protocol and rethrown.
 */
using System;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.Controls.Xaml;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Agree.AgreeEditView
{
    public class RCreditAgreeDebtStructureReportActivity : DataGridActivity
    {
        private NumberWrapper _agreeId = new NumberWrapper();
        [ActivityParameterAttribute(AlternativeName = "IDдоговора")]
        public NumberWrapper AgreeId
        {
            get { return _agreeId; }
            set { _agreeId = value; }
        }

        public RCreditAgreeDebtStructureReportActivity(IScriptState scriptState) : base(scriptState) { }

        protected override void OnStarting(IActivityParameters parameters)
        {
            // A ReportName that exists but is empty gets the default name. A null ReportName stays
            // null, and setReport later falls back to the same name.
            if ((this.ReportName != null) && (this.ReportName.IsNull))
                this.ReportName = new StringWrapper("CreditAgreeDebtStructure");
            if ((this.AgreeId != null) && (!this.AgreeId.IsNull))
            {
                long agreeId = Convert.ToInt64(this.AgreeId.Value);
                // -1 means the id is taken from the first operation document. For example,
                // PrimaryObjectID 42 appends ';AgreeID^R=42' to Report_Parameters.
                if (agreeId == -1)
                {
                    if (this.ScriptState.OperationDocuments.Count > 0)
                        agreeId = Convert.ToInt64(this.ScriptState.OperationDocuments[0].PrimaryObjectID);
                    else throw new Exception("Не заполнен операционный документ в котором должен быть IDдоговора");
                }
                this.Report_Parameters += ";AgreeID^R=" + agreeId;
            }
            else throw new Exception("Не заполнен параметр этапа IDдоговора");
            base.OnStarting(parameters);
        }

        protected override IViewModel OnGetViewModel()
        {
            try
            {
                setReport();

                // setReport must run first. It fills Report and, through its ref arguments, the
                // inherited container and SQL collection that the view model is built from.
                this.dataGridViewModel = new DataGridViewModel(this, SqlCollection, this.Report);

                return base.OnGetViewModel();
            }
            catch (Exception ex)
            {
                REnvironment.Current.Protocol.PutExceptionMessage(ex);
                throw;
            }
        }
        private void setReport()
        {
            // The definition is loaded only once, and later calls keep the existing Report.
            if (this.Report == null)
            {
                string reportName = "CreditAgreeDebtStructure";
                if (this.ReportName != null && !this.ReportName.IsNull)
                    reportName = this.ReportName.Value;
                this.Report = ReportHelper.GetReport(this.ScriptState, reportName, ref _conteiner, ref m_SqlCollection);
            }
        }
        protected override IView OnGetView()
        {
            try
            {
                return base.OnGetView();
            }
            catch (Exception ex)
            {
                REnvironment.Current.Protocol.PutExceptionMessage(ex);
                throw;
            }
        }
    }
}
