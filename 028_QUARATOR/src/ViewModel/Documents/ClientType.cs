namespace QUARATOR.ViewModel.Documents
{
    /// <summary>
    /// Client types that the document screens pass to the client selection and creation operations
    /// (the ТипКлиента parameter).
    /// </summary>
    public enum ClientType
    {
        // The credit organisation's client type; its id is not in the code
        CreditOrganisation = -26631,
    }
}
