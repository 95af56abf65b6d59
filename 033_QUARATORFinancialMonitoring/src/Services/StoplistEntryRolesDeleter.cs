using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Services
{
  /// <summary>
  /// Сервис удаления данных таблицы H15
  /// </summary>
  [RServiceName("TERROR_PCKG.H15_DELETE", AutoAddErrorParam = false)]
  public class StoplistEntryRolesDeleter : RExecServiceAdapter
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
