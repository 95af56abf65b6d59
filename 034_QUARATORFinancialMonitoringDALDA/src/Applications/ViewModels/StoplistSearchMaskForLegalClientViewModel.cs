/*
 * Wraps a legal-client stoplist search mask for editing and opens a legal-client edit activity for
 * it. Its validation adds errors on two fields when the mask flags equal one exact value, and
 * clears them otherwise.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;

using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;
using QUARATOR.FinancialMonitoring;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    public class StoplistSearchMaskForLegalClientViewModel : StoplistSearchMaskViewModel
    {
        /// <summary>
        /// The cast runs before the base constructor, so a mask object of another concrete type
        /// throws InvalidCastException right here.
        /// </summary>
        public StoplistSearchMaskForLegalClientViewModel(IStoplistSearchMaskForLegalClient mask,
            RBaseEditablePhaseViewModel parentViewModel) : base((RStoplistSearchMaskForLegalClient)mask, parentViewModel)
        {
          
        }

        public RStoplistSearchMaskForLegalClient MaskForLegalClient{
            // The "as" cast yields null if Mask holds some other type.
            get { return this.Mask as RStoplistSearchMaskForLegalClient; }
        }

        protected override IActivity OnGetEditActivity()
        {
            return new StoplistSearchMaskForLegalClientEditActivity(this);
        }

        protected override void CheckProperty()
        {
            // The base checks run first, so their errors stay alongside the two added here.
            base.CheckProperty();
            // All the flags are compared as one integer. If any other bit is set together with
            // 0x100, the value no longer matches and the errors are cleared.
            if ((int)this.MaskForLegalClient.MaskFlags == 0x100)
            {
                this.AddError("BitMask", "Не задана маска");
                this.AddError("MaskTextView", "Не задана маска");
            }
            else
            {
                // Both keys are removed here so that errors from an earlier check disappear once
                // the flags change.
                this.RemoveError("BitMask");
                this.RemoveError("MaskTextView");
            }
        }
    }
}
