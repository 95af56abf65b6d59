/*
 * Opens the typical-activity editor window and turns its two script parameters, bound by their
 * alternative names, into the activity ID and edit mode the view model needs. A missing or null
 * parameter falls back to ID 0 or to view-only mode.
 */
using System;
using QUARATOR.Activity.TypeManager;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.View.TypeManager;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.TypeManager;

namespace QUARATOR.Activity.TypeManager
{
    public class TypicalActivityEditorActivity : Core.RBasePhaseActivity
    {
        public TypicalActivityEditorActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        [Core.ActivityParameter(AlternativeName = "ИдентификаторТиповойДеятельности")]
        public NumberWrapper TypicalActivityID { get; set; }

        [Core.ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper EditMode { get; set; }


        protected override View.Core.IView OnGetView()
        {
            return new TypicalActivityEditorWindow();
        }


        protected override IViewModel OnGetViewModel()
        {
            decimal typicalActivityID = 0;
            if (TypicalActivityID != null && !TypicalActivityID.IsNull)
            {
                typicalActivityID = TypicalActivityID.Value.Value;
            }
            ViewModelEditMode editMode = ViewModelEditMode.ViewOnly;
            if (EditMode != null && !EditMode.IsNull)
            {
                // Convert.ToInt32 rounds to the nearest integer with ties going to even, so 2.5
                // becomes 2 before the cast to the enum.
                editMode = (ViewModelEditMode)Convert.ToInt32(EditMode.Value.Value);
            }
            return new TypicalActivityEditorViewModel(this, typicalActivityID, editMode);

        }
    }
}
