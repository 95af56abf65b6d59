/*
 * Reads three numeric activity parameters, bound by alternative names, and turns them into a
 * typical document ID, a balance-accounting flag and an edit mode. It passes these to
 * FinancialAccountingSxemaEditorViewModel and pairs that view model with a
 * FinancialAccountingSxemaView. Absent or null parameters fall back to defaults.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;


namespace QUARATOR.Financial.DALDAVEL.TypicalOperationDocument
{
    public class FinancialAccountingSxemaEditorActivity : RBasePhaseActivity
    {
        public FinancialAccountingSxemaEditorActivity(IScriptState scriptState)
            : base(scriptState)
        {

        }

        [ActivityParameterAttribute(AlternativeName = "ИдентификаторТиповогоДокумента")]
        public NumberWrapper TypicalDocumentID { get; set; }

        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper EditMode { get; set; }

        [ActivityParameterAttribute(AlternativeName = "СхемаДляБалансовогоУчета")]
        public NumberWrapper IsBalance { get; set; }

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new FinancialAccountingSxemaView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // Defaults when a parameter is missing or null: ID 0 and balance true.
            decimal typicalDocumentID = 0;
            bool isBalance = true;
            if (TypicalDocumentID != null && !TypicalDocumentID.IsNull)
            {
                typicalDocumentID = TypicalDocumentID.Value.Value;
            }
            // Without a mode parameter the editor opens as NewObject.
            ViewModelEditMode editMode = ViewModelEditMode.NewObject;
            if (EditMode != null && !EditMode.IsNull)
            {
                // The number is cast straight to the enum value with the same integer code.
                editMode = (ViewModelEditMode)Convert.ToInt32(EditMode.Value.Value);
            }

            if (IsBalance != null && !IsBalance.IsNull)
            {
                // Any nonzero number gives true: 0 gives false, 1 gives true.
                isBalance = Convert.ToBoolean(IsBalance.Value.Value);
            }

            return new FinancialAccountingSxemaEditorViewModel(this, typicalDocumentID, isBalance, editMode);
        }
    }
}
