using QUARATOR.Core;

namespace QUARATOR.Business
{
    /// <summary>
    /// Object types under the names the business factory's callers use for them; those with no
    /// standard type in the code are placeholders.
    /// </summary>
    public enum BusinessFactoryTypes : long
    {
        RClientCreditAgree = (long)RObjectStandardTypes.ClientCreditAgree,
        ExternalAccount = (long)RObjectStandardTypes.ExternalAccount,
        CommonPaymentTemplate = -26010,
        CustAccount = -26011,
    }
}
