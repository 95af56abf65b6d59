using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Services
{
  /// <summary>
  /// Сервис для удаления записи в протоколы проверки по спискам
  /// </summary>
  [RServiceName("TERROR_PCKG.Stoplist_Check_Remove_Protocol", AutoAddErrorParam = false)]
  public class StoplistCheckProtocolCleaner : RExecServiceAdapter
  {
    /// <summary>
    /// The operation ID is the only parameter the procedure receives.
    /// </summary>
    public StoplistCheckProtocolCleaner(Decimal nOPID)
    {
      this.OperationID = nOPID;
    }

    /// <summary>
    /// Идентификатор счета
    /// </summary>
    [RServiceProperty("p_nOPID")]
    public Decimal OperationID { get; set; }
  }
}
