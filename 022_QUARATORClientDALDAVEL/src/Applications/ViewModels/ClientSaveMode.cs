namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Действие, которым завершается работа с карточкой клиента.
    /// </summary>
    public enum ClientSaveMode
    {
        Save,
        Validate,
        Choose,
        ChooseWithValidate,
        Delete,
        ReadOnly
    }
}
