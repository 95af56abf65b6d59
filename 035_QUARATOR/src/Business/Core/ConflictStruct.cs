namespace QUARATOR.Business.Core
{
    /// <summary>
    /// A conflict of an overloaded object with an object already present: its kinds and the object it meets.
    /// </summary>
    public struct ConflictStruct
    {
        public RConflictType ConflictType { get; set; }

        public IBDObjectReference ObjectReference { get; set; }
    }
}
