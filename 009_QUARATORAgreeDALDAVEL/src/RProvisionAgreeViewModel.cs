/*
 * Adds pledge checks to deposit-agreement validation for a provision agreement. Each object link
 * of the pledge typical-link type that is not marked deleted is wrapped in RPledge, and its errors
 * are added before the base validation runs.
 */
using System.Collections.Generic;
using System.Linq;
using Agree;
using QUARATOR.Checksgetter;
using QUARATOR.Business.Agree;
using QUARATOR.Collection;
using QUARATOR.CoreActivities;
using QUARATOR.Client.DALDAVEL.Infrastructure;
using QUARATOR.Core.Description;
using QUARATOR.Legal.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.Property;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection.Factory;
using QUARATOR.Common;
using QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls;
using QUARATOR.Client.DALDAVEL.Mail;
using QUARATOR.Legal;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Validate;
using System.Collections;
using QUARATOR.Core.Description.Reflection;
using ZALTAVAN.Property.RWS;
using QUARATOR.Property.RWS;

namespace QUARATOR.Agree.DALDAVEL
{
    public class RProvisionAgreeViewModel : RDepositAgreeViewModel
    {
        /// <summary>
        /// The pledge link ID is looked up once for each view model instance, when the instance is
        /// created.
        /// </summary>
        private decimal _pledgeTypicalLinkID = RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID(StandardTypicalLink.PLEDGE).ID;
        public RProvisionAgreeViewModel(QUARATOR.Activity.Core.IActivity activity, RProvisionAgree agree) : base(activity, agree) { }

        protected override void OnValidate()
        {
            var pledgeObjectLinks = this._getPledgeObjectLink();
            if(pledgeObjectLinks != null)
            {
                RPledge pledge;
                foreach (var link in pledgeObjectLinks)
                {
                    pledge = new RPledge(link);
                    ErrorCollection.AddRange(pledge.Validate());
                }
            }
            base.OnValidate();
        }

        private IEnumerable<IObjectLink> _getPledgeObjectLink()
        {
            IEnumerable<IObjectLink> result = null;
            // Returns null rather than an empty sequence when there is no agreement or no links,
            // and OnValidate tests for that null. The Where result is lazy and is only evaluated
            // when OnValidate enumerates it.
            if (this.AgreeVM != null && this.AgreeVM.ObjectLinkCollection != null && this.AgreeVM.ObjectLinkCollection.Count > 0)
            {
                var col = this.AgreeVM.ObjectLinkCollection;
                result = col.Where(itm => itm.TypicalLink.ID == this._pledgeTypicalLinkID && !itm.Deleted);
            }
            return result;
        }
    }
}
