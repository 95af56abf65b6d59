/*
 * Processing states for tax events with Russian captions, numbered explicitly from Deleted at -1
 * through Processed at 11, so New at 0 is what an unset field holds.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum TaxEventsStates
    {
        /// <summary>
        /// Enum.GetValues orders members by unsigned magnitude, so this -1 comes after Processed
        /// rather than first.
        /// </summary>
        [ViewModel.Core.DisplayString("Удалено")]
        Deleted = -1,

        [ViewModel.Core.DisplayString("Новое")]
        New = 0,

        /// <summary>
        /// Explicit numbers keep stored states stable even if the members are reordered.
        /// </summary>
        [ViewModel.Core.DisplayString("Готово к отправке")]
        ReadyToSend = 1,

        [ViewModel.Core.DisplayString("Отправлено")]
        Sended = 2,

        [ViewModel.Core.DisplayString("Подтверждено")]
        Accepted = 3,

        [ViewModel.Core.DisplayString("Не принято ЦБ")]
        NotAcceptedFromCentralBank = 4,

        [ViewModel.Core.DisplayString("Принято ЦБ")]
        AcceptedFromCentralBank = 5,

        [ViewModel.Core.DisplayString("Не принято другими органами")]
        NotAcceptedFromFederalOrgans = 6,

        [ViewModel.Core.DisplayString("Принято частью органов")]
        PartiallyAcceptedFromFederalOrgans = 7,
        
        [ViewModel.Core.DisplayString("Получено")]
        AcceptedBySystem = 8,
        
        [ViewModel.Core.DisplayString("Отменено")]
        Cancelled = 9,

        [ViewModel.Core.DisplayString("Не получено")]
        NotAcceptedBySystem = 10,

        [ViewModel.Core.DisplayString("Обработано")]
        Processed = 11,
    }
}
