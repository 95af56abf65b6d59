namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Режим работы списка клиентов; значение приходит параметром активности "РежимРаботы".
    /// </summary>
    public enum ClientListWorkingMode
    {
        CreateElements = 0,
        SelectClient = 1,
        References = 2
    }
}
