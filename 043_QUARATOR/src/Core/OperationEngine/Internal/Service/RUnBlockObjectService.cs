using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.Business.Core;
using QUARATOR.Utility.Exceptions;
using QUARATOR.TypeManager;
using QUARATOR.Common;


namespace QUARATOR.Core.OperationEngine.Internal.Service
{
  ///<summary>
  /// <para>Сервис для разблокировки объекта БД.</para>
  ///</summary>
  [RServiceName("OPERDOC.UnBlockObject", AutoAddErrorParam = false)]
  internal class RUnBlockObjectService : RBlockObjectService
  {
  }
}
