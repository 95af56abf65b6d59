namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Object types of the owners of a bar of precious metal.
    /// </summary>
    public enum OwnerTypes
    {
        /// <summary>
        /// The metal bank. Its database key is not given in the code, so the value matches no stored
        /// type.
        /// </summary>
        MetalBank = -23801,
    }
}
