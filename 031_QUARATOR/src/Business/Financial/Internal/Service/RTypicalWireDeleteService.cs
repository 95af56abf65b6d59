using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Financial.Internal.TypeManager;

namespace QUARATOR.Business.Financial.Internal.Service
{
  /// <summary>
  /// Выполняет удаление типовой проводки
  /// </summary>
  [RServiceName("FINANCIALSHEMA.TypicalWire_Delete", AutoAddErrorParam = true)]
  internal class RTypicalWireDeleteService : RExecServiceAdapter
  {
    /// <summary>
    /// ИД-тип операции, на которую ссылается данная типовая проводка
    /// </summary>
    [RServiceProperty("p_nTypicalDocumentID")]
    public long TypicalDocumentID
    {
      get;
      set;
    }

    /// <summary>
    /// ИД-шаблона операции
    /// </summary>
    [RServiceProperty("p_nTemplateID")]
    public long TemplateID
    {
      get;
      set;
    }
  }
}
