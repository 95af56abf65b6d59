/*
 * Represents a group of ReglamentTask items as a persistent business object. VirtLoad reads its
 * scalar fields from one data record, VirtSave writes them through an insert or update service,
 * and VirtDelete removes them through a delete service. The getters of the saved properties call
 * CheckLoad before they return their fields. The child task list is built lazily on first access
 * to Items. Once built, it is saved together with the group: deletions are handled before saves.
 * NextGroup asks a service for the following group's ID every time it is read.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Reglament.Service;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Reglament
{
  /// <summary>
  /// Бизнес-объект: Группа регламентных операций
  /// </summary>
  public class ReglamentTaskGroup : RObject
  {
    /// <summary>
    /// Null means the task list has not been built yet. GetItems fills it, while VirtSave and
    /// NeedToSave skip the children as long as it stays null.
    /// </summary>
    private List<ReglamentTask> m_Items;
    private ReglamentTaskGroupState m_State;
    private decimal m_TypicalReglamentID;
    private ReglamentTaskGroupFlags m_Flags;
    private DateTime m_CutoffFromDate;
    private DateTime m_CutoffToDate;
    /// <summary>
    /// Set by the creating constructor or fetched on demand by the TypicalReglament getter, then
    /// reused.
    /// </summary>
    private RBaseTypicalReglament m_TypicalReglament;

    #region Конструкторы класса

    /// <summary>
    /// Конструктор
    /// </summary>
    public ReglamentTaskGroup(decimal id)
    {
        // Only the ID is assigned here. The remaining fields are read later, when the
        // saved-property getters call CheckLoad.
        ID = id;
    }

    /// <summary>
    /// Конструктор для создния
    /// </summary>
    /// <param name="typicalReglament">Типовой регламент</param>
    public ReglamentTaskGroup(RBaseTypicalReglament typicalReglament)
    {
      m_TypicalReglament = typicalReglament;
      // Copying the template's ID into the saved property lets VirtSave write it. Setting New to
      // true makes VirtSave pick the insert service.
      this.TypicalReglamentID = typicalReglament.ID;
      this.New = true;
    }

    /// <summary>
    /// Инициализация
    /// </summary>
    protected override void Initialize()
    {
      base.Initialize();
      this.SetTypeID(RObjectStandardTypes.TypeReglamentTaskGroup);
    }

    #endregion

    /// <summary>
    /// Элементы регламентой группы
    /// </summary>
    public List<ReglamentTask> Items
    {
      get { return GetItems(); }
    }

    /// <summary>
    /// Возвращает элементы регламентой группы.
    /// </summary>
    private List<ReglamentTask> GetItems()
    {
      // Double-checked locking: the field is read into a local, then re-read under SyncObject so
      // that only one thread builds the list. m_Items is assigned only after the list is filled,
      // so no other thread sees a partly built list.
      List<ReglamentTask> items = m_Items;
      if (items == null)
      {
        lock (SyncObject)
        {
          items = m_Items;
          if (items == null)
          {
            items = new List<ReglamentTask>();
            // A group whose ID is zero or negative has no stored rows, so it gets an empty list
            // without any database query.
            if (ID > 0)
            {
              using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
              {
                RReglamentGroupItemsLoadService loadService = new RReglamentGroupItemsLoadService(ID);
                using (IRDataReader reader = loadService.GetDataReader(provider))
                {
                  while (reader.Read())
                  {
                    ReglamentTask regTask = new ReglamentTask();
                    regTask.Load(reader);
                    // Each loaded task is stamped with this group's ID, with the decimal ID cast
                    // to long.
                    regTask.GroupID = (long)ID;
                    items.Add(regTask);
                  }
                }
              }
            }
            m_Items = items;
          }
        }
      }
      return items;
    }

    #region Сохраняемые свойства

    /// <summary>
    /// ID регламентой операции на основе которой создана текущая операция.
    /// </summary>
    [RSavedProperty("N16TRID")]
    private decimal TypicalReglamentID
    {
      get
      {
        CheckLoad();
        return m_TypicalReglamentID;
      }
      set
      {
        m_TypicalReglamentID = value;
      }
    }

    /// <summary>
    /// Свойство: Флаги групповой операции.
    /// </summary>
    [RSavedProperty("N16FLAG")]
    private ReglamentTaskGroupFlags Flags
    {
      get
      {
        CheckLoad();
        return m_Flags;
      }
      set
      {
        m_Flags = value;
        // IsCurrent is derived from Flags, so any change of Flags is reported as a change of
        // IsCurrent.
        this.NotifyPropertyChanged("IsCurrent");
      }
    }

    /// <summary>
    /// Свойство: Состояние
    /// </summary>
    [RSavedProperty("N16STAT")]
    public ReglamentTaskGroupState State
    {
      get
      {
        CheckLoad();
        return m_State;
      }
      internal set
      {
        m_State = value;
        NotifyPropertyChanged("State");
      }
    }

    /// <summary>
    /// Дата, с которой необходимо выполнить все регламентные операции из группы
    /// </summary>
    [RSavedProperty("N16SDAT")]
    public DateTime CutoffFromDate
    {
      get { CheckLoad(); return m_CutoffFromDate; }
      set { m_CutoffFromDate = value; }
    }

    /// <summary>
    /// Дата, по которую необходимо выполнить все регламентные операции из группы
    /// </summary>
    [RSavedProperty("N16LDAT")]
    public DateTime CutoffToDate
    {
      get { CheckLoad(); return m_CutoffToDate; }
      set { m_CutoffToDate = value; }
    }

    #endregion

    /// <summary>
    /// Типовая регламентная операция, на основе которой была создана текущая операция.
    /// </summary>
    public RBaseTypicalReglament TypicalReglament
    {
      get
      {
        // Fetched once through the business object factory as an RTypicalReglamentNew, using the
        // stored TypicalReglamentID, and then cached in the field.
        if (m_TypicalReglament == null)
          m_TypicalReglament = (RBaseTypicalReglament)RBusinessObjectFactory.Current.GetObject(TypicalReglamentID, typeof(RTypicalReglamentNew));
        return m_TypicalReglament;
      }
    }

    /// <summary>
    /// Признак актуальности регламентной операции
    /// </summary>
    public bool IsCurrent
    {
      // Reads the Current bit of Flags. The setter sets or clears only that bit and leaves the
      // other flags as they were.
      get { return BitUtility.BitGet(Flags, ReglamentTaskGroupFlags.Current); }
      internal set
      {
        Flags = BitUtility.SetFlag(Flags, ReglamentTaskGroupFlags.Current, value);
        NotifyPropertyChanged("IsCurrent");
      }
    }

    #region Сохранение/Загрузка/Удаление

    /// <summary>
    /// Действия при удалении объекта
    /// </summary>
    /// <param name="provider">Провайдер для удаления</param>
    protected override void VirtDelete(IRSaveProvider provider)
    {
      // The group's own delete service runs before the base deletion, using both the ID and the
      // TypeID.
      RReglamentDeleteService deleteService = new RReglamentDeleteService(ID, TypeID);
      deleteService.Execute(provider);
      base.VirtDelete(provider);
    }

    /// <summary>
    /// Действия при сохранении объекта
    /// </summary>
    /// <param name="provider">Провайдер сохранения объектов</param>
    protected override void VirtSave(IRSaveProvider provider)
    {
      RReglamentUpdateService updateService = null;
      // The group row is written only when it is new or changed. The child items below are
      // processed in either case.
      if (New || Changed)
      {
        if (New)
          updateService = new RReglamentInsertService(TypeID);
        else
          updateService = new RReglamentUpdateService(ID, TypeID);
        updateService.TypicalReglamentID = TypicalReglamentID;
        updateService.Flags = (int)Flags;
        updateService.StartDate_Plan = this.CutoffFromDate;
        // CutoffFromDate is sent as StartDate_Plan and CutoffToDate as StartDate_Fact.
        updateService.StartDate_Fact = this.CutoffToDate;
        updateService.ApplicationStateID = (int)State;

        updateService.Execute(provider);

        // After an insert, the ID comes from the service, so the children saved below reference
        // the newly created group.
        if (New)
          ID = updateService.ReglamentID;
      }

      // If Items was never read, the children are left untouched and nothing is loaded just to
      // save them.
      if (m_Items != null)
      {
        // Items marked as deleted are removed in a first pass. The second pass sets GroupID on
        // every item, then saves only those not deleted.
        foreach (ReglamentTask item in Items)
        {
          if (item.Deleted)
            item.Delete(provider);
        }

        foreach (ReglamentTask item in Items)
        {
          item.GroupID = (long)ID;
          if (!item.Deleted)
            item.Save(provider);
        }
      }
    }

    /// <summary>
    /// Действия при загрузке объекта
    /// </summary>
    /// <param name="provider">Провайдер загрузки</param>
    protected override void VirtLoad(IRSaveProvider provider)
    {
      RReglamentLoadService loadService = new RReglamentLoadService(ID);
      using (IRDataReader reader = loadService.GetDataReader(provider))
      {
        // If the service returns no row, the fields keep their current values.
        if (reader.Read())
          this.VirtLoad(reader);
      }
    }

    /// <summary>
    /// Действия при загрузеке свойств объекта
    /// </summary>
    /// <param name="reader"></param>
    protected override void VirtLoad(System.Data.IDataRecord reader)
    {
      object val = reader["N16OBID"];
      SetID(Convert.ToDecimal(val));
      val = reader["N16OBTP"];
      SetTypeID(Convert.ToInt64(val));
      val = reader["N16TRID"];
      // A null TRID becomes 0 and a null STAT becomes state 0. N16FLAG is converted with no null
      // check. Null dates leave CutoffFromDate and CutoffToDate unchanged.
      TypicalReglamentID = val == DBNull.Value ? 0 : Convert.ToDecimal(val);
      Flags = (ReglamentTaskGroupFlags)Convert.ToInt32(reader["N16FLAG"]);
      val = reader["N16STAT"];
      State = (ReglamentTaskGroupState)(val == DBNull.Value ? 0 : Convert.ToInt32(val));
      val = reader["N16SDAT"];
      if (val != DBNull.Value)
      {
          CutoffFromDate = Convert.ToDateTime(val);
      }
      val = reader["N16LDAT"];
      if (val != DBNull.Value)
      {
          CutoffToDate = Convert.ToDateTime(val);
      }
      SavedPropColl.SetDinProp(this);
    }

    #endregion

    /// <summary>
    /// Признак того, что объект нуждается в сохранении в БД
    /// </summary>
    public override bool NeedToSave
    {
      get
      {
        bool result = base.NeedToSave;
        // The children are checked only when the group itself needs no save and the list has been
        // loaded. The loop stops at the first child that needs saving.
        if (!result && m_Items != null)
        {
          foreach (ReglamentTask item in m_Items)
          {
            result |= ((IBaseObject)item).NeedToSave;
            if (result)
            {
              break;
            }
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Возвращает следующую по списку регламетную групповую операцию.
    /// </summary>
    private ReglamentTaskGroup GetNextGroup()
    {
      ReglamentTaskGroup group = null;

      // Each call runs the service with the current ID. A returned ID of zero or less yields null;
      // otherwise a new group holding only that ID is created, and it loads its own fields later.
      RReglamentGetNextGroupIDService nextGroupService = new RReglamentGetNextGroupIDService();
      nextGroupService.ReglamentGroupID = ID;
      nextGroupService.Execute();
      if (nextGroupService.NextReglamentGroupID > 0)
      {
        group = new ReglamentTaskGroup(nextGroupService.NextReglamentGroupID);
      }

      return group; 
    }

    /// <summary>
    /// Следующая по списку регламетная групповая операция.
    /// </summary>
    public ReglamentTaskGroup NextGroup
    {
      get
      {
        // There is no caching, so every read runs the service again and returns a fresh object.
        return GetNextGroup();
      }
    }
  }
}
