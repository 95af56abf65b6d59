using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
  /// <summary>
  /// События при которых надо опрашивать лимит овердрафта
  /// </summary>
  [Flags]
  public enum CardOnlineOverdraftLimitCheckEvents
  {
    /// <summary>
    /// Операции оплаыт товаров
    /// </summary>
    [DisplayString("Операции оплаты товаров")]
    MerchandisePayment = 1,
    /// <summary>
    /// Операции выдачи наличных
    /// </summary>
    [DisplayString("Операции выдачи наличных")]
    CashOut = 2,
    /// <summary>
    /// Операции перевода полоса-кошелек
    /// </summary>
    [DisplayString("Операции перевода полоса-кошелек")]
    StripeWalletTranslation = 4
  }
}
