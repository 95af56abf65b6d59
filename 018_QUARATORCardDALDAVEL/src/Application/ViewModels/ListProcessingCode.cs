using QUARATOR.Common;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Коллекция кодов обработки карточных транзакций
    /// </summary>
    [RReadCollection("TRANZ.GETProcessingCodes", ThisOnly = true, ColID = "B79P003")]
    public class ListProcessingCode : RObjectCollection<ProcessingCode> { }
}
