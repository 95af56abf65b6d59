namespace QUARATOR.CardNET.DALDAVEL.Application.ViewModel
{
    /// <summary>
    /// Mode of the card view model
    /// </summary>
    public enum viewModelType
    {
        /// <summary>
        /// Creating a card
        /// </summary>
        crete,
        /// <summary>
        /// Editing a card
        /// </summary>
        edit,
        /// <summary>
        /// Viewing a card
        /// </summary>
        present
    }
}
