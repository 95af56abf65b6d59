/*
 * Phase activity that opens the typical-operation editor window and builds its view model from two
 * optional numeric activity parameters, an identifier and a mode. A missing or null parameter
 * falls back to identifier 0 and View mode.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Interface;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.TypeManager;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.TypeManager;

namespace QUARATOR.Activity.TypeManager
{
    public class TypicalOperationEditorActivity : RBasePhaseActivity
    {
        public TypicalOperationEditorActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        [ActivityParameter(AlternativeName="ИдентификаторТиповойОперации")]
        public NumberWrapper TypicalOperationID { get; set; }

        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper EditMode { get; set; }

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new TypicalOperationEditorWindow();
        }

        protected override IViewModel OnGetViewModel()
        {
            // Stays 0 when the identifier parameter is absent or holds null.
            decimal typicalActivityID = 0;
            if (TypicalOperationID != null && !TypicalOperationID.IsNull)
            {
                typicalActivityID = TypicalOperationID.Value.Value;
            }

            ViewModelEditMode editMode = ViewModelEditMode.View;
            if (EditMode != null && !EditMode.IsNull)
            {
                // The decimal is converted to int (rounded, not truncated) and cast straight onto
                // ViewModelEditMode, so it must equal one of that enum's numeric values.
                editMode = (ViewModelEditMode)Convert.ToInt32(EditMode.Value.Value);
            }

            return new TypicalOperationEditorViewModel(this, typicalActivityID, editMode);
        }


    }
}
