using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Core;

namespace QUARATOR.Core.Event
{
    /// <summary>
    /// Represents Event.
    /// </summary>
    public interface IEvent
    {
        /// <summary>
        /// True for changes to class metadata, such as the class, attribute, method, state,
        /// transition and rule events in IEventManager.
        /// </summary>
        bool MetadataEvent { get; }

        /// <summary>
        /// Object that raised the event.
        /// </summary>
        object Sender { get; }

        /// <summary>
        /// Kind of change. It is given to IEventManager.CreateEvent.
        /// </summary>
        REventType EventType { get; }

        /// <summary>
        /// Objects are affected by the event.
        /// </summary>
        ICollection<IEventObject> Objects { get; }

        /// <summary>
        /// ID of object that is actual type of objects that are passed in event.
        /// </summary>
        long ObjectTypeID { get; }

        /// <summary>
        /// Typed view of ObjectTypeID. Values with no matching member still convert, but they have
        /// no name.
        /// </summary>
        RObjectStandardTypes ObjectType { get; }

        /// <summary>
        /// Workstation the event came from. Receivers can compare this with their own ID to skip
        /// events they raised themselves.
        /// </summary>
        long SourceWorkstationID { get; }
        /// <summary>
        /// References to the objects affected by the event, built from Objects.
        /// </summary>
        IList<IBDObjectReference> GetObjectReferences();
    }
}
