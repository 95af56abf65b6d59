/*
 * Wraps one package notification event as the RNOTIFY.NotifyEventPackage_BS_Validate service,
 * exposing the package's ID, its name and its source object's ID as named parameters. All three
 * read the stored event when asked, so the event given to the constructor must not be null.
 */
using QUARATOR.Controls.UCommands;
using QUARATOR.Business.Model;
using QUARATOR.Common;
using QUARATOR.BankTopology;
using QUARATOR.Money;
using QUARATOR.Persistence;

using QUARATOR.Business.ProviderServices.Notification;

namespace QUARATOR.Business.ProviderServices.Notification.Service
{
    [RServiceName("RNOTIFY.NotifyEventPackage_BS_Validate", AutoAddErrorParam = true)]
    internal class RNotifyEventPackageBeforeSaveValidateService : RExecServiceAdapter
    {
        RPackageNotificationEvent objPackageNotifyEvent;
        [RNonServicePropertyAttribute()]
        RPackageNotificationEvent PackageNotifyEvent
        {
            get { return objPackageNotifyEvent; }
            set { objPackageNotifyEvent = value; }
        }
        [RServicePropertyAttribute("p_nOBID")]
        decimal ID
        {
            get { return PackageNotifyEvent.ID; }
        }
        [RServicePropertyAttribute("p_sName")]
        string Name
        {
            get { return PackageNotifyEvent.Name; }
        }
        [RServicePropertyAttribute("p_nANID")]
        decimal? NotifyEventPackageObjectTypeID
        {
            // A package with no source object sends null for p_nANID instead of throwing.
            // Otherwise the source object's own ID is passed.
            get {
                if (PackageNotifyEvent.SourceObject != null)
                    return PackageNotifyEvent.SourceObject.ID;
                else
                    return null;
            }
        }

        public RNotifyEventPackageBeforeSaveValidateService(RPackageNotificationEvent p_objPackageNotifyEvent) : base()
        {
            PackageNotifyEvent = p_objPackageNotifyEvent;
        }
    }
}
