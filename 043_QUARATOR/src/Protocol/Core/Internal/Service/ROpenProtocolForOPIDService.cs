using System;
using System.Data;
using QUARATOR.Common;


namespace QUARATOR.Protocol.Core.Internal.Service
{
  /// <summary>
  ///   Попытка открытия протокола операции
  /// </summary>
  [RServiceName("SERV.Protocol_OpenForOPIDNew", AutoAddErrorParam = false)]
  internal class ROpenProtocolForOPIDService : RExecServiceAdapter
  {
    /// <summary>
    ///   Конструктор
    /// </summary>
    /// <param name="opid">Идентификатор операции</param>
    public ROpenProtocolForOPIDService(long opid)
    {
      // The protocol identifier comes back as the function's return value in ProtocolID, not
      // through an output parameter.
      this.OPID = opid;
    }

    /// <summary>
    ///   Идентификатор операции
    /// </summary>
    [RServicePropertyAttribute("p_nOPID")]
    public long OPID { get; set; }


    /// <summary>
    ///   Результат - идентификатор протокола операции
    /// </summary>
    [RServicePropertyAttribute(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int64)]
    public long ProtocolID { get; set; }
  }
}
