/*
 * Shows the UsingSchemasInProducts report grid for one accrual schema and lets the user pick a
 * single row. OnStarting runs first. It requires IdSchema and WorkMode, and adds an error and
 * terminates if either is missing. Otherwise it turns WorkMode into a display mode and a filter
 * setting and packs the schema id and mode into ReportParameters. OnGetViewModel then prepares the
 * report and its collection, builds the grid view model on first use, and applies the optional
 * window title and default-settings flag.
 */
using System;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Agree.DALDAVEL.Collections;
using QUARATOR.Agree.DALDAVEL.ViewModels;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities;
namespace QUARATOR.Agree.DALDAVEL.Activities
{
    public class UsingSchemaInProductsActivity : DataGridActivity
    {
        /// <summary>
        /// Fixes the report name and limits selection to exactly one object, so every instance
        /// opens the same grid in single-pick mode.
        /// </summary>
        public UsingSchemaInProductsActivity(IScriptState scriptState) : base(scriptState) 
        {
            ReportName = new QUARATOR.Core.StringWrapper("UsingSchemasInProducts");
            SelectObject = new BoolWrapper(true);
            SelectOnlyOneObject = true;
        }

        /// <summary>
        /// Идентификатор схемы начислений %% по дополнительным условиям питания вкладов
        /// </summary>
        [ActivityParameter(AlternativeName = "IdSchema")]
        public NumberWrapper IdSchema { get; set; }

        //Режим работы
        [ActivityParameter(AlternativeName = "WorkMode")]
        public NumberWrapper WorkMode { get; set; } 

        protected override IViewModel OnGetViewModel()
        {

            // Any exception while preparing the report or collection becomes an ERROR_PARAMS error
            // carrying its message, and no view model is returned.
            try
            {
                SetReportAndCollection();
            }
            catch (Exception exc)
            {
                ScriptState.AddError("ERROR_PARAMS", exc.Message);
                Terminate();
                return null;
            }

            // Built once and reused on later calls; the title and settings below are reapplied to
            // that same instance.
            if (dataGridViewModel == null)
            {
                dataGridViewModel = new UsingSchemaInProductsViewModel(this, SqlCollection, Report)
               {
                   ForTest = false
               };
            }

            // An empty or whitespace header leaves the view model's own title in place.
            if (PhaseWindowHeader != null && !PhaseWindowHeader.IsNull && dataGridViewModel != null && !string.IsNullOrWhiteSpace(PhaseWindowHeader.Value))
            {
                dataGridViewModel.Title = PhaseWindowHeader.Value;
            }

            if (
                 SetDefaultSettingOnStart != null && !SetDefaultSettingOnStart.IsNull
                 )
            {
                dataGridViewModel.SetDefaultSettingOnStart = SetDefaultSettingOnStart.Value.Value;
            }
        
            return dataGridViewModel;
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            long DISPLAY_MODE;

            // FilterBehavior and ReportParameters are set only when both parameters are present.
            if (IdSchema.IsNull || IdSchema.Value == null)
            {
                ScriptState.AddError("TEXT", "Не задан идентификатор схемы начисления");
                Terminate();
            }
            else if(WorkMode.IsNull || WorkMode.Value == null)
            {
                ScriptState.AddError("TEXT", "Не задан режим работы");
                Terminate();
            }
            else
            {
                FilterBehavior = new QUARATOR.Core.NumberWrapper();

                // View mode (0) and any unrecognized value both give mode 0; only 3 gives 1, e.g.
                // WorkMode 3 sets DISPLAY_MODE and FilterBehavior to 1.
                switch (Convert.ToInt64(WorkMode.Value))
                {
                    case 0:  // WorkMode == TABLE_MODE.ПРОСМОТР)
                        DISPLAY_MODE = 0;
                        FilterBehavior.Value = (decimal)0;
                        break;

                    case 3:  //WorkMode == TABLE_MODE.ИСТОРИЯ
                        DISPLAY_MODE = 1;
                        FilterBehavior.Value = (decimal)1;
                        break;

                    default:
                        DISPLAY_MODE = 0;
                        FilterBehavior.Value = (decimal)0;
                        break;
                }

                // For example, IdSchema 42 with WorkMode 3 yields "INSC=42;MODE=1".
                ReportParameters = new QUARATOR.Core.StringWrapper(string.Format("INSC={0};MODE={1}", Convert.ToInt64(IdSchema.Value), DISPLAY_MODE));
            }

            base.OnStarting(activityParameters);
        }
    }
}
