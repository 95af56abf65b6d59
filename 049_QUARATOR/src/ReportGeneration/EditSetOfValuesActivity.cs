/*
 * Opens the set-of-values editor. It pairs the EditSetOfValues view with an EditSetOfValuesModel
 * whose set is loaded by SetOfValuesID or created new, and in both cases marked for editing.
 */
using QUARATOR.Controls.Xaml;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ReportGeneration;
using QUARATOR.Common;
using QUARATOR.View.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.DataType;
using QUARATOR.TypeManager.Report;
namespace QUARATOR.ReportGeneration
{
    public class EditSetOfValuesActivity : RBaseEditableVisualActivity
    {
        public decimal SetOfValuesID { get; set; }
        public EditSetOfValuesActivity() : base()
        { 
        }

        protected override View.Core.IView OnGetView()
        {
            return new ReportGeneration.EditSetOfValues();
        }

        protected override IViewModel OnGetViewModel()
        {
            EditSetOfValuesModel res = new EditSetOfValuesModel(this);
            // SetOfValuesID must be assigned before the view model is requested; its default of
            // zero creates a new set.
            if (SetOfValuesID > 0)
            {
                res.Set = new SetOfValues(SetOfValuesID);
            }
            else
            {
                res.Set = new SetOfValues(true);
                res.Set.New = true;
            }
            res.Set.ForEdit = true;
            return res;
        }
    }
}
