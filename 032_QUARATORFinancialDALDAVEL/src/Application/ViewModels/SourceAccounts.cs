namespace QUARATOR.Financial.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Kinds of account a debt is repaid from. The number of each kind is the one the activity's
    /// parameter "ListSouAcc" (a comma-separated list) names to allow it; the view model offers and
    /// compares the kinds by their names.
    /// </summary>
    public enum SourceAccounts
    {
        MainAcc = 1,
        JurAcc = 2,
        ClAgrAcc = 3,
        OWID130 = 4,
        OWID131 = 5,
        OWID132 = 6,
        OWID133 = 7,
        OtherACNC = 8,
        ExternalACNC = 9
    }
}
