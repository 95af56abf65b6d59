/*
 * Loads business events through the stored procedure named in the read attribute, taking object
 * IDs from column c54obid. The private EVTY property is marked as service parameter p_EVTY, while
 * EventType is excluded from service parameters. The typed constructor assigns EventType before
 * calling Load, so the filter is already in place when the read runs.
 */
using System;
using QUARATOR.Collection;
using QUARATOR.Core.Communication.SaveProvider;
using QUARATOR.Core.Communication.ReadProvider;
using QUARATOR.Core.Collections.ObjectModel.SavedRObjectCollection;


namespace QUARATOR.Common
{
    /// <summary>
    /// Коллекция бизнес-событий
    /// </summary>
    [RReadCollectionAttribute("TREE.EventRule_GetC54ListCS", Method = RReadMethod.Procedure, ColID = "c54obid", AutoAddErrorParam = false)]
    public class RBusinessEventCollection : RObjectCollection<RBusinessEvent>
    {
        private QUARATOR.Collection.RStandardCollectionItem eventType;

        public RBusinessEventCollection() : base() { }

        public RBusinessEventCollection(QUARATOR.Collection.RStandardCollectionItem eventType)
            : this()
        {
             this.EventType = eventType;
             this.Load();
        }
       
        /// <summary>
        /// Тип бизнес-события
        /// </summary>
        [RNonServicePropertyAttribute()]
        public QUARATOR.Collection.RStandardCollectionItem EventType
        {
            get { return eventType; }
            set { eventType = value; }
        }

        [RServicePropertyAttribute("p_EVTY")]
        private Decimal EVTY
        {
            // A null EventType is sent as 0. Otherwise the item's ID is sent, so an item with ID 3
            // yields p_EVTY = 3.
            get { return EventType == null ? 0 : EventType.ID; }
        }
    }
}
