using System;
using QUARATOR.Utility.Exceptions;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.TypeManager;
using QUARATOR.Common;


namespace QUARATOR.Core.OperationEngine.Internal.Service
{
  /// <summary>
  ///   <para>Сервис разблокировки объекта</para>
  /// </summary>
  [RServiceName("OPERDOC.UnBlockObject2", AutoAddErrorParam = false)]
  internal class RUnBlockObject2Service : RExecServiceAdapter
  {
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
  }
}
