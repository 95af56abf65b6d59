using QUARATOR.Core;
using QUARATOR.TypeManager.Types;
using QUARATOR.Client.Controls;
using QUARATOR.BankOperation.Business;
using QUARATOR.Core.ExceptionHandling;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    /// <summary>
    /// Values are explicit, so adding or reordering members leaves the numbers behind existing
    /// members unchanged.
    /// </summary>
    public enum RegisterWorkingMode
    {
        /// <summary>
        /// Режим - справочник.
        /// </summary>
        Reference = 0,

        /// <summary>
        /// Режим выбора транзакций для формирования записи регистра.
        /// </summary>
        SelectTransactions = 1,

        Processing = 2
    }
}
