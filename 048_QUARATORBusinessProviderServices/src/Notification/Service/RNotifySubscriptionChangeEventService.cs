/*
 * Passes a client notification subscription's ID and type to
 * RNOTIFY.NotifySubscription_ChangeEvent as p_nOBID and p_nOBTP. The class-level RContextParameter
 * attributes supply OPID, PHID and SEID under their own p_ names, and no error parameter is added
 * automatically.
 */
using System;

using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;


namespace QUARATOR.Business.ProviderServices.Notification.Service
{
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    [RServiceName("RNOTIFY.NotifySubscription_ChangeEvent", AutoAddErrorParam = false)]
    internal class RNotifySubscriptionChangeEventService : RExecServiceAdapter
    {
        private RClientNotificationSubscription objClientNotificationSubscription;

        public RNotifySubscriptionChangeEventService(RClientNotificationSubscription p_objClientNotificationSubscription)
        {
            this.ClientNotificationSubscription = p_objClientNotificationSubscription;
        }

        #region Implementation of the abstract class RExecServiceAdapter
        [RNonServiceProperty]
        public RClientNotificationSubscription ClientNotificationSubscription
        {
            get { return this.objClientNotificationSubscription; }
            private set { this.objClientNotificationSubscription = value; }
        }

        [RServiceProperty("p_nOBID")]
        private decimal ID
        {
            get { return this.ClientNotificationSubscription.ID; }
        }

        [RServiceProperty("p_nOBTP")]
        private decimal TypeID
        {
            // TypeID goes through Convert.ToDecimal to match the decimal parameter. Reading ID or
            // TypeID with no subscription set throws NullReferenceException.
            get { return Convert.ToDecimal(this.ClientNotificationSubscription.TypeID); }
        }
        #endregion
    }
}
