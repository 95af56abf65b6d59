namespace QUARATOR.AccountPlan.Applications.ViewModels
{
    /// <summary>
    /// Режим работы формы плана счетов. The numbers are the values of the activities' Mode
    /// parameter: 0 without New, 2 for New = 1, 1 otherwise.
    /// </summary>
    public enum WorkMode
    {
        Read = 0,
        Edit = 1,
        Create = 2,
        Delete = 3
    }
}
