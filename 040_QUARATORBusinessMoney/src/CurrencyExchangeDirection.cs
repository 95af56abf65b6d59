namespace QUARATOR.Business.Money
{
    /// <summary>
    /// Направление обмена валюты.
    /// </summary>
    public enum CurrencyExchangeDirection : int
    {
        /// <summary>
        /// The integer values are set explicitly. Renumbering them changes what any stored int
        /// means.
        /// </summary>
        CB = 0,
        Purchase = 1,
        Selling = 2,
        // A key the code does not give
        DirectExchange = -26502,
    }
}
