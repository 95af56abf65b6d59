using System;
using System.Data;
using QUARATOR.Common;


namespace QUARATOR.Protocol.Core.Internal.Service
{
  /// <summary>
  ///   Добавление сообщения в протокол операции
  /// </summary>
  [RServiceName("SERV.Protocol_Add", AutoAddErrorParam = false)]
  internal class RAddToProtocolService : RExecServiceAdapter
  {
    /// <summary>
    ///   Конструктор
    /// </summary>
    /// <param name="iden">Идентификатор протокола.</param>
    /// <param name="message">Сообщение для добавления.</param>
    public RAddToProtocolService(long iden, string message)
    {
      // The protocol identifier should come from ROpenProtocolForOPIDService. The message is sent
      // as given, including null.
      this.IDEN = iden;
      this.Message = message;
    }

    /// <summary>
    /// Идентификатор протокола.
    /// </summary>
    [RServicePropertyAttribute("p_nIDEN")]
    public long IDEN { get; set; }

    /// <summary>
    /// Сообщение для добавления.
    /// </summary>
    [RServicePropertyAttribute("p_sMessage")]
    public string Message { get; set; }


    /// <summary>
    /// Результат - идентификатор протокола операции.
    /// </summary>
    [RServicePropertyAttribute(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int64)]
    public long Result { get; set; }


  }
}
