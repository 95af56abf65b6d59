namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Types of arrangement by which a bank product is looked up.
    /// </summary>
    public enum APArrangementTypes : long
    {
        /// <summary>
        /// Credit arrangement. Its code is not given; this value matches no real type.
        /// </summary>
        Credit = -20022,
    }
}
