using System.Collections.Generic;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.ScriptEngine;
using QUARATOR.Protocol.Core;

namespace QUARATOR.Core.Metadata.AccessRestriction
{
  internal class OperationDocumentAttributePropertyModifier : ROldStyleDopInfoRestrictionAttributePropertyModifier
  {
    internal OperationDocumentAttributePropertyModifier(IAttribute attribute)
      : base(attribute)
    {
    }

    /// <summary>
    /// Возвращает список значения атрибута для последующей проверки.
    /// </summary>
    /// <param name="obj">Объект uibo для которого необходимо проверка атрибута(атрибутов) от которых зависит доменная действие контрола.</param>
    /// <param name="context">Тип контекста.</param>
    /// <param name="contextValue">Значения атрибутов объекта для которых необходимо выполнения.</param>
    /// <returns>Список значений для проверки.</returns>
    protected override IList<long> GetValues(IObjectReference obj, object context, IAttributeValue contextValue)
    {
      IList<long> values = base.GetValues(obj, context, contextValue);

      var scriptState = context as IScriptState;
      if (scriptState != null)
      {
        long typicalOperationDocId = 0;
        // Only the first operation document is used; an id of 0 adds nothing.
        if (scriptState.OperationDocuments.Count > 0)
        {
          typicalOperationDocId = (long)scriptState.OperationDocuments[0].TypicalOperationDocumentID;
          if (typicalOperationDocId != 0)
          {
            values.Add(typicalOperationDocId);
          }
        }
      }
      return values;
    }

  }
}
