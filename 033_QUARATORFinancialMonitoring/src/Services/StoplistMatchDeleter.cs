using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Services
{
  /// <summary>
  /// Сервис для удаления записи о проверке клиента
  /// </summary>
  [RServiceName("TERROR_PCKG.H07_DELETE", AutoAddErrorParam = false)]
  public class StoplistMatchDeleter : RExecServiceAdapter
  {
    /// <summary>
    /// Идентификатор списка
    /// </summary>
    [RServiceProperty("p_nSLID")]
    public Decimal? StoplistID { get; set; }

    /// <summary>
    /// Внутренний номер, привязанный к списку
    /// </summary>
    [RServiceProperty("p_nTRID")]
    public Decimal StoplistSubjectNumber { get; set; }

    /// <summary>
    /// Идентификатор объекта
    /// </summary>
    [RServiceProperty("p_nMBID")]
    public Decimal? MemberID { get; set; }

    /// <summary>
    /// Тип объекта
    /// </summary>
    [RServiceProperty("p_nMBST")]
    public Decimal? MemberTypeID { get; set; }

    /// <summary>
    /// Статус
    /// </summary>
    [RNonServiceProperty]
    public StoplistMatchStatus MatchStatus
    {
      // Enum view of the status sent as p_nSTAT through InnerSTAT.
      get { return (StoplistMatchStatus)InnerSTAT; }
      set { InnerSTAT = (Decimal)value; }
    }

    /// <summary>
    /// Словарь для реакции на персональные результаты проверки (примечание)
    /// </summary>
    [RServiceProperty("p_nMASK")]
    public Decimal? Mask { get; set; }

    [RServiceProperty("p_nSTAT")]
    private Decimal InnerSTAT { get; set; }
  }
}
