namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Typical operations that the deal screen starts to choose its funding source and treasures.
    /// Their database keys are not given in the code, so the values match no stored operation.
    /// </summary>
    public enum FinancialOperation : long
    {
        SelectFundingSourceAgree = -23808,
        SelectBarOfPreciousMetalFromDeal = -23809,
        SelectTreasureOnDeal = -23810,
    }
}
