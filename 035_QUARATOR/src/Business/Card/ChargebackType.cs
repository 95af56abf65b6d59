using QUARATOR.ViewModel.Core;
using QUARATOR.Core.Serealizing.PersistentStorage;
using QUARATOR.Core.Serealizing;

namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Вид CHARGEBACK
  /// </summary>
  public enum ChargebackType
  {
    /// <summary>
    /// полный
    /// </summary>
    [DisplayString("полный")]
    Full = 0,
    /// <summary>
    /// частичный
    /// </summary>
    [DisplayString("частичный")]
    Partial = 1,
  }
}
