namespace QUARATOR.Payment.DALDAVEL
{
    /// <summary>
    /// The work regime that the Visa remittance form takes from the payment viewer's phases
    /// </summary>
    public enum PhaseTypes
    {
        /// <summary>
        /// A new remittance is built from the card in the operation's parameters
        /// </summary>
        REGISTRATION = 0,

        /// <summary>
        /// The existing remittance is reopened by the document's primary object and only shown
        /// </summary>
        EDITING = 1
    }
}
