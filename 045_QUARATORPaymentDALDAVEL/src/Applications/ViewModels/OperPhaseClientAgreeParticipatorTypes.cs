namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The part a person plays in the agreement chosen on an operation phase.
    /// </summary>
    public enum OperPhaseClientAgreeParticipatorTypes
    {
        None,
        NotSet,
        AgreeOwner,
        Trust,
        ThirdPartyPerson
    }
}
