using System;
using QUARATOR.Utility.Exceptions;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.TypeManager;
using QUARATOR.Common;


namespace QUARATOR.Core.OperationEngine.Internal.Service
{
  /// <summary>
  ///   <para>Сервис блокировки объекта случайной фазой</para>
  /// </summary>
  [RServiceName("OPERDOC.BlockObjectEx", AutoAddErrorParam = true)]
  internal class RBlockObjectService : RExecServiceAdapter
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
    
    /// <summary>
    ///   <para>Идентификатор операции</para>
    /// </summary>
    [RServiceProperty("p_nBlockOPID")]
    public Int64 OperationID { get; set; }

    /// <summary>
    ///   <para>Фаза операции</para>
    /// </summary>
    [RServiceProperty("p_nBlockPHID")]
    public Int32 PHID { get; set; }
  }
}
