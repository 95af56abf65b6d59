using QUARATOR.BankOperation.Business;
using QUARATOR.Client.Controls;
using QUARATOR.Core;
using QUARATOR.Core.ExceptionHandling;
using QUARATOR.TypeManager.Types;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    /// <summary>
    /// Режим работы с реестрами
    /// </summary>
    public enum TransactionListWorkingMode
    {
        /// <summary>
        /// Режим - справочник
        /// </summary>
        Reference = 0,

        /// <summary>
        /// Режим выбора транзакций для формирования записи реестра
        /// </summary>
        SelectTransactions = 1,

        /// <summary>
        ///  Режим обработки записей реестра
        /// </summary>
        Processing = 2
    }
}
