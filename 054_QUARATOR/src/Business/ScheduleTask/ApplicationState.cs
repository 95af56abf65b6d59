namespace QUARATOR.Business.ScheduleTask
{
    /// <summary>
    /// Application states of schedule tasks and scheduled operations.
    /// </summary>
    public enum ApplicationState
    {
        /// <summary>
        /// Being edited, as a new task starts. Its database code is not given in the code, so the
        /// value matches no stored state.
        /// </summary>
        OnEditing = -1,
    }
}
