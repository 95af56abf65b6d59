using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Services
{
  /// <summary>
  /// Сервис удаления данных таблицы H05
  /// </summary>
  [RServiceName("TERROR_PCKG.H05_DELETE", AutoAddErrorParam = false)]
  public class StoplistEntryAddressesDeleter : RExecServiceAdapter
  {
    /// <summary>
    /// Идентификатор записи списка
    /// </summary>
    [RServiceProperty("SLEN")]
    public Decimal StoplistEntryID { get; set; }

    /// <summary>
    /// Идентификатор списка
    /// </summary>
    [RServiceProperty("SLID")]
    public Decimal? StoplistID { get; set; }
  }
}
