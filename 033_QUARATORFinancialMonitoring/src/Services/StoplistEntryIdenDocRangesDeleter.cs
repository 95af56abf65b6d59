using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Services
{
  /// <summary>
  /// Сервис удаления данных таблицы H13
  /// </summary>
  [RServiceName("TERROR_PCKG.H13_DELETE", AutoAddErrorParam = false)]
  public class StoplistEntryIdenDocRangesDeleter : RExecServiceAdapter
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
