namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The acceptance types of a card file document that the debit payment screen checks (the credit payment
    /// screen reads the same number)
    /// </summary>
    public enum TransactionTypes : long
    {
        oppodrotpc = 804
    }
}
