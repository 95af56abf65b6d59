/*
 * Carries a list ID and a boolean flag as named parameters to the database service that deletes a
 * list.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Services
{
  /// <summary>
  /// Сервис на удаление списка
  /// </summary>
  [RServiceName("TERROR_PCKG.DELETE_STOP_LIST", AutoAddErrorParam = false)]
  public class StoplistDeleter : RExecServiceAdapter
  {
    [RServiceProperty("SLID")]
    public Decimal StoplistID { get; set; }

    [RServiceProperty("DEL_H01_FLAG")]
    public Boolean DeleteH01 { get; set; }
  }
}
