/*
 * Wraps one package notification subscription so that its ID can be passed as p_nOBID to the
 * RNOTIFY.NotifyPackageSubscr_AS_Valid service through the RExecServiceAdapter base. The
 * subscription is only stored and read, and AutoAddErrorParam is set to true for this service.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;


namespace QUARATOR.Business.ProviderServices.Notification.Service
{
    [RServiceName("RNOTIFY.NotifyPackageSubscr_AS_Valid", AutoAddErrorParam = true)]
    internal class RClientPackageNotificationSubscriptionAfterSaveValidateService : RExecServiceAdapter
    {
        private RClientPackageNotificationSubscription objPackageSubscription;
        
        public RClientPackageNotificationSubscriptionAfterSaveValidateService(RClientPackageNotificationSubscription p_objPackageSubscription)
        {
            this.objPackageSubscription = p_objPackageSubscription;
        }
        
        #region Implementation of the abstract class RExecServiceAdapter
        [RNonServiceProperty]
        private RClientPackageNotificationSubscription PackageSubscription
        {
            get { return this.objPackageSubscription; }
        }
        
        [RServiceProperty("p_nOBID")]
        private decimal OBID
        {
            // The ID is read from the subscription each time this property is read, not captured
            // in the constructor, so it reflects the subscription's ID at that moment.
            get { return this.PackageSubscription.ID; }
        }
        #endregion
    }
}
