using System.Collections.Generic;

namespace QUARATOR.Core.Metadata.AccessRestriction
{
  using QUARATOR.Business.Core;
  using QUARATOR.Business.Core.AdditionalInfo;
  using QUARATOR.Business.TypeManager;
  using QUARATOR.Core.OperationEngine;
  using QUARATOR.Core.ScriptEngine;
  using QUARATOR.Protocol.Core;

  /// <summary>
  /// Обеспечивает расширение функциональности атрибута атрибута, для динамического управления режимом видимости/невидимости
  /// атрибута в пользовательском интерфейсе в зависимости от условий.
  /// 
  /// Конкретизирован для атрибутов от кода (операции) банковской операции.
  /// </summary>
  internal class TypicalOperationAttributePropertyModifier : ROldStyleDopInfoRestrictionAttributePropertyModifier
  {
    internal TypicalOperationAttributePropertyModifier(IAttribute attribute)
      : base(attribute)
    {
    }

    #region Методы РPropertyModifier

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

      // Only a script-state context contributes a value; any other context gives an empty list and
      // so hides the attribute.
      var scriptState = context as IScriptState;
      if(scriptState != null)
      {
        // OPTP is added even when zero, and is matched against a stored entry like any other
        // value.
        values.Add(scriptState.OPTP);       
      }

      return values;
    }

    #endregion
  }
}
