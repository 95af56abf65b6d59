/*
 * Activity whose only added member is a settable typical legal payment template to show.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.WPF;

namespace QUARATOR.Business.PaymentTemplate
{
    public interface IShowPaymentTemplateActivity : IActivity
    {
        ITypicalLegalPaymentTemplate Template { get; set; }
    }
}
