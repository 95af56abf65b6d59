using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Protocol.Core;
using QUARATOR.TypeManager;
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.AccessRestriction
{
  internal class ActivityWayAttributePropertyModifier : ROldStyleDopInfoRestrictionAttributePropertyModifier
  {

    internal ActivityWayAttributePropertyModifier(IAttribute attribute)
      : base(attribute)
    {
    }

    /// <summary>
    /// Возвращает список атрибутов, от которых зависит действие контролера.
    /// </summary>
    /// <returns>Коллекция атрибутов.</returns>
    public override IAttributeCollection GetDependsFromAttributes()
    {
      IAttributeCollection dependsFields = new RFieldCollection();
      
      string charName = "ActivityWay";

      // The dependency is found by the short name "ActivityWay"; if it is missing, an error is
      // logged and an empty collection is returned.
      IAttribute dependsFromAttribute = this.Attribute.TypeDeclaration.AllAttributes.FindByShortName(charName);
      if (dependsFromAttribute == null)
      {
        REnvironment.Current.Protocol.PutMessage(
          RProtocolMessageTypes.Error,
          string.Format("Метаданные: В определении видимости атрибута '{0}' используется атрибут '{1}', который не найден среди атрибутов типа '{2}'"
          , this.Attribute.Name
          , charName
          , this.Attribute.TypeDeclaration.Name));
      }
      else
      {
        dependsFields.Add(dependsFromAttribute);
      }

      return dependsFields;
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

      // Определяем значениe атрибута контроля
      long value = 0;
      IAttributeCollection dependsFields = this.GetDependsFromAttributes();
      if (dependsFields != null)
      {
        // Only the first dependency is read; the value must convert to Int64.
        foreach (IAttribute attr in dependsFields)
        {
          IAttributeValue attrValue = RField.GetNearestAttributeValueFor(obj, contextValue, attr);

          if (attrValue.Attribute.IsHasCSharpPropertyRealization)
          {
          }
          else
          {
            var dopInfoVal = (AttributeUserValue)attrValue;
          }

          var variableValue = new NamedValue(attrValue.Value, attr.Name);

          value = Convert.ToInt64(variableValue.Value);
          break;
        }
      }

      // Для ActivityWay значение атрибута контроля хранится в битовом поле,
      // битам соответствуют значения из таблицы целиком.
      if (value != 0)
      {
        long factor = 1;
        long tmpVal = 0;

        // Bits 0 to 62 map to values 1 to 63, e.g. 5 (binary 101) gives values 1 and 3; the sign
        // bit is not examined.
        for (int j = 0; j < 63; j++)
        {
          tmpVal = value & factor;
          if (tmpVal > 0)
          {
            values.Add(j + 1);
          }

          factor = factor << 1;
        }
      }

      return values;
    }

  }
}
