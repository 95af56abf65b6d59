using System;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
  /// <summary>
  ///   <para>Сервис получения операции, заблокировавшей объект</para>
  /// </summary>
  [RServiceName("OPERDOC.GetBlockingOperation", AutoAddErrorParam = true)]
  internal class RGetBlockingOperationService : RExecServiceAdapter
  {
    public RGetBlockingOperationService(IBDObjectReference obj)
    {
      ObjectID = (Int64)obj.ID;
      ObjectTypeID = obj.TypeID;
    }

    /// <summary>
    ///   <para>Идентификатор объекта</para>
    /// </summary>
    [RServiceProperty("p_nObjectID")]
    public Int64 ObjectID { get; set; }

    /// <summary>
    ///   <para>Идентификатор типа объекта</para>
    /// </summary>
    [RServiceProperty("p_nObjectTypeID")]
    public Int64 ObjectTypeID { get; set; }

    /// <summary>
    ///   <para>Идентификатор блокирующей операции; 0, если объект не заблокирован</para>
    /// </summary>
    [RServiceProperty("p_nBlockOPID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Long)]
    public Int64 OperationID { get; set; }
  }
}
