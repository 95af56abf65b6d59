using QUARATOR.Core;

namespace QUARATOR.Agree.DALDAVEL.Activity
{
    /// <summary>
    /// Object types of the client that the agreement options step takes in its ТипКлиента parameter
    /// </summary>
    public enum ClientType : long
    {
        Client = (long)RObjectStandardTypes.Client,
        Legal = (long)RObjectStandardTypes.LegalClient,
    }
}
