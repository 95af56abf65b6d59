namespace QUARATOR.ViewModel.BankOperation
{
    /// <summary>
    /// State of a phase as the operation monitor shows it: the stored phase states under their own
    /// numbers, and the states of phases that have no record yet.
    /// </summary>
    public enum MonitorPhaseState
    {
        Deleted = -2,
        InRollback = -1,
        ReadyForExecute = 0,
        Executes = 1,
        Error = 2,
        Finished = 3,
        FinishedAndRollbackDenied = 4,
        Break = 5,
        /// <summary>
        /// Phase not reached yet
        /// </summary>
        Future = 100,
        /// <summary>
        /// Phase passed over by the operation
        /// </summary>
        Skipped = 101,
        Unknown = 102
    }

    /// <summary>
    /// State of an operation as the operation monitor shows it: the stored operation states under
    /// their own numbers, and a planned operation that is not created yet.
    /// </summary>
    public enum MonitorBankOperationState
    {
        Deleted = -2,
        Works = 1,
        Created = 2,
        Finished = 3,
        /// <summary>
        /// Operation not created yet
        /// </summary>
        Future = 100
    }
}
