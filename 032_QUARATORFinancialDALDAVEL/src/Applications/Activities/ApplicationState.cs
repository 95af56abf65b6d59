namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Application states of the treasures that a deal moves.
    /// </summary>
    public enum ApplicationState
    {
        /// <summary>
        /// Approved. Its database code is not given in the code, so the value matches no stored state.
        /// </summary>
        Approved = -23803,
    }
}
