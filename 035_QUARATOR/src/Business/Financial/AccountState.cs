namespace QUARATOR.Business.Financial
{
    public enum AccountLocationType
    {
        OpenedInClearingCentre = 1,
        OpenedInBank = 2,
        // An account of a Russian bank, keyed by the bank's BIK
        Russian = OpenedInBank,
        // An account opened in the bank, keyed by its settlement bank's BIK
        UBD = OpenedInBank,
    }

    /// <summary>
    /// Input, output and real balances of an account.
    /// </summary>
    public enum AccountRestTypes
    {
        Input = 0,
        Output = 1,
        Real = 2,
        // The summary rest of an account; its code is not given in the code
        Summary = -23482,
        // The rest at the end of a date, under the name the third party's agreement uses
        Balance = Output,
        // The rest that the card file's acceptance shows; its code is not given in the code
        Second = -24110,
        // The active (available) rest that the correspondent accounts show; its code is not given in the code
        Active = -22878,
    }

    /// <summary>
    /// ToDelete is 9, separate from the 0 to 3 lifecycle states.
    /// </summary>
    public enum AccountState
    {
        UserDefined = -1,
        New = 0,
        Opened = 1,
        Blocked = 2,
        Closed = 3,
        // A closed deposit account, under the name its callers use
        DepositClosed = Closed,
        ToDelete = 9,
        // The states in which a currency operation also finds an account by its number: a
        // non-resident's and a subordinate account; their codes are not given in the code
        NonResident = -23503,
        Subordinary = -23504,
        /// <summary>
        /// Search filters by name: an open (working) account.
        /// </summary>
        Valid = Opened,
        Actual = Opened,
        // The common balance state that the ledger documents of a simple document are made with
        // by default; its code is not given in the code
        COMMON = -22822,
        // The search filter that finds an account opened, or closed with a balance left; its code is not given in the code
        OpenedClosedBalanced = -22913,
        // The search filter that finds an account registered in the system; its code is not given in the code
        Register = -23920,
    }

    public enum AccountTurnTypes
    {
        Debit = 0,
        Credit = 1,
        DebitResidentCurrency = 2,
        CreditResidentCurrency = 3,
        DebitTotal = 4,
        DebitResidentCurrencyTotal = 5,
        // The sum of an account's moves over a period; its code is not given in the code
        SumMoves = -26612,
    }

    public enum ConsolidatedAccountSaldoFlagType
    {
        NotManaged = 0,
        Main = 1,
        MainAndCashless = 2,
    }

    /// <summary>
    /// Only 1 and 3 are defined; 2 is not used.
    /// </summary>
    public enum ConsolidatedAccountState
    {
        Active = 1,
        Inactive = 3,
    }
}
