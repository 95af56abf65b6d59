namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// State numbers of an external system's subscription to an object (I07SCDE).
    /// </summary>
    public static class RApplicationStates
    {
        /// <summary>
        /// The subscription is in force.
        /// </summary>
        public const int Valid = 1;
    }
}
