namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Names of the card transaction properties, as the property checks receive them.
    /// </summary>
    public static class TransactionCardFields
    {
        /// <summary>
        /// Card number
        /// </summary>
        public const string P002 = "P002";

        /// <summary>
        /// Date and time of the transaction
        /// </summary>
        public const string P012 = "P012";

        /// <summary>
        /// Merchant category code
        /// </summary>
        public const string P026 = "P026";
    }
}
