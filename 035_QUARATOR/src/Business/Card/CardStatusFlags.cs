using QUARATOR.Core.DataEngine;
using QUARATOR.Core.Serealizing.PersistentStorage;
using QUARATOR.Data.Access.PersistentStorage;
using QUARATOR.Core.Serealizing;
using QUARATOR.Core.DataType;
using QUARATOR.Core.RegByte;
using QUARATOR.Core.ComplexTypes;
using QUARATOR.Core.ComplexTypes.TypedCollection;
using QUARATOR.Core.DataEngine.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Статус документа
  /// </summary>
  public enum CardStatusFlags
  {
    /// <summary>
    /// Статус эмитента не определен
    /// </summary>
    NoIssuerStatus = 0,
    /// <summary>
    /// Статус эмитента
    /// </summary>
    IssuerStatus = 1,
    /// <summary>
    /// Управление состояниями на уровне вператора
    /// </summary>
    FrontOfficeStateManage = 2,
    /// <summary>
    /// Code available for authorisation only (placeholder: the stored flag value is not in the code)
    /// </summary>
    StatusCodeAvailableForAuthOnly = -24000
  }
}
