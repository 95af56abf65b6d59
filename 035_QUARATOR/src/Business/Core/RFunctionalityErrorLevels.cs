namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Level that a configured check of a functionality reports at (column T17ORLV, and T17URLV
    /// when the user overrides it).
    /// </summary>
    public enum RFunctionalityErrorLevels
    {
        Warning = 1,
        Error = 2,
        CriticalError = 3,
        Forbidden = 4,
        Weak = 5,
        Strong = 6
    }

    /// <summary>
    /// Level set by the user over the standard one; its values are those of
    /// RFunctionalityErrorLevels, and Empty (a NULL column) keeps the standard level.
    /// </summary>
    public enum RFunctionalityUserErrorLevels
    {
        Empty = 10
    }

    /// <summary>
    /// Functionality whose checks carry configurable error levels (parameter p_nFUNC of
    /// ERROR.ErrorLevel_GetCRS).
    /// </summary>
    public enum RFunctionalityTypes
    {
        Client = 1,
        CreditAgree = 2,
        AgreeAccount = 3,
        ModeConcession = 4,
        BK_AGREE_BALAN = 5,
        DEPOSIT_PRODUCT_SERVICE_OPERATIONS = 6,
        CenterPersonalization_PLASTIC_NAME_LENGTH = 7,
        FinancialMonitoring = 8,
        ValidationFinMonPhases = 9,
        OtherSettings = 10
    }
}
