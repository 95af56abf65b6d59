/*
 * Enumerations for the card-file module giving a document's lifecycle state, an accept's stage
 * with its display captions, and a No/Yes flag stored as 0 and 1.
 */
using QUARATOR.Business;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile
{
    /// <summary>
    /// Состояние документа
    /// </summary>
    public enum RCardDocumentState
    {
        Closed = 0,
        Active = 1,
        Cancelled = 2,
    }

    /// <summary>
    /// Состояние акцепта
    /// </summary>
    public enum AcceptState
    {
        [DisplayString("Подготовлен")]
        Prepared = 1,

        [DisplayString("Решение принято")]
        Decided = 2
    }
    
    public enum RPartialPayInAcceptInAdvanceGivenOut
	{
        No = 0,
        Yes = 1,
	}
}
