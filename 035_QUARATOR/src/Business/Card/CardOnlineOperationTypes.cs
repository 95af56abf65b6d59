using QUARATOR.ViewModel.Core;
namespace QUARATOR.Business.Card
{
  /// <summary>
  /// тип операции
  /// </summary>
  public enum CardOnlineOperationTypes
  {
    /// <summary>
    /// любой
    /// </summary>
    None = 0,
    /// <summary>
    /// любой
    /// </summary>
    [DisplayString("Любой")]
    Any = 1,
    /// <summary>
    /// Наличные
    /// </summary>
    [DisplayString("Наличные")]
    Cash = 2,
    /// <summary>
    /// оплата товаров
    /// </summary>
    [DisplayString("Оплата товаров")]
    MerchandisePayment = 3

  }
}
