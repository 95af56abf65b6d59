namespace QUARATOR.Metadata.EntityFramework
{
    /// <summary>
    /// Typical agreement categories by their ID (a bank product's TypicalAgreeCategoryID): the use
    /// of a credit line, a tranche agreement under it (15).
    /// </summary>
    public enum TypicalAgreeCategorySystemNameEnum
    {
        UsageCredit = 15
    }
}
