/*
 * Insurance agreement view model that only passes the activity and agreement to the base class.
 */
using System.Windows;
using QUARATOR.Business.Agree;
using QUARATOR.Core;

namespace QUARATOR.Agree.DALDAVEL
{
    public class RInsuranceAgreeViewModel : RBaseAgreeViewModel
    {
        public RInsuranceAgreeViewModel(QUARATOR.Activity.Core.IActivity activity, RInsuranceAgree agree)
            : base(activity, agree)
        {
           
        }

    }
}
