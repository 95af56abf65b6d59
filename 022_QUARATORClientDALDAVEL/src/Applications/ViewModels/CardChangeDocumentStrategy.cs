namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Where a change of the client's document on the client's cards is handled: in the client card itself
    /// (Internal) or in the activity that called it (External).
    /// </summary>
    public enum CardChangeDocumentStrategy
    {
        Internal,
        External
    }
}
