/*
 * A tax deduction editor built on the shared tax record start-up. It fixes the edited type to
 * TaxDeduction, and when the view model is requested it either creates a new deduction record or
 * loads an existing one.
 */
using QUARATOR.BusinessFactory;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation.TaxAccounting;
using QUARATOR.Financial.TaxAccounting;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Common;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    public class TaxDeductionEditActivity : TaxBaseEditActivity
    {
        /// <summary>
        /// This fixed type is what edit mode compares against the operation document's type.
        /// </summary>
        public TaxDeductionEditActivity(IScriptState scriptState) : base(scriptState, RObjectStandardTypes.TaxDeduction)
        {
        }

        public RTaxDeductionRecord TaxDeduction { get; set; }

        protected override IView OnGetView()
        {
            return new TaxDeductionEditView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // A RecordId of 0, set by the base for new records, builds the record from the values
            // gathered at start; any other ID loads the record.
            TaxDeduction = RecordId == 0 ? new RTaxDeductionRecord(ClientId, OperId, OperDate, OperOwid, Jpid) : RBusinessObjectFactory.Current.GetObject<RTaxDeductionRecord>(RecordId);
            // Only new records are linked to Profit, which is null unless start-up began from a
            // profit record.
            if (RecordId == 0) TaxDeduction.LinkProfit = Profit;

            return new TaxDeductionEditViewModel(this, TaxDeduction);
        }
    }
}
