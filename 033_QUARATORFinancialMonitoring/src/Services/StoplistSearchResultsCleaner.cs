using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Services
{
  /// <summary>
  /// Сервис для удаления записи о проверке по спискам
  /// </summary>
  [RServiceName("TERROR_PCKG.PurgeStoplistSearchResults", AutoAddErrorParam = false)]
  public class StoplistSearchResultsCleaner : RExecServiceAdapter
  {
    /// <summary>
    /// Идентификатор списка
    /// </summary>
    [RServiceProperty("p_SLID")]
    public Decimal? StoplistID { get; set; }

    /// <summary>
    /// Идентификатор объекта
    /// </summary>
    [RServiceProperty("p_MBID")]
    public Decimal? MemberID { get; set; }

    /// <summary>
    /// Тип объекта
    /// </summary>
    [RServiceProperty("p_MBST")]
    public Decimal MemberTypeID { get; set; }

    /// <summary>
    /// Статус
    /// </summary>
    [RNonServiceProperty]
    public StoplistMatchStatus? MatchStatus
    {
      // Enum view of the status sent as p_STAT. Setting it stores the enum's numeric value in
      // InnerSTAT.
      get { return (StoplistMatchStatus?)this.InnerSTAT; }
      set { this.InnerSTAT = (Decimal?)value; }
    }

    /// <summary>
    /// The actual procedure parameter; MatchStatus reads and writes through it.
    /// </summary>
    [RServiceProperty("p_STAT")]
    private Decimal? InnerSTAT { get; set; }
  }
}
