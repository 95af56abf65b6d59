/*
 * A tax payment editor on the shared tax record start-up, with TaxPayment as its record type; its
 * view model gets either a new payment record or one loaded by ID.
 */
using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation.TaxAccounting;
using QUARATOR.Financial.TaxAccounting;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// All mode checks, source resolution and error handling come from the base OnStarting.
    /// </summary>
    public class TaxPaymentEditActivity : TaxBaseEditActivity
    {
        /// <summary>
        /// Конструктор активности
        /// </summary>
        public TaxPaymentEditActivity(IScriptState scriptState)
            : base(scriptState, RObjectStandardTypes.TaxPayment)
        {
        }

        protected override IView OnGetView()
        {
            return new TaxPaymentEditView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // A zero RecordId builds a new record from the client, operation, date, owner and
            // agent computed by the base. Unlike deductions, no profit link is set, even when
            // start-up began from a profit record.
            TaxPayment = RecordId == 0 ? new RTaxPaymentRecord(ClientId, OperId, OperDate, OperOwid, Jpid) : RBusinessObjectFactory.Current.GetObject<RTaxPaymentRecord>(RecordId);
            return new TaxPaymentEditViewModel(this, TaxPayment);
        }

        /// <summary>
        /// налоговая выплата
        /// </summary>
        public RTaxPaymentRecord TaxPayment { get; set; }
    }
}
