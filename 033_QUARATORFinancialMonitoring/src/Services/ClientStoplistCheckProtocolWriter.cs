using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Services
{
  /// <summary>
  /// Сервис для создания записи в протоколы проверки по спискам
  /// </summary>
  [RServiceName("TERROR_PCKG.Stoplist_Check_Add_Protocol", AutoAddErrorParam = false)]
  public class ClientStoplistCheckProtocolWriter : RExecServiceAdapter
  {
    /// <summary>
    /// Takes the operation, member type and optional member ID the procedure needs. There is no
    /// parameterless constructor, so all of them must be supplied.
    /// </summary>
    public ClientStoplistCheckProtocolWriter(Decimal nOPID, Decimal nMBST, Decimal? nMBID)
    {
      this.OperationID = nOPID;
      this.MemberTypeID = nMBST;
      this.MemberID = nMBID;
    }

    /// <summary>
    /// Идентификатор счета
    /// </summary>
    [RServiceProperty("p_nOPID")]
    public Decimal OperationID { get; set; }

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
