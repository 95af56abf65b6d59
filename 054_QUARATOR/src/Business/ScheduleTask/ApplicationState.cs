namespace QUARATOR.Business.ScheduleTask
{
    /// <summary>
    /// Application states of schedule tasks and scheduled operations.
    /// </summary>
    public enum ApplicationState
    {
        /// <summary>
        /// Being edited, as a new task starts: the task editor lets a new task be saved only in
        /// state 0.
        /// </summary>
        OnEditing = 0,
    }
}
