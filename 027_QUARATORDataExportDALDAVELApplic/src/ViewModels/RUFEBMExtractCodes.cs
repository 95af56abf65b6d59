/*
 * Extract kinds with Russian captions, numbered implicitly: None 0, IntermediateExtract 1,
 * CurrentRestOnAccount 2, CurtailedExtract 3, ReportForAdjustmentOfOperDayDocuments 4,
 * NoticeForDebtsUnderIntradayCredit 5.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum RUFEBMExtractCodes
    {
        [ViewModel.Core.DisplayString(" ")]
        None,

        [ViewModel.Core.DisplayString("Промежуточная выписка")]
        IntermediateExtract,

        [ViewModel.Core.DisplayString("Текущий остаток на счете")]
        CurrentRestOnAccount,

        [ViewModel.Core.DisplayString("Свернутая выписка")]
        CurtailedExtract,

        [ViewModel.Core.DisplayString("Отчет для выверки документов дня участников")]
        ReportForAdjustmentOfOperDayDocuments,

        /// <summary>
        /// As the last member this takes 5, and a member inserted earlier would shift this value
        /// and every later one.
        /// </summary>
        [ViewModel.Core.DisplayString("Извещение о задолженности по внутридневному кредиту")]
        NoticeForDebtsUnderIntradayCredit
    }
}
