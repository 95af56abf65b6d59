using QUARATOR.Core;

namespace QUARATOR.Financial.TaxAccounting
{
    /// <summary>
    /// Types of the tax code references: each value is the type of its tune objects.
    /// </summary>
    public enum RTaxReferences
    {
        TaxProfitCode = (int)RObjectStandardTypes.TaxProfitCode,
        TaxDeductionCode = (int)RObjectStandardTypes.TaxDeductionCode,
    }
}
