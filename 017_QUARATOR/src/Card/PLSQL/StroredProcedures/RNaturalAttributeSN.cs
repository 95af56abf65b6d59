namespace QUARATOR.Card.PLSQL.StroredProcedures
{
    /// <summary>
    /// System names of the additional attributes of a natural person that the card services read
    /// by name.
    /// </summary>
    internal static class RNaturalAttributeSN
    {
        /// <summary>
        /// The client's embossing title, sent to RCARD.EmbossName as sTIEM.
        /// </summary>
        public const string RT_PSN = "RT_PSN";
    }
}
