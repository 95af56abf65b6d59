namespace QUARATOR.Card.DALDAVEL.Presentation
{
    /// <summary>
    /// Application states of a card that the card screens compare with the card's state.
    /// </summary>
    public enum RApplicationState
    {
        /// <summary>
        /// The card lies in the bank's store and is handed to no one yet. The code does not give
        /// the state's key: this is a placeholder.
        /// </summary>
        Deposit = -24100,
    }
}
