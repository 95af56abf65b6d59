namespace QUARATOR.Agree.DALDAVEL
{
    /// <summary>
    /// Error codes under which the agreement screens report a message of their own
    /// </summary>
    public static class ERR_TYPE
    {
        /// <summary>
        /// The error's parameter is its whole text
        /// </summary>
        public const string TEXT = "TEXT";
    }
}
