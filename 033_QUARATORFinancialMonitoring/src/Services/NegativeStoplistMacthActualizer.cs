using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Services
{
  /// <summary>
  /// Сервис для актуализации клиентов в списках - обновление для проверенных клиентов
  /// </summary>
  [RServiceName("TERROR_PCKG.NegativeStoplistMatches_Act", AutoAddErrorParam = false)]
  public class NegativeStoplistMacthActualizer : RExecServiceAdapter
  {
    /// <summary>
    /// Идентификатор счета
    /// </summary>
    [RServiceProperty("p_nOPID")]
    public Decimal OperationID { get; set; }

    /// <summary>
    /// Идентификатор списка
    /// </summary>
    [RServiceProperty("p_nSLID")]
    public Decimal? StoplistID { get; set; }

    /// <summary>
    /// Идентификатор объекта
    /// </summary>
    [RServiceProperty("p_nMBID")]
    public Decimal? MemberID { get; set; }

    /// <summary>
    /// Тип объекта
    /// </summary>
    [RServiceProperty("p_nMBST")]
    public Decimal MemberTypeID { get; set; }
  }
}
