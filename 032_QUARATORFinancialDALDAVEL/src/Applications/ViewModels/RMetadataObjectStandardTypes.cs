namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Base types of the objects that the financial screens tell apart.
    /// </summary>
    public enum RMetadataObjectStandardTypes : long
    {
        /// <summary>
        /// Balance document. Its database key is not given in the code, so the value matches no
        /// stored type.
        /// </summary>
        ObjectTypeBalanceDocument = -23806,
    }
}
