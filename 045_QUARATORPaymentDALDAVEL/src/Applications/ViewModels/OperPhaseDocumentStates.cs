namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// How the phase document came to the operation phase.
    /// </summary>
    public enum OperPhaseDocumentStates
    {
        Unknown,
        CreateNew,
        LoadOnCreating,
        LoadByID
    }
}
