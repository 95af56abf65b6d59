namespace QUARATOR.Agree.DALDAVEL
{
    /// <summary>
    /// Object types of the database objects that the agreement screens link
    /// </summary>
    public enum RDBObjectType
    {
        /// <summary>
        /// Safe deposit cell, the type that a new RSafeCell takes
        /// </summary>
        OT_SafeCell = 139,
    }
}
