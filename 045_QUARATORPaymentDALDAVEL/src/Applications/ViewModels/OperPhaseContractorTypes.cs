namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Which side of the document the phase's client stands on.
    /// </summary>
    public enum OperPhaseContractorTypes
    {
        NotSet,
        Payer,
        Recipient
    }
}
