namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Sections of the bank's configuration (the first argument of the bank configuration reader).
    /// The sections' numbers are not in the code: placeholders.
    /// </summary>
    public static class RBankConfigSectionTypes
    {
        /// <summary>
        /// Outgoing operations (USE_ACCESS_TAG_TO_ACCOUNT).
        /// </summary>
        public const int OperOut = -23501;
    }
}
