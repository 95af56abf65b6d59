/*
 * Validates the parameters for the account plan element edit dialog and copies them into its view
 * model before the phase framework starts. OnStarted defaults Mode to 0 and, in Create mode,
 * requires IntElementLevel. A level-1 create is the only case that needs IdAccountingPlan instead
 * of an operation document. Every other case requires exactly one document, whose primary object
 * the view model either loads or uses as the new element's parent. Each failed check records an
 * error, terminates and skips base.OnStarted.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial;
using QUARATOR.Interfaces;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.AccountPlan.Applications.ViewModels;
using QUARATOR.AccountPlan.Models;
using System;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.AccountPlan.Applications.Activities
{
    public class ElementAccPlanEditActivity: RBasePhaseActivity
    {

        public ElementAccPlanEditActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        public NumberWrapper Mode { get; set; }

        public NumberWrapper IntElementLevel { get; set; }

        public NumberWrapper ExtentionMode { get; set; }

        public NumberWrapper IdAccountingPlan { get; set; }

        protected override IViewModel OnGetViewModel()
        {
            return new ElementAccPlanEditViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new QUARATOR.AccountPlan.Applications.Views.ElementAccPlanEditView();
        }

        protected override void OnStarted()
        {
            var model = ViewModel as ElementAccPlanEditViewModel;
            if (model == null) Terminate();

            #region Checking

            // An empty Mode becomes 0 and is cast directly to WorkMode.
            if (Mode.IsNull || Mode.Value == null) Mode.Value = 0;
            model.WorkMode = (WorkMode)Convert.ToInt32(Mode.Value);

            if (model.WorkMode == WorkMode.Create)
            {
                if (IntElementLevel.IsNull || IntElementLevel.Value == null)
                {
                    // The error argument is the first document's primary object ID, so this branch
                    // reads OperationDocuments[0] even though the document count is checked only
                    // afterwards.
                    ScriptState.AddError("GL002", ScriptState.OperationDocuments[0].PrimaryObjectID.ToString());
                    Terminate();
                    return;
                }
                // Stored on the model so _InitNewElement can set the level and choose between a
                // top-level and a child element.
                model.CreateElemLevel = Convert.ToInt32(IntElementLevel.Value);
            }
            // A level-1 element has no parent object, so its plan ID comes from the parameter. All
            // other modes and levels take the target or parent from the single operation document.
            if( ! (model.WorkMode == WorkMode.Create && model.CreateElemLevel == 1)){
                if (ScriptState.OperationDocuments.Count != 1)
                {
                    ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                    Terminate();
                    return;
                }
            }
            else{
                if(IdAccountingPlan.IsNull || IdAccountingPlan.Value == null){
                    ScriptState.AddError("GL004", "");
                    Terminate();
                    return;
                }
                // Converted to int, then stored into the model's decimal IdAccountingPlan.
                model.IdAccountingPlan = Convert.ToInt32(IdAccountingPlan.Value);
            }

            #endregion

            // By this point CreateElemLevel and IdAccountingPlan are on the model, ready for the
            // lazy SelectedElement.
            base.OnStarted();
        }
    }
}
