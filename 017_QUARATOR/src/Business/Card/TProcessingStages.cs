namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Processing stages of a card transaction, numbered as their names give them.
    /// </summary>
    public enum TProcessingStages
    {
        /// <summary>
        /// The transaction is processed
        /// </summary>
        STP2_TRAN_DONE = 2,
        /// <summary>
        /// The operation of the transaction is done
        /// </summary>
        STP4_OPERATION_DONE = 4
    }
}
