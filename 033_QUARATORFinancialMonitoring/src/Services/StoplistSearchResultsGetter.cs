using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Services
{
  /// <summary>
  /// Сервис для определения наличия записи в списках
  /// </summary>
  [RServiceName("TERROR_PCKG.GetStoplistSearchResult", AutoAddErrorParam = false)]
  public class StoplistSearchResultsGetter : RExecServiceAdapter
  {
    /// <summary>
    /// Filled from the procedure's return value after Execute. It has a private setter, so callers
    /// only read it.
    /// </summary>
    [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
    public Decimal Result { get; private set; }

    /// <summary>
    /// Идентификатор списка
    /// </summary>
    [RServiceProperty("p_nSLID")]
    public Decimal? StoplistID { get; set; }

    /// <summary>
    /// Тип объекта
    /// </summary>
    [RServiceProperty("p_nMBST")]
    public Decimal? MemberTypeID { get; set; }

    /// <summary>
    /// Идентификатор объекта
    /// </summary>
    [RServiceProperty("p_nMBID")]
    public Decimal? MemberID { get; set; }

    /// <summary>
    /// Идентификатор записи списка
    /// </summary>
    [RServiceProperty("p_nSLEN")]
    public Decimal? StoplistEntryID { get; set; }

    /// <summary>
    /// Enum view of p_nSTAT; values pass through Int16, so the enum values must fit that range.
    /// </summary>
    [RNonServiceProperty]
    public StoplistMatchStatus  StoplistMatchState
    {
      get { return (StoplistMatchStatus)this.StoplistMatchStateID; }
      set { this.StoplistMatchStateID = (Int16)value; }
    }

    [RServiceProperty("p_nSTAT")]
    private Int16 StoplistMatchStateID { get; set; }
  }
}
