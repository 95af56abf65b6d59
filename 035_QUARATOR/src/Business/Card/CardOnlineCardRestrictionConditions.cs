using System;
using QUARATOR.ViewModel.Core;
namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Условия ограничения карты
  /// </summary>
  [Flags]
  public enum CardOnlineCardRestrictionConditions
  {
    /// <summary>
    /// Разрешена при ручном вводе информации по карте
    /// </summary>
    [DisplayString("Разрешена при ручном вводе информации по карте")]
    ManualInformationInput = 1,
    /// <summary>
    /// Разрешена при отсутствии идентификации держателя карты
    /// </summary>
    [DisplayString("Разрешена при отсутствии идентификации держателя карты")]
    AbsentCardOwnerIdentifyier = 2,
    /// <summary>
    /// Разрешена при отсутствии держателя карты
    /// </summary>
    [DisplayString("Разрешена при отсутствии держателя карты")]
    AbsentCardOwner = 4,
    /// <summary>
    /// Разрешена при отсутствии карты
    /// </summary>
    [DisplayString("Разрешена при отсутствии карты")]
    AbsentCard = 8,
  }
}
