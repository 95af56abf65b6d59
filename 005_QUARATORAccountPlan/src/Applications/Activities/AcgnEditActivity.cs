/*
 * Validates the operation's parameters before the group account name edit dialog starts, and
 * supplies that dialog's view model and view to the phase framework. OnStarted settles the work
 * mode from Mode or New and writes it into the view model. In every mode except Create it requires
 * exactly one operation document or an ACGN value. If a check fails, it records an error and
 * terminates without calling base.OnStarted. The view model later reads Mbst, listMBST and ACGN
 * from this activity.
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
    public class AcgnEditActivity: RBasePhaseActivity
    {

        public AcgnEditActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        public NumberWrapper Mode { get; set; }

        public NumberWrapper New { get; set; }

        public NumberWrapper Mbst { get; set; }

        public StringWrapper listMBST { get; set; }

        public NumberWrapper ACGN { get; set; }

        protected override IViewModel OnGetViewModel()
        {
            return new AcgnEditViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new QUARATOR.AccountPlan.Applications.Views.AcgnEditView();
        }

        protected override void OnStarted()
        {
            var model = ViewModel as AcgnEditViewModel;
            if (model == null) Terminate();

            #region Checking

            // Mode is derived only when empty. No New gives 0. Otherwise New = 1 gives 2, and any
            // other New gives 1, with an empty value read as 0. For example, New = 0 yields Mode
            // 1.
            if (Mode.IsNull || Mode.Value == null)
            {
                if (New.IsNull) Mode.Value = 0;
                else
                {
                    var nmode = New.Value == null ? 0 : New.Value.Value;
                    Mode.Value = (nmode == 1) ? 2 : 1;
                }
            }
            // Set before base.OnStarted so the view model's lazily built SelectedAcgn knows
            // whether to create a new object or load an existing one.
            model.WorkMode = (WorkMode)Convert.ToInt32(Mode.Value);

            if (model.WorkMode != WorkMode.Create)
            {
                // ACGN is the fallback when there is not exactly one document. The view model's
                // loader reads it only when there are no documents at all.
                if ( ScriptState.OperationDocuments.Count != 1 && ACGN.IsNull)
                {
                    ScriptState.AddError("TEXT",
                                         String.Format(
                                             "В операции {0} необходимо задать параметр ACGN или или передать Групповое имя в основном объекте операционного документа.",
                                             ScriptState.OPID.ToString()));
                    Terminate();
                    return;
                }
            }

            #endregion
            
            // Reached only when every check has passed.
            base.OnStarted();
        }
    }
}
