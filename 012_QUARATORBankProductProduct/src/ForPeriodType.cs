namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Period unit codes as they are stored by name in the product's duration unit columns
    /// </summary>
    public enum ForPeriodType
    {
        /// <summary>
        /// Day
        /// </summary>
        D
    }
}
