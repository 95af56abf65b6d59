/*
 * Flattens a trust agreement into one collection of the restricted objects marked as selected
 * under any of its authorities.
 */
using RAuthority = QUARATOR.Business.TrustAgree.RTrustAgree.RAuthority;
using RAuthorityObject = QUARATOR.Business.TrustAgree.RTrustAgree.RAuthorityObject;

namespace QUARATOR.Documents.DALDAVEL.TrustAgree.ViewModels
{
    public class RTrustAgreeObjCollection : System.Collections.ObjectModel.Collection<RAuthorityObject>
    {
        private decimal _trustAgreeID;
        private QUARATOR.Business.TrustAgree.RTrustAgree _trustAgree;

        public RTrustAgreeObjCollection(QUARATOR.Business.TrustAgree.RTrustAgree trustAgree)
        {
            _trustAgree = trustAgree;
            // A null agreement leaves the collection empty instead of throwing.
            if (_trustAgree != null)
            {
                foreach (RAuthority item in _trustAgree.AuthList)
                {
                    foreach (RAuthorityObject restrictedItem in item.ObjectRestrictionCollection)
                    {
                        // Unselected objects are skipped. Items keep authority-then-object order,
                        // and the same object listed under two authorities is added twice.
                        if (restrictedItem.IsSelect)
                        {
                            this.Add(restrictedItem);
                        }
                    }
                }
            }
        }
    }
}
