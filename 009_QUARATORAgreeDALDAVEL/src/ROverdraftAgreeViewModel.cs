/*
 * Overdraft agreement view model that passes the activity and agreement to the credit agreement
 * view model unchanged.
 */
using System.Windows;
using QUARATOR.Business.Agree;
using QUARATOR.Core;

namespace QUARATOR.Agree.DALDAVEL
{
    public class ROverdraftAgreeViewModel : RCreditAgreeViewModel
    {
        public ROverdraftAgreeViewModel(QUARATOR.Activity.Core.IActivity activity, ROverdraftAgree agree)
            : base(activity, agree)
        {
           
        }

    }
}
