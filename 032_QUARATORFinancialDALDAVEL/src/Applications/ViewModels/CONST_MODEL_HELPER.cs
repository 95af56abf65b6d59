namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Names of the account's properties that it reports changed (RAccount.PropertyChanged).
    /// </summary>
    public static class CONST_MODEL_HELPER
    {
        public const string ACCOUNTTYPE = "AccountType";
        public const string CURRENCY = "Currency";
        public const string STARTDATE = "StartDate";
        public const string CLOSEDATE = "CloseDate";
        public const string CONSOLIDATEDACCOUNT = "ConsolidatedAccount";
        public const string BANKTOPOLOGY_SETTLEMENTBANK = "SettlementBank";
        public const string COMMENT = "Comment";
    }
}
