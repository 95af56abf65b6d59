using QUARATOR.ViewModel.Core;
namespace QUARATOR.Business.Card
{
  /// <summary>
  /// тип конвертации
  /// </summary>
  public enum CardOnlineConversionTypes
  {
    /// <summary>
    /// тип не определен
    /// </summary>
    None = 0,
    /// <summary>
    /// любой
    /// </summary>
    [DisplayString("Любой")]
    Any = 1,
    /// <summary>
    /// ничего
    /// </summary>
    [DisplayString("Ничего")]
    Nothing = 2,
    /// <summary>
    /// наличные
    /// </summary>
    [DisplayString("Наличные")]
    Cash = 3,
    /// <summary>
    /// оплата товаров
    /// </summary>
    [DisplayString("Оплата товаров")]
    MerchandisePayment = 4

  }
}
