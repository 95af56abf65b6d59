namespace QUARATOR.Metadata.EntityFramework
{
    /// <summary>
    /// Account types by their ID, as an agreement's main accounts are found (RBaseAgree.MainAccounts):
    /// the main account of an agreement that is not a client's (21).
    /// </summary>
    public enum AccountTypeRefSort
    {
        MainLoadAccount = 21
    }
}
