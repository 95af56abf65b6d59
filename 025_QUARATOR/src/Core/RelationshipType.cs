namespace QUARATOR.Core
{
    /// <summary>
    /// Kind of link between an object and the object a property refers to (see RelationshipAttribute).
    /// </summary>
    public enum RelationshipType
    {
        /// <summary>
        /// The referenced object is used by this one and lives on its own.
        /// </summary>
        Dependency,
        /// <summary>
        /// The referenced object is a part of this one.
        /// </summary>
        Aggregation
    }
}
