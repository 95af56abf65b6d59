namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Base types of the secondary object an operation document points to.
    /// </summary>
    public enum BaseTypeID
    {
        /// <summary>
        /// A file kept outside the database and referenced from it. Its base type code is not in
        /// the code; this value matches no real type.
        /// </summary>
        BFILE = -25101
    }
}
