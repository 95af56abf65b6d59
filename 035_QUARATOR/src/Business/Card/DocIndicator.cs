using QUARATOR.ViewModel.Core;
using QUARATOR.Core.Serealizing.PersistentStorage;
using QUARATOR.Core.Serealizing;

namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Индикатор документации
  /// </summary>
  public enum DocIndicator
  {
    /// <summary>
    /// не требуется
    /// </summary>
    [DisplayString("не требуется")]
    None = 0,
    /// <summary>
    /// документация получена
    /// </summary>
    [DisplayString("документация получена")]
    Received = 1,
    /// <summary>
    /// ошибочный AcqRefNum в chargeback и документация не получена
    /// </summary>
    [DisplayString("ошибочный AcqRefNum в chargeback и документация не получена")]
    NotReceivedErrorARN = 2,
    /// <summary>
    /// ошибочный AcqRefNum в chargeback и документация получена
    /// </summary>
    [DisplayString("ошибочный AcqRefNum в chargeback и документация получена")]
    ReceivedErrorARN = 3,
    /// <summary>
    /// документация не представлена
    /// </summary>
    [DisplayString("документация не представлена")]
    NotRepresented = 4,
    /// <summary>
    /// недостающая документация представлена
    /// </summary>
    [DisplayString("недостающая документация представлена")]
    RepresentedMissing = 5,
    /// <summary>
    /// представлены не те документы
    /// </summary>
    [DisplayString("представлены не те документы")]
    Inappropriate = 6
  }
}
