/*
 * Beneficiary kinds with explicit codes; None, being 0, is the enum's default value.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Типы бенефициаров.
    /// </summary>
    public enum BeneficiaryTypes
    {
        Client = 613,
        Legal = 900,
        None = 0
    }
}
