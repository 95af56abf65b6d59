/*
 * Numbers the output forms that can be requested, each with a Russian caption; None is implicitly
 * 0, while the forms carry explicit numbers 1 to 6.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum RUFEBMExitFormsNumbers
    {
        [ViewModel.Core.DisplayString(" ")]
        None,

        /// <summary>
        /// Explicit values fix each form's number whatever the order of declaration, so a stored or
        /// sent number still maps to the same member.
        /// </summary>
        [ViewModel.Core.DisplayString("Ежедневная ведомость по расчетным услугам")]
        EveryDaySettlementSheet = 1,

        [ViewModel.Core.DisplayString("Извещение о задолженности по внутридневному кредиту")]
        NoticeOnDebtOnTheIntraDayCredit = 2,

        [ViewModel.Core.DisplayString("Выписка из лицевого счета")]
        ExtractFromPersonalAccount = 3,

        [ViewModel.Core.DisplayString("Подтверждение по МЭР")]
        MARConfirmation = 4,

        [ViewModel.Core.DisplayString("Возврат платежных документов, отправленных КО в другие регионы")]
        ReturnOfThePaymentDocumentsSentToOtherRegions = 5,

        [ViewModel.Core.DisplayString("Возврат платежных документов, отправленных КО в адрес ПУ")]
        ReturnOfThePaymentDocumentsSentToPU = 6


    }
}
