namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The action that ends work with the client card.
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
