namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Режим работы операции SWIFT; a step without a mode works as NOTDEFINED.
    /// </summary>
    public enum SWIFTOperationWorkModes
    {
        NOTDEFINED = -1,
        NEW,
        CORRECT,
        VIEW,
        NewForReturnFromObscureSummAccount
    }
}
