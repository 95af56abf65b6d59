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
    Maximum = 2
  }
}
