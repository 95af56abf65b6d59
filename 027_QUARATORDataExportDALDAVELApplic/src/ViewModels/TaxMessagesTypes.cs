/*
 * Message kinds named in the captions for tax and other authorities, each with a Russian caption
 * and numbered explicitly 0 to 16. Members 0 to 9 repeat the names and numbers of TaxEventsTypes,
 * while 10 to 16 cover notices, receipts and account information that have no event kind.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum TaxMessagesTypes
    {
        [ViewModel.Core.DisplayString(" ")]
        None = 0,

        [ViewModel.Core.DisplayString("Сообщение в ФНС о открытии счёта")]
        NewAccountOpened = 1,

        [ViewModel.Core.DisplayString("Сообщение в ФНС о закрытии счёта")]
        AccountClosed = 2,

        [ViewModel.Core.DisplayString("Сообщение в ФНС о изменении реквизитов счёта")]
        AccountChanged = 3,

        [ViewModel.Core.DisplayString("Решение НО о приостановлении операций по счетам")]
        PauseOperationsForAccount = 4,

        [ViewModel.Core.DisplayString("Решение НО об отмене приостановления по счетам")]
        CancelPauseOperationForAccount = 5,

        [ViewModel.Core.DisplayString("Поручение НО на списание и перечисление ДС")]
        Transfer = 6,

        [ViewModel.Core.DisplayString("Запрос НО об остатках, операциям по счетам")]
        AccountsInfoQuery = 7,

        [ViewModel.Core.DisplayString("Требование о перечислении налога,сбора,пени,штрафа")]
        Requirement = 8,

        [ViewModel.Core.DisplayString("Требование об уплате ДС по банковской гарантии")]
        BankGarantyRequirement = 9,

        /// <summary>
        /// From here on the codes have no counterpart in TaxEventsTypes, so a cast of 10 into that
        /// enum gives an unnamed value.
        /// </summary>
        [ViewModel.Core.DisplayString("Извещение о приёме файла для ФНС")]
        NoticeForOpWithAccount = 10,

        [ViewModel.Core.DisplayString("Квитанция из ФНС,ПФР,ФСС о приёме файла")]
        ReceiptForOpWithAccount = 11,

        /// <summary>
        /// Codes 12 to 14 are the account data replies: balances, the list of accounts and the
        /// statement of operations.
        /// </summary>
        [ViewModel.Core.DisplayString("Сведения об остатках ДС на счёте для НО")]
        RestOnAccountInfo = 12,

        [ViewModel.Core.DisplayString("Справка о наличии счетов организации для НО")]
        AccountsExistsInfo = 13,

        [ViewModel.Core.DisplayString("Выписка по операциям на счетах")]
        AccountOperationsInfo = 14,

        /// <summary>
        /// Notice365ForOpWithAccount and Receipt365ForOpWithAccount, at 15 and 16, parallel
        /// NoticeForOpWithAccount and ReceiptForOpWithAccount at 10 and 11 but have different
        /// captions.
        /// </summary>
        [ViewModel.Core.DisplayString("Подтверждение  ЦБ о получении файла для налоговой ")]
        Notice365ForOpWithAccount = 15,

        [ViewModel.Core.DisplayString("Извещение МИ ФНС о получении файла 365П")]
        Receipt365ForOpWithAccount = 16
    }
}
