namespace QUARATOR.Metadata.EntityFramework
{
    /// <summary>
    /// Account types of a client's agreement by their ID, as an agreement's main accounts are found
    /// (RBaseAgree.MainAccounts): the main account of a client's agreement (1).
    /// </summary>
    public enum ClientAccountTypeRefSort
    {
        MainAccount = 1
    }
}
