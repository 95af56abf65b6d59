using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.TypeManager;

namespace QUARATOR.Core.Metadata.AccessRestriction
{
  /// <summary>
  /// Обеспечивает расширение функциональности атрибута атрибута, для динамического управления режимом видимости/невидимости
  /// атрибута в пользовательском интерфейсе в зависимости от условий.
  /// 
  /// Конкретизирован для атрибутов, предназначенных для работы с данными из legasy-слоя. 
  /// </summary>
  internal abstract class ROldStyleDopInfoRestrictionAttributePropertyModifier : AttributePropertyModifier
  {
    internal ROldStyleDopInfoRestrictionAttributePropertyModifier(IAttribute attribute) : base(attribute) 
    {
      m_RestrictionValues = new Dictionary<long, OldStyleDopInfoRestrictioValue>();

    }


    #region Методы РODopInfoVariantModifier
    /// <summary>
    /// Returns true if any value has a stored entry marked mandatory; an empty list or values
    /// without entries give false.
    /// </summary>
    protected bool CheckValueOnMandatory(IList<long> values)
    {
      var isMandatory = false;
      OldStyleDopInfoRestrictioValue restrictionItem = null;

      // A value with no entry keeps the flag from the previous value, so it cannot clear a true
      // result; the loop stops at the first true.
      if (values.Count > 0)
      {
        for (int j = 0; j < values.Count; j++)
        {
          if (m_RestrictionValues.TryGetValue(values[j], out restrictionItem))
          {
            isMandatory = restrictionItem.IsMandatory;
          }

          if (isMandatory)
          {
            break;
          }
        }
      }

      return isMandatory;
    }

    /// <summary>
    /// Проверяет, требуется ли отображение хотя бы для одного из указанных значений.
    /// </summary>
    /// <param name="values">Проверяемые значения.</param>
    protected bool CheckValueOnVisibility(IList<long> values)
    {
      // As with mandatory: any matching visible entry gives true, and no values or no matches hide
      // the attribute.
      var isVisible = false;
      OldStyleDopInfoRestrictioValue restrictionItem = null;

      if (values.Count > 0)
      {
        for (int j = 0; j < values.Count; j++)
        {
          if (m_RestrictionValues.TryGetValue(values[j], out restrictionItem))
          {
            isVisible = restrictionItem.IsVisible;
          }

          if (isVisible)
          {
            break;
          }
        }
      }

      return isVisible;
    }

    #endregion

    #region Методы AttributePropertyModifier

    /// <summary>
    /// Вычисляет текущее значение видимости/невидимости поля.
    /// </summary>
    /// <param name="obj">Объект, для которого вычисляется в настоящий момент значение видимости/невидимости поля.</param>
    /// <param name="context">
    /// Значение контекста, для которого выполняется вычисление политики контроля. 
    /// Конкретный тип данных параметра определен конкретной реализацией политики контроля.
    /// </param>
    /// <param name="contextValue">
    /// Будет установлен объект класса, представляющего значение атрибута, если в качестве параметра <paramref name="obj"/> 
    /// был передан также объект класса, представляющего значение атрибута; иначе, если в качестве параметра <paramref name="obj"/> 
    /// был передан объект базового уровня, <paramref name="contextValue"/> будет равен null.
    /// </param>
    /// <returns>True - если для параметра obj необходимо показывать; False необходимо скрывать.</returns>
    protected  override bool GetVisibilityResult(IObjectReference obj, object context, IAttributeValue contextValue)
    {
      // Visibility and mandatory each call GetValues separately, so subclasses that query the
      // database do so twice.
      IList<long> values = this.GetValues(obj, context, contextValue);
      return this.CheckValueOnVisibility(values);
    }

    /// <summary>
    /// Возвращает признак обязательности для текущего объекта.
    /// </summary>
    /// <param name="obj">Объект, для которого необходимо определять признак обязательности.</param>
    /// <param name="context">
    /// Значение контекста, для которого выполняется вычисление политики контроля. 
    /// Конкретный тип данных параметра определен конкретной реализацией политики контроля.
    /// </param>
    /// <param name="contextValue">
    /// Будет установлен объект класса, представляющего значение атрибута, если в качестве параметра <paramref name="obj"/> 
    /// был передан также объект класса, представляющего значение атрибута; иначе, если в качестве параметра <paramref name="obj"/>
    /// был передан объект базового уровня, <paramref name="contextValue"/> будет равен null.
    /// </param>
    /// <returns>True - признак обязательности устанавливается; False - обязательность сбрасывается.</returns>
    protected override bool GetMandatoryResult(IObjectReference obj, object context, IAttributeValue contextValue)
    {
      IList<long> values = this.GetValues(obj, context, contextValue);
      return this.CheckValueOnMandatory(values);
    }

    #endregion

    #region Методы РPropertyModifier

    /// <summary>
    /// Возвращает список значения атрибута для последующей проверки.
    /// </summary>
    /// <param name="obj">Объект uibo для которого необходимо проверка атрибута(атрибутов) от которых зависит доменная действие контрола.</param>
    /// <param name="context">Тип контекста.</param>
    /// <param name="contextValue">Значения атрибутов объекта для которых необходимо выполнения.</param>
    /// <returns>Список значений для проверки.</returns>
    protected virtual IList<long> GetValues(IObjectReference obj, object context, IAttributeValue contextValue)
    {
      // The base returns a new list each time, so subclasses can add to it without affecting other
      // calls.
      return new List<long>();
    }

    #endregion

    #region Методы и поля
    public static IType AgreeRootType
    {
      get
      {
        // The type id is passed as is to RTypePull.
        return RTypePull.GetTypeDeclaration(791m);
      }
    }
    public static IType ProductRootType
    {
      get
      {
        return RTypePull.GetTypeDeclaration(666m);
      }
    }
    public static IType CreditRequestRootType
    {
      get
      {
        return RTypePull.GetTypeDeclaration(190m);
      }
    }


    /// <summary>
    /// Dictionary.Add throws ArgumentException for a value already added, so each key may be
    /// registered only once.
    /// </summary>
    public void Add(long val, bool isVisible, bool isMandatory)
    {
      this.m_RestrictionValues.Add(val, new OldStyleDopInfoRestrictioValue(isVisible, isMandatory));
    }

    private Dictionary<long, OldStyleDopInfoRestrictioValue> m_RestrictionValues;

    private class OldStyleDopInfoRestrictioValue
    {
      public OldStyleDopInfoRestrictioValue(bool isVisible, bool isMandatory) 
      {
        this.IsVisible = isVisible;
        this.IsMandatory = isMandatory;
      }

      public bool IsVisible { get; private set; }
      public bool IsMandatory { get; private set; }
    }


    #endregion
  }
}
