/*
 * Legal agreement view model that differs from its base only in that CanBindResponceUser returns
 * true.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.Agree;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.LegalAgree
{
    public class RKOLegalAgree_VM : LegalAgree_VM
    {
        public RKOLegalAgree_VM(IActivity activity, RLegalAgreeBase agree)
            : base(activity, agree)
        { }
        public override bool CanBindResponceUser 
        {
            get
            {
                return true;
            }
        }
    }
}
