namespace QUARATOR.Agree.Agree
{
    /// <summary>
    /// Names of the stored package and procedures through which interest rates and account
    /// agreements are read and saved.
    /// </summary>
    internal static class QUARATORProcedures
    {
        public const string INTEREST_PAKG = "INTEREST";

        public const string GET_ACCOUNT_AGREEMENT = "GetAccountAgreement";

        public const string GET_RATE = "GetRate";

        public const string SAVE_RATE = "Save_Rate";

        public const string DELETE_RATE = "Delete_Rate";

        public const string GetListRate = "GetListRate";

        public const string ClearRatesSchema = "ClearRatesSchema";
    }
}
