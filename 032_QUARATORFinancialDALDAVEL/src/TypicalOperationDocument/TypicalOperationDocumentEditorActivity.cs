/*
 * Phase activity that opens the typical operation document editor. It takes the document id and
 * work mode as activity parameters, also accepted under the names ИдентификаторТиповогоДокумента
 * and РежимРаботы. On each view-model request it turns these into plain values and builds a new
 * TypicalOperationDocumentEditorViewModel, shown with TypicalOperationDocumentView.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Payment;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Payment.RDocument;

namespace QUARATOR.Financial.DALDAVEL.TypicalOperationDocument
{
    /// <summary>
    /// Деятельность - редактор типового операционного документа
    /// </summary>
    public class TypicalOperationDocumentEditorActivity : QUARATOR.Activity.Core.RBasePhaseActivity
    {
        public TypicalOperationDocumentEditorActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// идентификатор типового документа
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторТиповогоДокумента")]
        public QUARATOR.Core.NumberWrapper TypicalDocumentID { get; set; }

        /// <summary>
        /// Режим работы(QUARATOR.ViewModel.Core.ViewModelEditMode)
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public QUARATOR.Core.NumberWrapper EditMode { get; set; }

        protected override IView OnGetView()
        {
            return new TypicalOperationDocumentView();
        }

        protected override IViewModel OnGetViewModel()
        {


            // A missing or null id becomes 0.
            decimal id = 0;
            if(TypicalDocumentID != null && !TypicalDocumentID.IsNull)
            {
                id=TypicalDocumentID.Value.Value;
            }
            // A missing or null mode falls back to default(ViewModelEditMode), the enum value 0.
            // Otherwise the number is cast directly, so 2 gives (ViewModelEditMode)2 whether or
            // not such a member is defined.
            ViewModelEditMode editMode = default(ViewModelEditMode);
            if (EditMode != null && !EditMode.IsNull)
            {
                editMode=(ViewModelEditMode)Convert.ToInt32(EditMode.Value.Value);
            }

            var model = new TypicalOperationDocumentEditorViewModel(this, id,editMode);

            return model;
        }
    }
}
