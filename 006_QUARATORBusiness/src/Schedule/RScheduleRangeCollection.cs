using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Schedule
{
  #region RScheduleRangeCollection
  /// <summary>
  /// Ranges are read by schedule ID through a view; ScheduleID is passed as p_nSHID, while
  /// ScheduleType is not sent to the service.
  /// </summary>
  [RReadCollection("OBJECT_SCHEDULE.ScheduleRangeCollection_GetCRS",
    AutoAddErrorParam = false,
    ColID = "C17OBID",
    Method = RReadMethod.View)]
  public class RScheduleRangeCollection : RObjectCollection<IScheduleRange>, IScheduleRangeCollection
  {
    #region Конструкторы

    /// <summary>
    /// ScheduleType must be set before saving a collection that has no ID yet, or Save throws.
    /// </summary>
    public RScheduleRangeCollection(decimal scheduleID, IScheduleType scheduleType) 
    {
      this.ScheduleID = scheduleID;
      this.ScheduleType = scheduleType;
    }
    public RScheduleRangeCollection() { }

    #endregion

    #region Свойства
    /// <summary>
    /// Идентификатор расписания
    /// </summary>
    [RServiceProperty("p_nSHID")]
    public decimal ScheduleID { get; set; }

    /// <summary>
    /// Тип календарного расписания
    /// </summary>
    [RNonServiceProperty]
    public IScheduleType ScheduleType { get; set; }
    #endregion

    #region Методы
    /// <summary>
    /// Сохранение коллекции в БД
    /// </summary>
    /// <param name="provider"></param>
    public override void Save(IRSaveProvider provider)
    {
      //Если нет записей, то сохраняем расписание без добавления в него записей;
      if (ScheduleID == 0 && this.Items.Where(p => !p.Deleted).Count() > 0)
      {
        ScheduleID = RObjectSchedule.GetScheduleID();
        if (ScheduleType == null) throw new RGeneralException("Для класса RScheduleRangeCollection не задано свойство ScheduleType");
      }
      // Every item, deleted ones included, gets this collection's ID and type before the base
      // save, so new and changed records are written under the same schedule.
      foreach (RScheduleRange item in this.Items)
      {
        item.ScheduleID = ScheduleID;
        item.ScheduleType = ScheduleType;
      }
      base.Save(provider);
    }

    /// <summary>
    /// Удаление коллекции из БД
    /// </summary>
    /// <param name="provider"></param>
    public override void Delete(IRSaveProvider provider)
    {
      // Deletion runs through a dedicated service for the whole collection instead of deleting
      // items one by one.
      RScheduleRangeCollectionDeleteService svc = new RScheduleRangeCollectionDeleteService(this);
      svc.Execute(provider);
    }
    /// <summary>
    /// Проверяет коллекцию на наличие пересекающихся записей за исключением щадаемого диапазона и диапазоном weekDay-weekDay
    /// </summary>
    /// <param name="editingRange">Редактируемый диапазон</param>
    /// <param name="existRange">Существующий диапазон или null</param>
    /// <returns></returns>
    public RErrorCollection CheckWeekDayPeriod(RScheduleRange editingRange, RScheduleRange existRange)
    {
      RErrorCollection Errors = new RErrorCollection();
      // A null editingRange gives an empty error list; at most one error is returned because each
      // check breaks out of the loop.
      if (editingRange != null)
        foreach (RScheduleRange range in this.Items.Where(p => !p.Deleted))
          if (existRange == null || range != existRange)
          {
            // Records that start on the same weekday must also end on the same one, e.g. Mon-Fri
            // beside Mon-Wed is rejected while Mon-Fri beside Mon-Fri is allowed.
            if (range.StartRangeDay == editingRange.StartRangeDay && range.FinishRangeDay != editingRange.FinishRangeDay)
            {
              Errors.Add(new RError("TEXT", "Существуют другие записи, у которых конечный день недели отличается от заданного при одинаковом начальном (" +
                RScheduleRange.GetWeekDayName(range.StartRangeDay) + "-" + RScheduleRange.GetWeekDayName(range.FinishRangeDay) + ")"));
              break;
            }
            // A start strictly inside the other range, either way round, is rejected, e.g. Wed
            // within Mon-Fri; a start equal to either end passes here.
            if ((editingRange.StartRangeDay > range.StartRangeDay && editingRange.StartRangeDay < range.FinishRangeDay) ||
                (range.StartRangeDay > editingRange.StartRangeDay && range.StartRangeDay < editingRange.FinishRangeDay))
            {
              Errors.Add(new RError("TEXT", "Диапазон дней недели не должен пересекаться с другими диапазонами (" +
                RScheduleRange.GetWeekDayName(range.StartRangeDay) + "-" + RScheduleRange.GetWeekDayName(range.FinishRangeDay) +")"));
              break;
            }
          }
        
      return Errors;
    }
    /// <summary>
    /// True only when the test interval lies wholly before or wholly after the current one;
    /// touching ends count as overlap, e.g. 09:00-12:00 against 12:00-15:00 fails.
    /// </summary>
    private bool validTimeRange(DateTime startTestTime, DateTime finishTestTime, DateTime startCurrentTime, DateTime finishCurrentTime)
    {
      bool retVal = false;
      if (finishTestTime < startCurrentTime) retVal = true;
      else if (startTestTime > finishCurrentTime) retVal = true;
      return retVal;
    }
    /// <summary>
    /// Проверяет коллекцию на наличие пересекающихся записей за исключением щадаемого диапазона и диапазоном weekDay-weekDay
    /// </summary>
    /// <param name="editingRange">Редактируемый диапазон</param>
    /// <param name="existRange">Существующий диапазон или null</param>
    /// <returns></returns>
    public RErrorCollection CheckTimePeriod(RScheduleRange editingRange, RScheduleRange existRange)
    {
      RErrorCollection Errors = new RErrorCollection();
      // Times are compared only between records with identical weekday ranges; BeginTime and
      // EndTime must be set on both, since .Value is read without a check.
      if (editingRange != null)
        foreach (RScheduleRange range in this.Items.Where(p => !p.Deleted))
          if (existRange == null || range != existRange)
          {
            if (range.StartRangeDay == editingRange.StartRangeDay && range.FinishRangeDay == editingRange.FinishRangeDay)
            {
              //время заданного диапазона должно быть либо меньше времени текущей строки, либо больше.
              if (!validTimeRange(editingRange.BeginTime.Value, editingRange.EndTime.Value, range.BeginTime.Value, range.EndTime.Value))
              {
                Errors.Add(new RError("TEXT", "Диапазон времени не должен пересекаться с другими диапазонами (" +
                  range.BeginTime.Value.ToString("HH:mm") + "-" + range.EndTime.Value.ToString("HH:mm") + ")"));
                break;
              }
            }
          }
      return Errors;
    }

    public void SetAsNew()
    {
      // Resetting the ID to 0 makes the next Save request a fresh schedule ID, and New makes every
      // item insert rather than update.
      ScheduleID = 0;
      foreach (RScheduleRange item in this.Items)
        item.New = true;
      
    }

    /// <summary>
    /// Возвращает уникальные диапазоны дней недели.
    /// Словарь может быть пустым.
    /// Ключ словаря содержит начальный день недели диапазона, Значение - конечный день недели диапазона. 
    /// </summary>
    /// <returns></returns>
    public Dictionary<RWeekDays, RWeekDays> GetDistinctWeekRanges()
    {
      // When several records share a start day, the first one's finish day is kept;
      // CheckWeekDayPeriod keeps those finish days equal.
      Dictionary<RWeekDays, RWeekDays> retVal = new Dictionary<RWeekDays, RWeekDays>();
      foreach (RScheduleRange item in this.Items.Where(p=>!p.Deleted))
      {
        if (!retVal.ContainsKey(item.StartRangeDay))
          retVal.Add(item.StartRangeDay, item.FinishRangeDay);
      }
      return retVal;
    }

    public bool HasActualRecords()
    {
      // Records marked deleted do not count as actual.
      return this.Items.Where(p => !p.Deleted).Count() > 0;
    }
    #endregion
  }
  #endregion
}
