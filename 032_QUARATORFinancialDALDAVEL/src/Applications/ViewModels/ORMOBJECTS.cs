namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Object types of the financial screens' objects.
    /// </summary>
    public enum ORMOBJECTS
    {
        /// <summary>
        /// Normative rate. Its database key is not given in the code, so the value matches no stored
        /// type.
        /// </summary>
        RND_NORMATIVE_RATE = -23805,
    }
}
