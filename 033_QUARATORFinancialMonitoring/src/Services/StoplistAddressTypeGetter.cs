using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Services
{
  /// <summary>
  /// Сервис определения ID типа адреса из списка.
  /// </summary>
  [RServiceName("TERROR_PCKG.GET_KFMADRT_BY_T39ADRT", AutoAddErrorParam = false)]
  public class StoplistAddressTypeGetter : RExecServiceAdapter
  {
    /// <summary>
    /// Filled from the procedure's return value, returned as a decimal and exposed as Int32.
    /// </summary>
    [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
    public Int32 Result { get; private set; }

    /// <summary>
    /// ID типа адреса клиента.
    /// </summary>
    [RServiceProperty("p_nADRT")]
    public Int32 ClientAddressTypeID { get; set; }
  }
}
