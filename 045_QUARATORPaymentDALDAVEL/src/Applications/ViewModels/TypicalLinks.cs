namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The typical links that the payment screens make between a document and a card file document
    /// </summary>
    public enum TypicalLinks : long
    {
        /// <summary>
        /// The document written off a card file; the credit payment screen makes the same link by this number
        /// </summary>
        СONFORMITY_OF_DOCUMENTS_TO_CARDFILE_DOCUMENTS = 179
    }
}
