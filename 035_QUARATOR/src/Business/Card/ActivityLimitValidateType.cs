using QUARATOR.Core.Serealizing;
using QUARATOR.Core.Serealizing.PersistentStorage;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Контроль лимита активности при операции
  /// </summary>
  public enum ActivityLimitValidateType
  {
    /// <summary>
    /// Не контролировать
    /// </summary>
    [DisplayString("Не контролировать")]
    DoNotValidate,
    /// <summary>
    /// Только для операций не On-US
    /// </summary>
    [DisplayString("Только для операций не On-US")]
    OnlyNotOnUS,
    /// <summary>
    /// Для всех операций
    /// </summary>
    [DisplayString("Для всех операций")]
    ForAll
  }
}
