namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Categories of the products that organisations take part in; a category's number goes to
    /// the database as the agreement category of the organisation and unit lists. The code does
    /// not give the category keys, so the value is a placeholder that matches no stored category.
    /// </summary>
    public enum RLegalProductCategories
    {
        Agree = -21600
    }
}
