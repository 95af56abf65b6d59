/*
 * Deposit overdraft view model built on the credit agreement view model. After agreement creation
 * it prefills the amount from the activity's sum.
 */
using System.Windows;
using QUARATOR.Business.Agree;
using QUARATOR.Core;


namespace QUARATOR.Agree.DALDAVEL
{
    public class RDepositOverdraftViewModel : RCreditAgreeViewModel
    {
        public RDepositOverdraftViewModel(QUARATOR.Activity.Core.IActivity activity, RDepositOverdraftAgree agree)
            : base(activity, agree)
        {
           
        }

        protected override void AfterCreateAgreeCommand()
        {
            // The base step runs first, so the amount assigned below is the one that remains.
            base.AfterCreateAgreeCommand();
            var act = Activity as RBaseAgreeActivity;
            if (!act.Summ.IsNull)
            {
                var sum = act.Summ.Value;
                // Only a present, positive sum is copied; otherwise the amount is left unchanged.
                if (sum > 0 && sum.HasValue)
                {
                    this.AgreeVM.Summ.AmountInMinimalUnit = act.Summ.Value;
                }
            }
        }
    }
}
