using QUARATOR.Business.Card;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Card products that the card screens tell apart by the type of the card they create
    /// </summary>
    public static class CardProductType
    {
        /// <summary>
        /// Постоянная экстренная карта; its type id is not given in the code
        /// </summary>
        public const CardTypes PermanentEmergency = (CardTypes)(-24204);
    }
}
