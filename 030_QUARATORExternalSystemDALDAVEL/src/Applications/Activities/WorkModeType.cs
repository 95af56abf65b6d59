namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Working mode of the network address and object subscription steps; the step parameter
    /// holds the number (2 is editing).
    /// </summary>
    public enum WorkModeType
    {
        View = 0,
        New = 1,
        Edit = 2
    }
}
