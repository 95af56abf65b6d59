/*
 * Holds an owner's schedule record and links the owner, a calendar, a schedule type and an
 * optional condition template to a collection of time ranges filed under a separate schedule ID.
 * Attributes map the private ID properties to stored-procedure parameters for load, save and
 * delete, and each getter calls CheckLoad before reading its field. Paired members keep an ID
 * field and an object in step: setting the ID resolves the object through the factory, and setting
 * the object rewrites the ID. Before a save, NeedToSave rebuilds the condition parameter string
 * and name, then VirtSave stores the ranges first so their schedule ID is known when the record
 * itself is written. Condition parameters come from the stored string or start blank from the
 * template, and a single weekday found among them can narrow every live range to that day.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Collections.Generic;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Address;

namespace QUARATOR.Business.Schedule
{
  #region RObjectSchedule - расписание работы организации.
  /// <summary>
  /// ID is sent InputOutput on save, so a value the save procedure writes back flows into ID;
  /// p_bNew is save-only and carries the New flag, and Name maps to p_sSHNA.
  /// </summary>
  [RLoadProcedure("OBJECT_SCHEDULE.ObjectSchedule_GetCRS",
    AutoAddErrorParam = false)]
  [RSavedProcedure("OBJECT_SCHEDULE.ObjectSchedule_Save", CallLoad = false)]
  [RDeleteProcedure("OBJECT_SCHEDULE.ObjectSchedule_Delete")]
  [RSavedClassProperty("p_nOBID", "p_nOBID", "ID",
    SavedOraType = DbParameterType.Decimal, LoadOraType = DbParameterType.Decimal,
    SavedDirection = ParameterDirection.InputOutput, LoadDirection = ParameterDirection.Input,
    DeleteName = "p_nOBID")]
  [RSavedClassProperty("", "p_bNew", "New",
      SavedOraType = DbParameterType.Decimal,
      SavedDirection = ParameterDirection.Input)]
  [RSavedClassProperty("C18SHNA", "p_sSHNA", "Name")]
  public class RObjectSchedule : RObject, IObjectSchedule
  {

    #region Конструкторы

    public RObjectSchedule(decimal id) : base(id) { }

    public RObjectSchedule(bool isNew) : base(isNew) { }
    public RObjectSchedule() : base() { }
    /// <summary>
    /// Creates a new record, and assigning Owner also copies the owner's ID and TypeID into MBID
    /// and MBST.
    /// </summary>
    public RObjectSchedule(IObject owner) : base(true)
    {
      Owner = owner;
    }
    #endregion

    #region Переопределение базовых методов

    protected override void Initialize()
    {
      base.Initialize();
      // Fixes the record type ID at 158 after base initialization.
      base.SetTypeID(158L);
    }
    #endregion

    #region Свойства

    private IObject owner = null;
    public IObject Owner
    {
      // With no owner assigned, a placeholder RObject marked New is built from MBID and MBST, so
      // the getter never returns null; the placeholder is cached and later MBID or MBST changes do
      // not rebuild it.
      get
      {
        CheckLoad();
        if (owner == null)
        {
          owner = new RObject();
          owner.New = true;
          if (MBID != null) owner.ID = (decimal)MBID;
          if (MBST != null) owner.TypeID = (Int64)MBST;
        }
        return owner;
      }
      set
      {
        owner = value;
        // Reads back through the getter, so assigning null yields a placeholder built from the
        // previous MBID and MBST rather than clearing them.
        MBID = (decimal)Owner.ID;
        MBST = (Int64)Owner.TypeID;
        RaisePropertyChanged(() => Owner);
      }
    }

    #region MBST

    private Int64? mBST = null;
    /// <summary>
    /// Тип объекта-владельца
    /// </summary>
    [RSavedProperty("C18MBST", "p_nMBST")]
    private Int64? MBST
    {
      get
      {
        CheckLoad();
        return mBST;
      }
      set
      {
        this.mBST = value;
        // Notifies Owner because Owner is the public view of these values; the cached owner object
        // itself is not refreshed.
        RaisePropertyChanged(() => Owner);
      }
    }
    #endregion

    #region MBID

    private decimal? mBID = null;
    /// <summary>
    /// Идентификатор объекта-владельца
    /// </summary>
    [RSavedProperty("C18MBID", "p_nMBID")]
    private decimal? MBID
    {
      get
      {
        CheckLoad();
        return mBID;
      }
      set
      {
        this.mBID = value;
        RaisePropertyChanged(() => Owner);
      }
    }
    #endregion

    #region STID

    /// <summary>
    /// идентификатор типа календарного расписания
    /// </summary>
    private decimal? sTID;
    [RSavedProperty("C18STID", "p_nSTID")]
    private decimal? STID
    {
      get
      {
        CheckLoad();
        return sTID;
      }
      set
      {
        this.sTID = value;
        // The type is resolved through the business object factory, and a result that is not an
        // RScheduleType becomes null through the as cast.
        if (this.sTID != null) this.scheduleType = RBusinessObjectFactory.Current.GetObject(sTID.Value, typeof(RScheduleType)) as RScheduleType;
        else scheduleType = null;
        RaisePropertyChanged(() => ScheduleType);
      }
    }

    #endregion

    #region ScheduleType

    /// <summary>
    /// Тип календарного расписания
    /// </summary>
    private IScheduleType scheduleType;
    public IScheduleType ScheduleType
    {
      get
      {
        CheckLoad();
        return this.scheduleType;
      }

      set
      {
        this.scheduleType = value;
        // Writes the field directly instead of the STID setter, which avoids a second factory
        // lookup for an object already in hand.
        this.sTID = (scheduleType == null) ? null : (decimal?)scheduleType.ID;
        RaisePropertyChanged(() => ScheduleType);
      }
    }


    #endregion

    #region SHID
    /// <summary>
    /// Идентификатор расписания
    /// </summary>
    private decimal? sHID;
    [RSavedProperty("C18SHID", "p_nSHID")]
    private decimal? SHID
    {
      get
      {
        CheckLoad();
        return sHID;
      }
      set
      {
        this.sHID = value;
        RaisePropertyChanged(() => ScheduleContent);
      }
    }
    #endregion

    #region ScheduleContent
    private RScheduleRangeCollection scheduleContent = null;
    public RScheduleRangeCollection ScheduleContent
    {
      get
      {
        CheckLoad();
        // Created once; with no SHID the collection stays empty and unloaded, the state of a
        // schedule whose ranges receive an ID only at save.
        if (scheduleContent == null)
        {
          scheduleContent = new RScheduleRangeCollection();
          if (SHID != null)
          {
            scheduleContent.ScheduleID = (decimal)SHID;
            scheduleContent.Load();
            // Loading ranges replaces ScheduleType with the first range's type, so the range data
            // overrides the stored STID.
            if (scheduleContent.Count > 0) ScheduleType = scheduleContent[0].ScheduleType;
          }
        }
        return scheduleContent;
      }
    }

    #endregion
    #region COID
    /// <summary>
    /// идентификатор описания типа расписания
    /// </summary>
    private decimal? cOID;
    [RSavedProperty("C18COID", "p_nCOID")]
    private decimal? COID
    {
      get
      {
        CheckLoad();
        return cOID;
      }
      set
      {
        cOID = value;
        RaisePropertyChanged(() => ConditionSchedule);
      }
    }
    #endregion
    #region ConditionSchedule
    private RScheduleTemplate conditionSchedule;
    /// <summary>
    /// Тип расписания. Описывется шаблоном расписания.
    /// </summary>
    public RScheduleTemplate ConditionSchedule
    {
      get
      {
        CheckLoad();
        // Built on first read from the stored template ID and reused afterwards.
        if ((conditionSchedule == null) && cOID.HasValue)
        {
          conditionSchedule = new RScheduleTemplate((decimal)cOID);
        }
        return conditionSchedule;
      }

      set
      {
        conditionSchedule = value;
        cOID = (conditionSchedule == null) ? null : (decimal?)conditionSchedule.ID;
        RaisePropertyChanged(() => ConditionSchedule);
        // устанавливаем список используемых параметров
        usedConditionParameters = null;
        RaisePropertyChanged(()=>UsedConditionParameters);
        RaisePropertyChanged(()=>IsContitionSchedule);
        // сбрасываем значения параметров
        cOPA = string.Empty;
        conditionParameters = null;
        RaisePropertyChanged(() => ConditionParameters);
        RaisePropertyChanged(()=>IsEmptyConditionParameters);
      }
    }
    /// <summary>
    /// Признак условного расписания
    /// </summary>
    public bool IsContitionSchedule
    {
      get
      {
        CheckLoad();
        // Condition mode needs a template flagged IsCondition and an owner whose TypeID is not
        // 155; Owner is never null here because its getter builds a placeholder.
        return (ConditionSchedule != null) && ConditionSchedule.IsCondition && Owner.TypeID != 155L;
      }
    }
    /// <summary>
    /// Список параметров для условного расписания, используемых в типе расписания
    /// </summary>
    private List<RScheduleConditionParameter> usedConditionParameters;
    public List<RScheduleConditionParameter> UsedConditionParameters
    {
      get
      {
        // Cached once computed; stays null outside condition mode, so callers must allow for null.
        if ((usedConditionParameters == null) && IsContitionSchedule)
        {
          usedConditionParameters = ConditionSchedule.UsedConditionParameters;
        }
        return usedConditionParameters;
      }
    }


    /// <summary>
    /// Строка параметров условного расписания
    /// </summary>
    private string cOPA = string.Empty;
    [RSavedProperty("C18COPA", "p_sCOPA")]
    private string COPA
    {
      get
      {
        CheckLoad();
        // A null loaded value is turned into an empty string, so the saved parameter and the
        // emptiness checks below see empty rather than null.
        if (String.IsNullOrEmpty(cOPA))
        {
          cOPA = String.Empty;
        }
        return cOPA;
      }
      set
      {
        cOPA = value;
        // A new string invalidates the parsed list, which is reparsed on next read.
        conditionParameters = null;
        RaisePropertyChanged(() => ConditionParameters);        
      }
    }
    /// <summary>
    /// Список параметров для условного расписания, для сохранения в БД
    /// </summary>
    private List<IScheduleConditionParameterValue> conditionParameters = null;
    public List<IScheduleConditionParameterValue> ConditionParameters
    {
      get
      {
        CheckLoad();
        // Parses the stored string when present; otherwise adds one blank value per parameter the
        // template uses, e.g. a template using two parameters with an empty COPA gives two entries
        // whose Value is empty, which HasEmptyConditionParameters then reports.
        if ((conditionParameters == null) && IsContitionSchedule)
        {
          if (!String.IsNullOrEmpty(COPA))
          {
            conditionParameters = RScheduleConditionParameterCollection.GetParameterValuesFromTemplate(ConditionSchedule.Name, COPA);
          }
          else
          {
            conditionParameters = new List<IScheduleConditionParameterValue>();
            foreach (IScheduleConditionParameter cp in UsedConditionParameters)
            {
              conditionParameters.Add(new RScheduleConditionParameterValue(cp, String.Empty));
            }
          }
        }
        return conditionParameters;
      }
    }

    public bool IsEmptyConditionParameters
    {
      get 
      {
        // True only for an existing but empty list; outside condition mode the list is null and
        // this returns false.
        return (ConditionParameters != null && ConditionParameters.Count == 0);
      }
    }
    #endregion

    #region CAID

    /// <summary>
    /// Идентификатор календаря, к которому прикреплено расписание
    /// </summary>
    private decimal? cAID;
    [RSavedProperty("C18CAID", "p_nCAID")]
    private decimal? CAID
    {
      get
      {
        CheckLoad();
        return cAID;
      }
      set
      {
        this.cAID = value;
        // A zero ID is handled like null and no calendar lookup is made.
        if ((this.cAID != null) && (this.cAID != 0))
          this.calendar = RBusinessObjectFactory.Current.GetObject(cAID.Value, typeof(RCalendar)) as RCalendar;
        else calendar = null;
        RaisePropertyChanged(() => Calendar);
      }
    }

    #endregion

    #region Calendar


    /// <summary>
    /// Календарь, к которому прикреплено расписание.
    /// </summary>
    private RCalendar calendar;
    public RCalendar Calendar
    {
      get
      {
        CheckLoad();
        return this.calendar;
      }

      set
      {
        this.calendar = value;
        this.cAID = (calendar == null) ? null : (decimal?)calendar.ID;
        RaisePropertyChanged(() => Calendar);
      }
    }
    #endregion

    #region IsForScheduleTemplate
    public bool IsForScheduleTemplate
    {
      // Owner's getter never returns null, so in practice this is the TypeID test alone.
      get { return (Owner != null) && (Owner.TypeID == 155L); }
    }
    #endregion
    #region Явная реализция интерфейсов
    IScheduleRangeCollection IObjectSchedule.ScheduleContent
    {
      get { return this.ScheduleContent; }
    }
    IScheduleTemplate IObjectSchedule.ConditionSchedule
    {
      get { return this.ConditionSchedule; }
    }
    #endregion
    #endregion

    #region Методы

    /// <summary>
    /// Проверяет список параметров для условного расписания, для сохранения в БД, на наличие пустых значений
    /// </summary>
    /// <returns></returns>
    public bool HasEmptyConditionParameters()
    {
      if (ConditionParameters != null)
      {
        // Any null or empty value counts as missing; outside condition mode the list is null and
        // the result is false.
        return (from p in ConditionParameters
                       where String.IsNullOrEmpty(p.Value)
                       select p).Count() != 0;

      }
      return false;
    }

    /// <summary>
    /// Сборка строки параметров условного расписания из списка значений
    /// </summary>
    /// <returns></returns>
    private string GetCOPA()
    {
      // Each value becomes ShotName=Value followed by a semicolon, e.g. parameters A with 1 and B
      // with x give A=1;B=x;.
      StringBuilder copa = new StringBuilder();
      foreach (IScheduleConditionParameterValue parameterValue in this.ConditionParameters)
      {
        copa.Append(parameterValue.Parameter.ShotName);
        copa.Append("=");
        copa.Append(parameterValue.Value);
        copa.Append(";");
      }
      return copa.ToString();
    }
    /// <summary>
    /// Сборка имени условного расписания по шаблону
    /// </summary>
    /// <returns></returns>
    private string GetConditionName()
    {
      // Uses the template name and the current cOPA, so cOPA must be built first; it dereferences
      // ConditionSchedule, which is set whenever condition mode holds.
      RGetObjectConditionScheduleNameService svc = new RGetObjectConditionScheduleNameService(this.ConditionSchedule.Name, this.cOPA); 
      svc.Execute();
      return svc.Result;
    }
    /// <summary>
    /// Создает список параметров условного расписания и формирует имя на его основе.
    /// </summary>
    public void CreateConditionParameters()
    {
      // Order matters: the name is derived from the string built on this step.
      cOPA = GetCOPA();
      this.Name = GetConditionName();
    }
    #region VirtNeedToSave/Save/Delete

    public override bool NeedToSave
    {
      get
      {
        // перед проверкой на сохранение сформируем список параметров для условного расписания
        if (IsContitionSchedule)
        {
          // The getter has side effects: it rebuilds cOPA and Name, or clears cOPA, so the stored
          // string always matches the current mode.
          CreateConditionParameters();
        }
        else
        {
          cOPA = String.Empty;
        }
        // Passes the type on so the collection's Save can stamp it on every range; changed ranges
        // alone are enough to require a save.
        ScheduleContent.ScheduleType = ScheduleType;
        return ScheduleContent.Changed || base.NeedToSave;
      }
    }

    protected override void VirtSave(IRSaveProvider pConnection)
    {
      ScheduleContent.ScheduleType = ScheduleType;
      // Ranges are saved first: the collection obtains a fresh schedule ID when its ID is 0 and it
      // has live ranges, and that ID is copied into SHID before the base save writes C18SHID.
      ScheduleContent.Save(pConnection);
      SHID = ScheduleContent.ScheduleID;
      base.VirtSave(pConnection);
    }

    protected override void VirtDelete(IRSaveProvider provider)
    {
      // Ranges are removed before the record that refers to them.
      ScheduleContent.Delete(provider);
      base.VirtDelete(provider);
    } 
    #endregion
    
    /// <summary>
    /// Устанавливает объект как новый
    /// </summary>
    public void SetAsNew()
    {
      New = true;
      // The collection resets its ID to 0 and marks each range New, so the next save allocates a
      // fresh schedule ID instead of overwriting the source.
      ScheduleContent.SetAsNew();
    }

    /// <summary>
    /// Клонирует расписание из указанного шаблона и назначает владельца
    /// </summary>
    /// <param name="from"></param>
    /// <param name="owner"></param>
    public void CloneFrom(RScheduleTemplate from, IObject owner)
    {
      // The pairing dictionary is only needed by the overload and is discarded afterwards.
      Dictionary<RScheduleRange, RScheduleRange> matchScheduleRecords = new Dictionary<RScheduleRange, RScheduleRange>();
      CloneFrom(from.Schedule, matchScheduleRecords, false);
      // Template and owner are applied after copying so they replace the values copied from the
      // template's schedule; setting ConditionSchedule also clears the parameter string and list.
      ConditionSchedule = from;
      Owner = owner;
    }

    /// <summary>
    /// Добавляет записи из @from в коллекцию ScheduleContent 
    /// </summary>
    /// <param name="from">Расписание для копирования</param>
    /// <param name="matchScheduleRecords">Словарь временного хранения соответствия записей каждого расписания</param>
    /// <param name="isCopyBackMode">Является ли вызов метода частью копирования записей в обратном порядке</param>
    public void CloneFrom(RObjectSchedule from, Dictionary<RScheduleRange, RScheduleRange> matchScheduleRecords,
      bool isCopyBackMode)
    {
      ScheduleType = from.ScheduleType;
      Calendar = from.Calendar;
      this.Name = from.Name;
      Owner = from.Owner;
      ConditionSchedule = from.ConditionSchedule;
      // Assigned after ConditionSchedule because that setter clears the list; the source list
      // object is shared, not copied.
      conditionParameters = from.ConditionParameters;
      
      // Forward mode copies the live ranges of from and records each new copy against its source.
      // Back mode runs with from as the copy: ranges found as keys update or delete their paired
      // original, and unpaired ranges, added in the copy, are appended with this schedule's type.
      foreach (RScheduleRange widget in from.ScheduleContent)
      {
        RScheduleRange dsp = null;
        if (!isCopyBackMode)
        { 
          if (!widget.Deleted)
          {
            dsp = new RScheduleRange(true);
            dsp.CloneFrom(widget);
            ScheduleContent.Add(dsp);                
            // Each key is a freshly created range, so Add cannot meet a duplicate key.
            matchScheduleRecords.Add(dsp, widget);
          }
          //пропустить удаленные записи, т.к. запись не выполнит сохранение в БД и не будет в коллекции
          //даже если будет помечена на удаление
        }
        else
        {
          // поиск соответствующей записи 
          RScheduleRange dsw = null;
          bool setExists = matchScheduleRecords.TryGetValue(widget,out dsw);
          if (setExists)
          {
            // запись уже есть - стандартное копирование
            if (!widget.Deleted) dsw.CloneFrom(widget); // клонирование уже существующей записи
            else dsw.Deleted = true;
          }
          else
          {
            dsp = new RScheduleRange(true);
            dsp.CloneFrom(widget);
            dsp.ScheduleType = ScheduleType;
            ScheduleContent.Add(dsp);                
          }
        }   
      }
    }

    /// <summary>
    /// Возвращает свободный идентификатор расписания
    /// </summary>
    /// <returns></returns>
    public static decimal GetScheduleID()
    {
      // Called by the range collection's Save when it needs a new schedule ID.
      RGetScheduleIDService svc = new RGetScheduleIDService();
      svc.Execute();
      return svc.Result;
    }
    /// <summary>
    /// Выполняет полную загрузку расписания
    /// </summary>
    public void FullLoad()
    {
      // The explicit range load refreshes the content even when the collection was already created
      // and loaded by an earlier read.
      Load();
      this.ScheduleContent.Load();
    }
    #endregion


    #region INotifyDataErrorInfo
    protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
    {
      // Вызываем базовую валидацию
      IErrorCollection retVal = base.VirtValidateBeforeSaving(provider);
      // A name is required only in condition mode, where CreateConditionParameters builds it from
      // the template.
      if (this.IsContitionSchedule)
      {
        if (String.IsNullOrEmpty( this.Name))
        {
          retVal.Add(new RError("TEXT", "Не определено название условного расписания"));
        }
      }
      return retVal;
    }
    #endregion

    #region Расчет условий
    private static Dictionary<DayOfWeek, RWeekDays> weekDaysConverter;
    private static Dictionary<DayOfWeek, RWeekDays> WeekDaysConverter
    {
      get
      {
        // Pairs each DayOfWeek with the RWeekDays member of the same name rather than casting
        // numbers; built once and kept in a static field.
        if (weekDaysConverter == null)
        {
          weekDaysConverter = new Dictionary<DayOfWeek, RWeekDays>();
          weekDaysConverter.Add(DayOfWeek.Sunday, RWeekDays.Sunday);
          weekDaysConverter.Add(DayOfWeek.Monday, RWeekDays.Monday);
          weekDaysConverter.Add(DayOfWeek.Tuesday, RWeekDays.Tuesday);
          weekDaysConverter.Add(DayOfWeek.Wednesday, RWeekDays.Wednesday);
          weekDaysConverter.Add(DayOfWeek.Thursday, RWeekDays.Thursday);
          weekDaysConverter.Add(DayOfWeek.Friday, RWeekDays.Friday);
          weekDaysConverter.Add(DayOfWeek.Saturday, RWeekDays.Saturday);
        }
        return weekDaysConverter;
      }
    }
    public RWeekDays? GetConditionWeekDay()
    {
      RWeekDays? retVal = null;
      if (ConditionParameters != null)
      {
        // A lone calendar-date parameter yields that date's weekday; the value must match
        // dd.MM.yyyy or ParseExact throws FormatException, and the null provider means the current
        // culture.
        if (ConditionParameters.Count == 1 &&
            ConditionParameters[0].Parameter.ShotName.Equals("#КалендарнаяДата#"))
        {
          DateTime value = DateTime.ParseExact(ConditionParameters[0].Value, "dd.MM.yyyy", null);
          RWeekDays dayOfWeek;
          if (WeekDaysConverter.TryGetValue(value.DayOfWeek, out dayOfWeek))
          {
            retVal = dayOfWeek;
          }
        }
        // Otherwise exactly one weekday parameter gives its integer value cast to RWeekDays; two
        // or more, e.g. values 1 and 3, give null, as does none.
        if (!retVal.HasValue)
        {
          foreach (IScheduleConditionParameterValue value in ConditionParameters)
          {
            if (value.Parameter.ShotName.Equals("#ДеньНедели#"))
            {
              if (retVal != null)
              {
                retVal = null;
                break;
              }
              retVal = (RWeekDays)int.Parse(value.Value);
            }
          }
        }
      }
      return retVal;
    }
    public void CorrectScheduleContentByConditionParameters()
    {
      if (ConditionParameters != null)
      {
        RWeekDays? day = GetConditionWeekDay();
        // Narrows ranges only when a weekday is found and all live ranges share one start day,
        // since GetDistinctWeekRanges is keyed by start day; e.g. Mon-Fri 9-13 and Mon-Fri 14-18
        // with a Wednesday condition both become Wed-Wed.
        if( day.HasValue && ScheduleContent.GetDistinctWeekRanges().Count == 1 ) // в остальных случаях не модифицируем
        {
          foreach (RScheduleRange value in ScheduleContent.Where(p=>!p.Deleted))
          {
            value.StartRangeDay = day.Value;
            value.FinishRangeDay = day.Value;
          }
        }
      }
    }


    #endregion
  }
  #endregion
}
