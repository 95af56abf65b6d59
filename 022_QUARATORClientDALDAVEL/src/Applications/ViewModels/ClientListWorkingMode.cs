namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Working mode of the client list; the value comes in the activity parameter "РежимРаботы".
    /// </summary>
    public enum ClientListWorkingMode
    {
        CreateElements = 0,
        SelectClient = 1,
        References = 2
    }
}
