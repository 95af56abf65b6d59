using QUARATOR.Core;
using QUARATOR.TypeManager.Types;
using QUARATOR.Client.Controls;
using QUARATOR.BankOperation.Business;
using QUARATOR.Core.ExceptionHandling;


namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    /// <summary>
    /// Explicit numbers match RegisterWorkingMode and TransactionListWorkingMode member for member.
    /// </summary>
    public enum RejectWorkingMode
    {
        /// <summary>
        /// Режим - справочник.
        /// </summary>
        Reference = 0,

        /// <summary>
        /// Режим выбора транзакций для формирования записи реестра.
        /// </summary>
        SelectTransactions = 1,

        Processing = 2
    }
}
