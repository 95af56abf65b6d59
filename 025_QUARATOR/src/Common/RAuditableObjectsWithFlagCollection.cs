/*
 * Loads, filters and saves the auditable objects of one type, each with a flag that is 1 when a
 * matching row with a16stat = 1 exists in table a16. When parameters are disabled, Load builds a
 * select through GetTypeLoadExpression from the type's metadata and the filter properties. It then
 * asks RCountAuditObjectsAdapter for the row count, refuses to load above
 * MaximumCountAuditableObjectsForType, and reads the rows through a pooled save provider. With
 * parameters enabled, loading is left to the base collection. Save passes every changed item to
 * RAuditableObjectsDictionary before the base save runs.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.TypeManager;

namespace QUARATOR.Common
{
  [RReadCollection("EMPTY", ThisOnly = true)]
  public class RAuditableObjectsWithFlagCollection : RBaseObjectCollection<RAuditableObjectWithFlag>
  {
    #region Поля

    /// <summary>
    /// ИД типа
    /// </summary>
    private decimal m_TypeID = 0;

    /// <summary>
    /// ИД состояния
    /// </summary>
    private decimal m_ObjectStateID = -1;

    /// <summary>
    /// Флаг аудита
    /// </summary>
    private decimal m_AuditFlag = -1;


    /// <summary>
    /// ИД объекта
    /// </summary>
    private decimal m_ObjectID = 0;

    /// <summary>
    /// An empty string means no name filter. Any other value becomes a case-insensitive substring
    /// match on the object name.
    /// </summary>
    private string m_ObjectName = string.Empty;
    #endregion

    #region Конструкторы

    /// <summary>
    /// Инициализация конструктора
    /// </summary>
    public RAuditableObjectsWithFlagCollection()
    {
      Initialize();
    }

    /// <summary>
    /// Инициализация конструктора
    /// </summary>
    public RAuditableObjectsWithFlagCollection(decimal typeID) 
      : this()
    {
      m_TypeID = typeID;
      Initialize();
    }

    /// <summary>
    /// Инициализация конструктора
    /// </summary>
    public RAuditableObjectsWithFlagCollection(decimal typeID, IReport rep)
      : base(rep)
    {
      // Same as the typeID constructor, but the report goes to the base collection instead of
      // chaining to the parameterless constructor.
      m_TypeID = typeID;
      Initialize();
    }

    #endregion

    #region Свойства
    /// <summary>
    /// ИД типа
    /// </summary>
    [RServiceProperty("p_TypeID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
    public virtual decimal TypeID
    {
      get { return m_TypeID; }
      set { m_TypeID = value; }
    }

    /// <summary>
    /// ИД состояния в котором объекты
    /// </summary>
    public virtual decimal ObjectStateID
    {
      get
      {
        return m_ObjectStateID;
      }
      set
      {
        m_ObjectStateID = value;
      }
    }

    /// <summary>
    /// ИД объекта
    /// </summary>
    public virtual decimal ObjectID
    {
      get
      {
        return m_ObjectID;
      }
      set
      {
        m_ObjectID = value;
      }
    }

    /// <summary>
    /// фильтр по флагу аудита
    /// </summary>
    public virtual decimal AuditFlag
    {
      get
      {
        return m_AuditFlag;
      }
      set
      {
        m_AuditFlag = value;
      }
    }

    /// <summary>
    /// Наименование объекта
    /// </summary>
    public virtual string ObjectName
    {
      get
      {
        return m_ObjectName;
      }
      set
      {
        m_ObjectName = value;
      }
    }

    /// <summary>
    /// Корректны ли все параметры фильтра?
    /// </summary>
    public bool IsAllParametersValid
    {
      get
      {
        bool isValid = true;
        // Validity is checked only when parameters are enabled and at least one exists. With
        // parameters disabled, null or empty, the filter counts as valid.
        if (((IParameterizedCollection)this).IsParametersEnabled && Parameters != null && Parameters.Count > 0)
        {
          // A single invalid parameter makes the whole filter invalid.
          IsqlParameter firstInvalid = Parameters.FirstOrDefault(cur => !cur.IsValid);
          if (firstInvalid != null)
          {
            isValid = false;
          }
        }
        return isValid;
      }
    }


    #endregion

    #region Инициализация конструктов и внутренние методы
    /// <summary>
    /// Resets the four filters to their no-filter sentinels: -1 for flag and state, 0 for object ID
    /// and empty for name. m_TypeID is not touched, so the constructors can assign it first and the
    /// value survives.
    /// </summary>
    private void Initialize()
    {
      m_AuditFlag = -1;
      m_ObjectID = 0;
      m_ObjectName = string.Empty;
      m_ObjectStateID = -1;
    }

    public override void Save(IRSaveProvider provider)
    {
      // Unchanged items are skipped, and the dictionary is updated for all changed items before
      // the base collection saves through the provider.
      foreach(RAuditableObjectWithFlag item in this)
      {
        if(item.Changed)
        {
          RAuditableObjectsDictionary.UpdateAuditDictionaryByAuditObject(item);
        }
      }
      base.Save(provider);
    }


    /// <summary>
    /// Статический метод получения строки для запроса всех объектов аудита по указанному типу
    /// </summary>

    public static string GetTypeLoadExpression(decimal typeID, decimal objectID, decimal stateID, string name, decimal flag)
    {
      RType type = new RType(typeID, false);
      List<IAttribute> attributes = new List<IAttribute>();
      bool hasNameRoleAttr = false;

      // Only attributes with the identifier, type, name or state role feed the inner select. Each
      // must have at least one realization or an exception is thrown, and at least one of them
      // must have the name role.
      foreach (IAttribute attribute in type.Attributes)
      {
        if (attribute.IsIdentifierRole || attribute.IsTypeRole || attribute.IsNameRole || attribute.IsStateRole)
        {
          if (attribute.Realizations == null || attribute.Realizations.Count == 0)
          {
            throw new RGeneralException("Неправильная настройка метаданных: отсутствует реализация для атрибута " + attribute.Name);
          }

          attributes.Add(attribute);
          if (attribute.IsNameRole)
          {
            hasNameRoleAttr = true;
          }
        }
      }

      if (!hasNameRoleAttr)
      {
        throw new RGeneralException("Неправильная настройка метаданных: отсутствует атрибут с ролью наименования.");
      }

      // The type's own select becomes subquery a. The left join keeps every object, and a
      // condition is added for each filter that differs from its sentinel, with " and " placed
      // only after an earlier condition. Example: objectID 0, stateID 5, flag 1 and name o'k give
      // "where a.StateID = 5 and case ... end = 1 and UPPER(a.ObjectName) like ('%O''K%')". Single
      // quotes in the name are doubled, while the numbers are inserted as text.
      string sql = type.GetSQL_SelectObjectsQuery(attributes);
      sql = "select a.TypeID as TYPE_ID, a.ObjectID as OBJECT_ID,  a.ObjectName as OBJECT_NAME, a.StateID as State, "
              + " case when a16obid is not null then 1 else 0 end as FLAG from ("
              + sql
              + ") a left join a16 on a16obid = ObjectID and a16obtp = TypeID and a16stat = 1 "              
              + ((objectID != 0 || stateID != -1 || flag != -1 || name != string.Empty) ? " where " : string.Empty)
              + (objectID != 0 ? " a.ObjectID = " + objectID : string.Empty)
              + (stateID != -1 && objectID != 0 ? " and " : string.Empty)
              + (stateID != -1 ? " a.StateID = " + stateID : string.Empty)
              + (flag != -1 && (stateID != -1 || objectID != 0) ? " and " : string.Empty)
              + (flag != -1 ? " " + " case when a16obid is not null then 1 else 0 end = " + flag : string.Empty)
              + ((flag != -1 || stateID != -1 || objectID != 0) && name != string.Empty ? " and " : string.Empty)
              + (name != string.Empty ? " UPPER(a.ObjectName) like " + ("('%" + name.ToUpper().Replace("'", "''")) + "%')" : string.Empty)              
              + " order by ObjectID asc";
      return sql;
    }
    #endregion

    #region Переопределенные методы

    public override void Load()
    {
      // The count runs before any rows are read, so a type that is too large throws early. A count
      // exactly equal to the maximum still loads.
      if(!((IParameterizedCollection)this).IsParametersEnabled)
      {
        string sql = GetTypeLoadExpression(this.m_TypeID, this.ObjectID, this.ObjectStateID, this.ObjectName, this.AuditFlag);
        RCountAuditObjectsAdapter adp = new RCountAuditObjectsAdapter(sql);
        adp.Execute();
        if(adp.Count > MaximumCountAuditableObjectsForType)
        {
          throw new RGeneralException("Загрузка объектов аудита этого типа невозможна. Общее количество объектов: " + adp.Count + ". Для настройки аудита используйте профили аудирования");
        }
        // The provider and the reader are both disposed when loading ends, including when
        // Load(reader) throws.
        using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
        {
          RBaseCommand cmd = new RBaseCommand(sql);
          using (IDataReader reader = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
          {
            Load(reader);
          }
        }
      }
      else
      {
        // With parameters enabled, the filter properties set on this collection are not used here
        // and the base collection does the loading.
        base.Load();
      }
    }
    #endregion

    /// <summary>
    /// Данная константа показывает, какое максимальное количество объектов аудита может быть загружено для одного типа.
    /// Это нужно для того чтобы не загружать огромное количество данных по типу. Если объектов больше списка не будет.
    /// Для настройки аудитирования в этом случае необходимо будет использовать профили аудитирования.
    /// </summary>
    public static decimal MaximumCountAuditableObjectsForType = (decimal)10000;
  }
}
