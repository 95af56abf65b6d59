namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The kinds of payment document that the debit payment screen tells apart, by their object types
    /// (the credit payment screen reads the same numbers)
    /// </summary>
    public enum PaymentTypes : long
    {
        IncassoDoc = 755,
        PaymentOrder = 758
    }
}
