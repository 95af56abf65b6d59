using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Card kinds with stored numeric codes; Unknown is 0, the default when no kind is set.
  /// </summary>
  public enum CardTypes
  {
    Unknown = 0,
    BankCard = 160,
    VirtualCard = 619,
    PreparedCard = 620,
    StandInCard = 959,
    // A card issued without embossing; its type id is not given in the code
    Unembossed = -27001
  }
}
