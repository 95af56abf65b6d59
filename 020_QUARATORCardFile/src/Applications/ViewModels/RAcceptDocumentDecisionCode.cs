namespace QUARATOR.CardFile.Applications.ViewModels
{
    /// <summary>
    /// Codes of the acceptance decisions (the items of the user collection AcceptDecisionCode).
    /// Their ids are not given in the code; these values match no item of the collection.
    /// </summary>
    public static class RAcceptDocumentDecisionCode
    {
        /// <summary>
        /// The document is accepted
        /// </summary>
        public const int Accept = -24115;

        /// <summary>
        /// The payment is refused; the acceptance screen does not offer it
        /// </summary>
        public const int RejectPayment = -24116;
    }
}
