/*
 * Notification form description with a constant name, a non-nullable event ID, a name, and
 * optional object-type, state, structure and package IDs.
 */
using QUARATOR.Business.Core;

namespace QUARATOR.Business.ProviderServices.Notification
{
    public interface ITypicalNotificationForm: IObject
    {

        string ConstantName { get; }

        decimal NotifyEventID { get; }

        string NotifyName { get; }

        decimal? NotifyEventObjectTypeID { get; }

        decimal? NotifyStateId { get; }

        decimal? SpecialAttributesStructID { get; }
        
        decimal? PackageID { get; }
    }
}
