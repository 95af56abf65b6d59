using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Financial.Internal.TypeManager;

namespace QUARATOR.Business.Financial.Internal.Service
{
  /// <summary>
  /// Выполняет изменение типовой проводки
  /// </summary>
  [RServiceName("FINANCIALSHEMA.TypicalWire_Update", AutoAddErrorParam = true)]
  internal class RTypicalWireUpdateService : RTypicalWireInsertService
  {
  }
}
