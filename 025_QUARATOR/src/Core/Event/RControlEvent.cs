/*
 * Base for control events: passes REvent a null sender and object type 0, keeping only event type,
 * workstation and objects.
 */
using System.Collections.Generic;

namespace QUARATOR.Core.Event
{
    internal class RControlEvent : REvent
    {
        protected RControlEvent(REventType eventType
             , long sourceWorkstationID               
             , IList<IEventObject> objects)
            : base(null, eventType, 0, sourceWorkstationID
                 , objects)
        {
        }
    }
}
