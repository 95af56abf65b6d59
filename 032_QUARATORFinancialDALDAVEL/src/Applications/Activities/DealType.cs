namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Deal types that the deal screen tells apart; the value is the deal's object type ID.
    /// Placeholder keys: the code does not give the types' IDs.
    /// </summary>
    public enum DealType
    {
        /// <summary>
        /// Buying deal.
        /// </summary>
        BuyingDeal = -23521,

        /// <summary>
        /// Deal with a natural person.
        /// </summary>
        PhysDeal = -23522,

        /// <summary>
        /// Acceptance of financial scrap.
        /// </summary>
        FinGarbageAccept = -23523
    }
}
