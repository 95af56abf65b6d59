/*
 * Purchase-and-sale precious ingots agreement view model that hands the activity and agreement to
 * the base class and adds no behavior.
 */
using System.Windows;
using QUARATOR.Business.Agree;
using QUARATOR.Core;

namespace QUARATOR.Agree.DALDAVEL
{
    public class RPurchaseAndSalePreciousIngotsAgreeViewModel : RBaseAgreeViewModel
    {
        public RPurchaseAndSalePreciousIngotsAgreeViewModel(QUARATOR.Activity.Core.IActivity activity, RPurchaseAndSalePreciousIngotsAgree agree)
            : base(activity, agree)
        {
           
        }
    }
}
