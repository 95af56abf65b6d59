using QUARATOR.ViewModel.Core;
namespace QUARATOR.Business.Card
{
  /// <summary>
  /// How the overdraft-based calculation code combines amounts: 1 total, 2 maximum.
  /// </summary>
  public enum CardOnlineOTBCodes
  {
    [DisplayString("Суммарная")]
    Total = 1,
    [DisplayString("Максимальная")]
    Maximum = 2,

    // The open-to-buy check as the online parameters decode it (COTB 0: enabled, else disabled).
    enable = -24016,
    disable = -24017
  }
}
