/*
 * Binds a debtor-account check to the service named in RServiceName. The constructor fills the
 * three inputs, and RServiceProperty maps each input to its named parameter. After the call,
 * AccountID, Errors and ErrorParameters hold the three output values. AutoAddErrorParam is false,
 * and the two error outputs are declared here explicitly.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Document.Internal.Service
{
    /// <summary>
    /// Сервис проверки параметров счета должника в арестах
    /// </summary>
    [RServiceName("ARREST.Arrest_CheckDebtorAccount", AutoAddErrorParam = false)]
    internal class RArrestCheckDebtorAccountService : RExecServiceAdapter
    {
        /// <summary>
        /// Fills all three inputs, so the call can run straight after construction. The
        /// accountNumber argument is stored as DebtorAccount and bound as p_sDebtorAccount.
        /// </summary>
        public RArrestCheckDebtorAccountService(long debtorID, long debtorTypeID, string accountNumber){
            DebtorID = debtorID;
            DebtorTypeID = debtorTypeID;
            DebtorAccount = accountNumber;
        }

        #region IN

        [RServiceProperty("p_nDebtorID")]
        public long DebtorID { get; set; }

        [RServiceProperty("p_nDebtorTypeID")]
        public long DebtorTypeID { get; set; }

        [RServiceProperty("p_sDebtorAccount")]
        public string DebtorAccount { get; set; }

        #endregion

        #region OUT

        [RServiceProperty("p_nAccountID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public long AccountID { get; set; }

        /// <summary>
        /// Size sets the output length: 1000 for the error text and 4000 for its parameters.
        /// </summary>
        [RServiceProperty("p_sErrors", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 1000)]
        public string Errors { get; set; }

        [RServiceProperty("p_sErrorParams", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 4000)]
        public string ErrorParameters { get; set; }

        #endregion
    }
}
