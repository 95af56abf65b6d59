namespace QUARATOR.View.Core
{
    /// <summary>
    /// Chooses which key category filtering matches on.
    /// </summary>
    public enum CategoryFilterType
    {
        /// <summary>
        /// Названию категории
        /// </summary>
        Name = 0,
        /// <summary>
        /// ID категории
        /// </summary>
        AttributeID = 1,
        /// <summary>
        /// Filters by category identifier, unlike AttributeID, which filters by attribute
        /// identifier.
        /// </summary>
        CategoryID = 2,
        /// <summary>
        /// The listed attributes only, not the rest of their categories: filters by attribute identifier
        /// </summary>
        ExceptAttributesInCategory = AttributeID,
    }
}
