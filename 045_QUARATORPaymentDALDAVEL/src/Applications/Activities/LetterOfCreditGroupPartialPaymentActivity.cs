using QUARATOR.Activity.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.Payment.LetterOfCredit;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Групповые условия частичной оплаты аккредитива. The letter of credit and the read-only flag
    /// are set by the caller before the start.
    /// </summary>
    public class LetterOfCreditGroupPartialPaymentActivity : RBaseEditableVisualActivity
    {
        private const string FormTitle = "Групповые условия частичной оплаты";

        protected override IView OnGetView()
        {
            return new LetterOfCreditGroupPartialPaymentView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new LetterOfCreditGroupPartialPaymentViewModel(this, LC, IsReadOnly, FormTitle);
        }

        public RLetterCredit LC { get; set; }

        public bool IsReadOnly { get; set; }
    }
}
