using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Protocol.Core;
using QUARATOR.TypeManager;
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.AccessRestriction
{
  internal class ProductAttributePropertyModifier : ROldStyleDopInfoRestrictionAttributePropertyModifier
  {
    internal ProductAttributePropertyModifier(IAttribute attribute)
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

      // A product id of 0 means none was found and adds no value, so the attribute stays hidden.
      long productID = this.GetProductID(obj, contextValue);
      if(productID != 0)
      {
        values.Add(productID);
      }

      return values;
    }

    /// <summary>
    /// Возвращает список атрибутов, от которых зависит действие контролера.
    /// </summary>
    /// <returns>Коллекция атрибутов.</returns>
    public override IAttributeCollection GetDependsFromAttributes()
    {
      IAttributeCollection dependsFields = new RFieldCollection();

      string charName = null;
      // Types inheriting from the agreement root take the product from "Agtp"; all others use
      // their own "ID".
      IType agreeType = AgreeRootType;
      if (this.Attribute.TypeDeclaration.IsInheritsFrom(agreeType))
      {
        charName = "Agtp";
      }
      else
      {
        charName = "ID";
      }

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
    /// Возвращает код продукта.
    /// </summary>
    /// <param name="obj">Объект uibo для которого необходимо проверка атрибута(атрибутов) от которых зависит доменная действие контрола.</param>
    /// <param name="contextValue">Значения атрибутов объекта для которых необходимо выполнения.</param>
    /// <returns>Значение атрибута контроля</returns>
    protected long GetProductID(IObjectReference obj, IAttributeValue contextValue)
    {
      long value = 0;
      IAttributeCollection dependsFields = this.GetDependsFromAttributes();
      if (dependsFields != null)
      {
        foreach (IAttribute attr in dependsFields)
        {
          // Only the first dependency is read and converted with Convert.ToInt64; a null value
          // converts to 0.
          IAttributeValue attrValue = RField.GetNearestAttributeValueFor(obj, contextValue, attr);

          if (attrValue.Attribute.IsHasCSharpPropertyRealization)
          {
          }
          else
          {
            var dopInfoVal = (AttributeUserValue)attrValue;
          }

          var variableValue = new NamedValue( attrValue.Value, attr.Name);

          value = Convert.ToInt64(variableValue.Value);
          break;
        }
      }

      return value;
    }
  }
}
