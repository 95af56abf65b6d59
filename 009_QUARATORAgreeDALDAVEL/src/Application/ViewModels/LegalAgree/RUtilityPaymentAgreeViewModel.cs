/*
 * View model for a utility-payment agreement. It overrides its base only to make the direction fee
 * visible and to show the payments section. Both properties return constant values, so it keeps no
 * state of its own.
 */
using QUARATOR.Activity.Core;
using QUARATOR.WPF.Misc;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Financial;
using System.Windows;
using QUARATOR.Business.Money;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Controls;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.LegalAgree
{
    public class RUtilityPaymentAgreeViewModel:LegalAgree_VM
    {
        public RUtilityPaymentAgreeViewModel(IActivity activity, RUtilityPaymentAgree agree)
            : base(activity, agree)
        {

        }

        public override Visibility DirectionFeeIsVisible
        {
            get
            {
                return Visibility.Visible;
            }
        }

        public override bool IsPaymentsVisible
        {
            get
            {
                return true;
            }
        }
        
    }
}
