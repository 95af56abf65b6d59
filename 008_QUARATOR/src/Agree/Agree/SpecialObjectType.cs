namespace QUARATOR.Agree.Agree
{
    /// <summary>
    /// Object types of the agreements' interest objects that the standard types do not list.
    /// </summary>
    public enum SpecialObjectType : long
    {
        /// <summary>
        /// Method of interest accrual. Its code is not given; this value matches no real type.
        /// </summary>
        MethodAccrualInterest = -20021,
    }
}
