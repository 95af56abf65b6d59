/*
 * Deposit agreement view model. After the base create-agreement step runs, it copies the
 * activity's sum into the agreement's amount, in minimal units.
 */
using System.Windows;
using QUARATOR.Business.Agree;
using QUARATOR.Core;

namespace QUARATOR.Agree.DALDAVEL
{
    public class RDepositAgreeViewModel : RBaseAgreeViewModel
    {
        public RDepositAgreeViewModel(QUARATOR.Activity.Core.IActivity activity, RDepositAgreeBase agree)
            : base(activity, agree)
        {
           
        }

        /// <summary>
        /// The base step runs first, so the activity's sum overrides any amount it set.
        /// </summary>
        protected override void AfterCreateAgreeCommand()
        {
            base.AfterCreateAgreeCommand();

            var act = Activity as RBaseAgreeActivity;
            if (!act.Summ.IsNull)
            {
                var sum = act.Summ.Value;
                // A zero, negative or empty sum leaves the amount as it was.
                if (sum > 0 && sum.HasValue)
                {
                    this.AgreeVM.Summ.AmountInMinimalUnit = act.Summ.Value;
                }
            }
        }
    }
}
