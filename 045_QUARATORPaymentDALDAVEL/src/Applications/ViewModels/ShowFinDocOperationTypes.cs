namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// How the document of a confirmed financial operation is shown.
    /// </summary>
    public enum ShowFinDocOperationTypes
    {
        None,
        BaseOperation,
        PrintN55,
        CommunalPayment
    }
}
