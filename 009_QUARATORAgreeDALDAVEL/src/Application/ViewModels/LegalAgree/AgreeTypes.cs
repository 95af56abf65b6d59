namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.LegalAgree
{
    /// <summary>
    /// Agreement types (the type that the product's category converts to) that the credit agreement
    /// screens check access rights as
    /// </summary>
    public enum RAgreeTypes
    {
        /// <summary>
        /// Договор портфеля однородных ссуд
        /// </summary>
        PortfolioLoansAgree = 814,
    }

    /// <summary>
    /// Legal entities' agreement types that the bank guarantee screen checks access rights as
    /// </summary>
    public enum LegalAgreesTypes
    {
        /// <summary>
        /// Договор банковской гарантии
        /// </summary>
        BankGuarantee = 817,
    }

    /// <summary>
    /// Normative rate types of the lower (I) and upper (M) reserve percents of the risk groups 2 to 4
    /// </summary>
    public enum NormativeType
    {
        ReservePrc2I = 7,
        ReservePrc2M = 8,
        ReservePrc3I = 8,
        ReservePrc3M = 9,
        ReservePrc4I = 9,
        ReservePrc4M = 16,
    }
}
