using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Services
{
  /// <summary>
  /// Сервис определения ID типа документа из списка
  /// </summary>
  [RServiceName("TERROR_PCKG.GET_KFMDCTP_BY_T27DCTP", AutoAddErrorParam = false)]
  public class StoplistIdentDocTypeGetter : RExecServiceAdapter
  {
    /// <summary>
    /// Filled from the procedure's return value, declared as a decimal on the database side and
    /// held here as Int32.
    /// </summary>
    [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
    public Int32 Result { get; private set; }

    /// <summary>
    /// ID типа документа клиента
    /// </summary>
    [RServiceProperty("p_DCTP")]
    public Int32 ClientDocumentTypeID { get; set; }

    /// <summary>
    /// ID действующего списка
    /// </summary>
    [RServiceProperty("p_SLID")]
    public Decimal? StoplistID { get; set; }
  }
}
