using QUARATOR.ViewModel.Core;
namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Условия одобрения в сети эквайеров
  /// </summary>
  public enum CardOnlineAquirerNetTypes
  {
    /// <summary>
    /// Собственная сеть
    /// </summary>
    [DisplayString("Собственная сеть")]
    Own = 1,
    /// <summary>
    /// Сеть родственных эквайеров
    /// </summary>
    [DisplayString("Сеть родственных эквайеров")]
    Related = 2,
    /// <summary>
    /// Чужая сеть(страна эмитента)
    /// </summary>
    [DisplayString("Чужая сеть(страна эмитента)")]
    AlienIssuerCountry = 3,
    /// <summary>
    /// Чужая сеть(чужая страна)
    /// </summary>
    [DisplayString("Чужая сеть(чужая страна)")]
    AlienAlienCountry = 4,

    // The networks in the order in which the online parameters pack their region restrictions.
    visa = Own,
    mastercard = Related,
    jcb = AlienIssuerCountry,
    unionPay = AlienAlienCountry,
  }
}
