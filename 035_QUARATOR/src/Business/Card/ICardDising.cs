using QUARATOR.Business.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Card design, named and identified by its design code.
    /// </summary>
    public interface ICardDising : IObject
    {
        decimal TreasureId { get; set; }
        CardDesingStates ApplicationState { get; set; }
    }
}
