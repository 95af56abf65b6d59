/*
 * Editor activity that opens the typical-phase editor window and builds its view model from two
 * optional numeric parameters, the phase identifier and the edit mode. Each parameter falls back
 * to a default when it is absent or empty.
 */
using System;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.View.TypeManager;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.TypeManager;

namespace QUARATOR.Activity.TypeManager
{
    public class TypicalPhaseEditorActivity : RBasePhaseActivity
    {
        public TypicalPhaseEditorActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #region Parameters

        [ActivityParameter(AlternativeName = "ИдентификаторТиповогоЭтапа")]
        public NumberWrapper TypicalPhaseID
        {
            get;
            set;
        }


        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper EditMode
        {
            get;
            set;
        }

        #endregion

        protected override IView OnGetView()
        {
            return new TypicalPhaseEditorWindow();
        }

        protected override IViewModel OnGetViewModel()
        {
            // Stays 0 when the identifier parameter is null or holds no value.
            decimal typicalPhaseID = 0;

            if ((TypicalPhaseID != null) && (TypicalPhaseID.IsNull == false))
                typicalPhaseID = TypicalPhaseID.Value.Value;

            // Without an edit-mode parameter the editor opens for a new object.
            ViewModelEditMode editMode = ViewModelEditMode.NewObject;

            if ((EditMode != null) && (EditMode.IsNull == false))
                editMode = (ViewModelEditMode)Convert.ToInt32(EditMode.Value.Value);

            return new TypicalPhaseEditorViewModel(this, typicalPhaseID, editMode);
        }
    }
}
