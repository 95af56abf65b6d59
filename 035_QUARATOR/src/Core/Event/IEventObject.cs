namespace QUARATOR.Core.Event
{
    /// <summary>
    /// Represents Event
    /// </summary>
    public interface IEventObject
    {
        /// <summary>
        /// ParentObjectID is the parent object, which is passed as parentObjectID to CreateEvent.
        /// </summary>
        long ObjectID { get; }
        long ParentObjectID { get; }
    }
}
