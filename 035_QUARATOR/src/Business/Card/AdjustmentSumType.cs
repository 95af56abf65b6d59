using QUARATOR.ViewModel.Core;
using QUARATOR.Core.Serealizing.PersistentStorage;
using QUARATOR.Core.Serealizing;

namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Тип суммы корректировки
  /// </summary>
  public enum AdjustmentSumType
  {
    /// <summary>
    /// Дебетовая 
    /// </summary>
    [DisplayString("дебетовая")]
    Debet = 20000,
    /// <summary>
    /// Кредитовая
    /// </summary>
    [DisplayString("кредитовая")]
    Credit = 220000
  }
}
