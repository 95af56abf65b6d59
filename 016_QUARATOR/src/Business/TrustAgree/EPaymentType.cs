namespace QUARATOR.Business.TrustAgree
{
    /// <summary>
    /// Payment type of an authority's extended parameters, as RExtParameters lists them:
    /// 0 any, 1 internal, 2 external (through a bank).
    /// </summary>
    public enum EPaymentType
    {
        Other = 0,
        ViaBank = 2,
    }
}
