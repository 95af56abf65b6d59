/*
 * Safe-custody precious ingots agreement view model that accepts any RBaseAgree and passes it to
 * the base class.
 */
using System.Windows;
using QUARATOR.Business.Agree;
using QUARATOR.Core;

namespace QUARATOR.Agree.DALDAVEL
{
    public class RSafeCustodyPreciousIngotsAgreeViewModel : RBaseAgreeViewModel
    {
        public RSafeCustodyPreciousIngotsAgreeViewModel(QUARATOR.Activity.Core.IActivity activity, RBaseAgree agree)
            : base(activity, agree)
        {
        }
    }
}
