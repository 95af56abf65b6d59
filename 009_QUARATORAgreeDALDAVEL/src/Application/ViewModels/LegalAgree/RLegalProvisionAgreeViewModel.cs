/*
 * Validates a provision agreement by first checking each non-deleted pledge object link of the
 * agreement, then running the inherited validation. The pledge link type ID is resolved once per
 * instance and used to filter the agreement's object links.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.LegalAgree
{
    public class RLegalProvisionAgreeViewModel : RLegalDepositAgreeViewModel
    {
        /// <summary>
        /// Runs as a field initializer, so the lookup happens once per view model instance, before
        /// the constructor body.
        /// </summary>
        decimal _pledgeTypicalLinkID = RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID(StandardTypicalLink.PLEDGE).ID;

        public RLegalProvisionAgreeViewModel(QUARATOR.Activity.Core.IActivity activity , RLegalProvisionAgree agree):base(activity,agree)
        {
        }

        protected override void OnValidate()
        {
            var pledgeList = _getPledgeObjectLink();
            // Null when the agreement or its link collection is missing or empty, so then only the
            // base checks run.
            if (pledgeList != null)
                foreach (var itm in pledgeList)
                {
                    var pledge = new Presentations.Controls.RPledge(itm);
                    ErrorCollection.AddRange(pledge.Validate());
                }
            base.OnValidate();
        }

        private IEnumerable<IObjectLink> _getPledgeObjectLink()
        {
            IEnumerable<IObjectLink> list = null;
            // The Where query is lazy, so the filter is applied when OnValidate enumerates it.
            if (AgreeVM != null && AgreeVM.ObjectLinkCollection != null && AgreeVM.ObjectLinkCollection.Count > 0)
                list = AgreeVM.ObjectLinkCollection.Where(itm => itm.TypicalLink.ID == _pledgeTypicalLinkID && !itm.Deleted);

            return list;
        }
    }
}
