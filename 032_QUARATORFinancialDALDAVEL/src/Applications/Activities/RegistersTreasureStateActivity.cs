/*
 * Sets up a view model for a member object's treasure states in either read-only or edit mode. At
 * start it takes the object from the nMBID and nMBST parameters when both are given, otherwise
 * from the operation document. The mode defaults to edit when unset, and the base start runs only
 * after the view model has been filled in.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Financial.DALDAVEL;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    internal class RegistersTreasureStateActivity : RBasePhaseActivity
    {
        public RegistersTreasureStateActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "nMode")]
        public NumberWrapper Mode
        {
            // The three wrappers are created empty on first access, so the null checks in
            // OnStarting always have an object to inspect.
            get { return objWorkMode ?? (objWorkMode = new NumberWrapper()); }
            set { objWorkMode = value; }
        }
        private NumberWrapper objWorkMode;

        /// <summary>
        /// Идентификатор объекта над которым будут выполняться действия
        /// </summary>
        [ActivityParameter(AlternativeName = "nMBID")]
        public NumberWrapper ObjectID
        {
            get { return objMBID ?? (objMBID = new NumberWrapper()); }
            set { objMBID = value; }
        }
        private NumberWrapper objMBID;

        /// <summary>
        /// Тип объекта над которым будут выполняться действия
        /// </summary>
        [ActivityParameter(AlternativeName = "nMBST")]
        public NumberWrapper ObjectTypeID
        {
            get { return objMBST ?? (objMBST = new NumberWrapper()); }
            set { objMBST = value; }
        }
        private NumberWrapper objMBST;

        protected override IView OnGetView()
        {
            return new RegistersTreasureStateView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RegistersTreasureStateViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            if (Mode.IsNull)
            {
                // An unbound or empty mode is treated as 1, which selects edit mode below.
                Mode.Value = 1;
            }

            // Only a mode of exactly 0 gives read-only; 1, 2 or any other value turns editing on.
            if (Mode.Value == 0)
            {
                (ViewModel as RegistersTreasureStateViewModel).IsEditMode = false;
            }
            else
            {
                (ViewModel as RegistersTreasureStateViewModel).IsEditMode = true;
            }

            // Both the ID and the type must be present for the parameters to be used; with only
            // one of them, the member comes from the operation document instead.
            if (ObjectID.Value != null && ObjectTypeID.Value != null)
            {
                (ViewModel as RegistersTreasureStateViewModel).MemberId = Convert.ToDecimal(ObjectID.Value);
                (ViewModel as RegistersTreasureStateViewModel).MemberStatusCode = Convert.ToDecimal(ObjectTypeID.Value);
            }
            else
            {
                // Without parameters, the member comes from the single operation document: none
                // gives VBS04 and more than one gives OPERDOC004, each reported with the operation
                // ID.
                if (this.ScriptState.OperationDocuments.Count == 0)
                {
                    this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
                    this.Terminate();
                }
                else if (this.ScriptState.OperationDocuments.Count > 1)
                {
                    this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString());
                    this.Terminate();
                }
                (ViewModel as RegistersTreasureStateViewModel).MemberId = ScriptState.OperationDocuments[0].PrimaryObjectID;
                (ViewModel as RegistersTreasureStateViewModel).MemberStatusCode = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
            }

            // Runs last, after the mode and member have been placed on the view model.
            base.OnStarting(activityParameters);
        }
    }
}
