namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Application state codes of the built-in states, as RState's built-in states set them.
    /// </summary>
    public enum RApplicationStateCodes
    {
        /// <summary>
        /// The "no state" placeholder (RState.Empty).
        /// </summary>
        Empty = -202,
    }
}
