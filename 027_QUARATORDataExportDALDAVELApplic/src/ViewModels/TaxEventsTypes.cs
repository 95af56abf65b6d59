/*
 * Tax event kinds with Russian captions, numbered explicitly 0 to 9. The names and the numbers 1
 * to 9 match those in TaxMessagesTypes, so casting one through int to the other keeps the name:
 * TaxMessagesTypes.Transfer, which is 6, becomes TaxEventsTypes.Transfer.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum TaxEventsTypes
    {
        [ViewModel.Core.DisplayString(" ")]
        None = 0,

        [ViewModel.Core.DisplayString("Открытие нового счёта")]
        NewAccountOpened = 1,

        [ViewModel.Core.DisplayString("Закрытие счёта ")]
        AccountClosed = 2,

        [ViewModel.Core.DisplayString("Изменение реквизитов счёта ")]
        AccountChanged = 3,

        [ViewModel.Core.DisplayString("Приостановление операций по счёту ")]
        PauseOperationsForAccount = 4,

        [ViewModel.Core.DisplayString("Отмена приостановления операций по счёту ")]
        CancelPauseOperationForAccount = 5,

        [ViewModel.Core.DisplayString("Поручение налогового органа на списание и перечисление денежных средств ")]
        Transfer = 6,

        [ViewModel.Core.DisplayString("Ответ на запрос налогового органа о сведениях по счёту")]
        AccountsInfoQuery = 7,

        [ViewModel.Core.DisplayString("Требование налогового органа о перечислении налога, сбора, пени, штрафа ")]
        Requirement = 8,

        /// <summary>
        /// This is the highest value, so message codes 10 to 16 from TaxMessagesTypes have no event
        /// kind and cast to unnamed values.
        /// </summary>
        [ViewModel.Core.DisplayString("Требование налогового органа об уплате денежных средств по банковской гарантии ")]
        BankGarantyRequirement = 9
    }
}
