namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// States of a restriction on the balance accounts of an account group type (IAccountGroupRict);
    /// the code names none of them.
    /// </summary>
    public enum AccountGroupRictState
    {
    }

    /// <summary>
    /// The account group type that a restriction applies to (IAccountGroupRict.Type); the code names
    /// none of them.
    /// </summary>
    public enum AccountGroupType
    {
    }
}
