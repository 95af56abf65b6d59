using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Services
{
  /// <summary>
  /// Сервис определения удовлетворения записи фильтру Q06
  /// </summary>
  [RServiceName("TERROR_PCKG.Q06_Fulfill", AutoAddErrorParam = false)]
  public class StoplistEntry_Q06Fulfill : RExecServiceAdapter
  {
    /// <summary>
    /// Идентификатор записи списка
    /// </summary>
    [RServiceProperty("p_OBID")]
    public Decimal StoplistEntryID { get; set; }

    /// <summary>
    /// Идентификатор списка
    /// </summary>
    [RServiceProperty("p_SLID")]
    public Decimal? StoplistID { get; set; }
  }
}
