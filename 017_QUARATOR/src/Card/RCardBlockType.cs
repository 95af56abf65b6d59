/*
 * Models a card block type as a tuning object whose settings are strings stored under paths in
 * ExtendedAttributes, read through GetParamValue or GetParamValues and written through
 * SetParamValues, with a change notification after each write. Several values are computed on
 * first read and cached in fields: the available block statuses, the default set and clear
 * actions, and the last user's access rights. The minimum block period is different: it is built
 * from three stored values right after VirtLoad, and it is written back only when NeedToSave is
 * read. CheckDeleteAdapter maps the parameters of the TUNE_OBJECTS.CheckDeleteBlockCardTypes
 * database service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Container;
using QUARATOR.Interfaces;
using QUARATOR.Interfaces.Collection;
using QUARATOR.TypeManager.Business;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.ExternalSystem.Implementation;
using QUARATOR.Business.Card;
using QUARATOR.Business.Card.MessageTypes;
using QUARATOR.Business.Card.Services;
using QUARATOR.Business.Document.Implementation;
using QUARATOR.Business.Money;
using QUARATOR.Business.Money.Implementation;
using QUARATOR.Core.Implementation;
using QUARATOR.Core.Interface;
using QUARATOR.Collection;
using QUARATOR.Card.Model.Implementation;


namespace QUARATOR.Card
{
  //==================================
  //=>Тип маски блокировки.
  //==================================
	public class RCardBlockType: RTuneObject
	{
    /// <summary>
    /// Passes 928 to the base, the same value that RCardBlockTypeCollection passes in its
    /// constructor.
    /// </summary>
    public RCardBlockType() : base(928) { }


    //=>=>=>=> Принадлежность типа маски блокировки, определяющая его как стандартный, признак StdMask:
    public Boolean IsStandart
    {
      // Reads only the Standart bit of Flags, by viewing the integer Flags as RCardBlockFlags.
      get { return QUARATOR.Core.BitUtility.BitGet((RCardBlockFlags)Flags, RCardBlockFlags.Standart); }
      set
      {
        // Sets or clears the Standart bit and writes the result back into Flags as an integer.
        if (value) Flags = (Int32)QUARATOR.Core.BitUtility.BitSet((RCardBlockFlags)Flags, RCardBlockFlags.Standart);
        else Flags = (Int32)QUARATOR.Core.BitUtility.BitClear((RCardBlockFlags)Flags, RCardBlockFlags.Standart);

        NotifyPropertyChanged(() => IsStandart);
      }
    }

    //=>=>=>=> Ранг.
    protected String RangXpath = "ExtendedAttributes/Rang";
    public Int32 Rang
    {
      get
      {
        String s = GetParamValue(RangXpath);

        // An empty string gives 0, and so does null, because Convert.ToInt16 returns 0 for null. A
        // non-numeric value throws FormatException, and a value outside Int16 such as "40000"
        // throws OverflowException even though the property is Int32.
        return (s == String.Empty) ? 0 : Convert.ToInt16(s);
      }
      set
      {
        // The rank is stored as a one-element list, so Rang = 5 writes ["5"].
        var list = new List<string>();
        list.Add(value.ToString());

        SetParamValues(RangXpath, list);

        NotifyPropertyChanged(() => Rang);
      }
    }

    //=>=>=>=> Группы блокировок.
    protected String BlockCodesXpath = "ExtendedAttributes/BlockCodes/BCode";
    public List<String> BlockCodes
    {
      get
      {
        List<String> xmlValues = GetParamValues(BlockCodesXpath);

        // The getter returns a fresh list, so adding to it or removing from it changes nothing
        // stored; assign the property to persist edits.
        List<String> result = new List<String>();
        foreach (var str in xmlValues) result.Add(str);

        return result;
      }
      set
      {
        var list = new List<string>();
        // A null value throws NullReferenceException in this loop, before anything is written.
        foreach (var str in value) list.Add(str);

        SetParamValues(BlockCodesXpath, list);

        NotifyPropertyChanged(() => BlockCodes);

        // Сбрасываем доступные статусы блокировки
        //
        objAvailableBlockStatuses = null;
        NotifyPropertyChanged(() => AvailableBlockStatuses);
      }
    }

    //=>=>=>=> Доступные статусы блокировки
    //
    private RCardStatusCodeCollection objAvailableBlockStatuses;
    public RCardStatusCodeCollection AvailableBlockStatuses
    {
      get
      {
        // The object is loaded before the cache is checked, so the branch below sees the stored
        // ISRS and block codes.
        CheckLoad();

        // The cache is cleared only by the BlockCodes setter, so changing ISRS after the first
        // read leaves the old list in place.
        if (objAvailableBlockStatuses == null)
        {
          // The join keeps the Description order of the statuses and yields a status once for each
          // block code that equals its ExceptionIndicator. A code listed twice therefore adds its
          // matching statuses twice, and with no block codes the result is empty.
          if (IsForStatusManaging == false)
          {
            //
            // Существует список групп блокировок, выбираем статусы, входящие одной из групп
            //
            var listCardStatuses = from all in RCardStatusCodeCollectionPull.AllStatusCodes
                                   orderby all.Description
                                   join list in BlockCodes on all.ExceptionIndicator equals list
                                   select all;

            objAvailableBlockStatuses = new RCardStatusCodeCollection(listCardStatuses);
          }
          else
          {
            //
            // Вид блокировки для управления статусами. Добавляем только разрешенные статусы для событий блокировки
            //
            var listCardStatuses = from all in RCardStatusCodeCollectionPull.AllStatusCodes
                                   where all.StatusFlag == CardStatusFlags.FrontOfficeStateManage
                                   orderby all.Description
                                   select all;

            objAvailableBlockStatuses = new RCardStatusCodeCollection(listCardStatuses);
          }
        }

        return objAvailableBlockStatuses;
      }
    }

    //=>=>=>=> Признак внутренней блокировки.
    protected String IsInternalXpath = "ExtendedAttributes/IsInternal";

    /// <summary>
    /// Признак внутренней блокировки
    /// </summary>
    public Boolean IsInternal
    {
      get
      {
        String internalStr = ISRS;

        // Null or empty gives false and "0" gives false; any other value, such as "3", gives true.
        // A true result also sets IsStandart if it is not already set, so reading this property
        // can change Flags and raise a notification.
        Boolean internalRes = String.IsNullOrEmpty(internalStr) ? false : ((internalStr == "0") ? false : true);

        // Если внутренний, то автоматом делаем стандартным
        // 
        if (internalRes && IsStandart == false) { IsStandart = internalRes; }

        return internalRes;
      }
    }

    /// <summary>
    /// С - признак блокировки (приостановки обработки) выпуска - для управления состоянием выпуска
    /// </summary>
    public String ISRS
    {
      // This raw value is shared by IsInternal, IsForStatusManaging and
      // RCardBlockTypeCollectionPull.DefaultBlockType, which looks for "0".
      get { return GetParamValue(IsInternalXpath); }
    }

    /// <summary>
    /// Вид блокировки для управления статусами выпусков
    /// </summary>
    public Boolean IsForStatusManaging
    {
      get
      {
        base.CheckLoad();
        return ISRS == "3";
      }
    }

    //=>=>=>=> Действие, выполняемое при установке блокировки.
    protected String DefaultSetISRSXpath = "ExtendedAttributes/DefaultSetISRS";
    private QUARATOR.Collection.RStandardCollectionItem objDefaultSetISRS;
    private Boolean isLoadDefaultSetISRS = false;

    /// <summary>
    /// Действие, которое выполняется при установке блокировки
    /// </summary>
    public RStandardCollectionItem DefaultSetISRS
    {
      get
      {
        base.CheckLoad();

        // The flag is set even when the stored value is empty or not an integer, so the lookup
        // runs at most once and its result, found or not, is kept.
        if (!isLoadDefaultSetISRS)
        {
          String sTmp = GetParamValue(DefaultSetISRSXpath);
          Int32 iTmp;
          if (!String.IsNullOrEmpty(sTmp) && Int32.TryParse(sTmp, out iTmp))
          {
            objDefaultSetISRS = QUARATOR.Collection.RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.DefaultCardAction).FindByID(iTmp);
          }

          isLoadDefaultSetISRS = true;
        }

        return objDefaultSetISRS;
      }

      set
      {
        // A null item, or one with ID 0, is stored as an empty list, which clears the path. The
        // load flag is not set here, so a first read after this re-reads the path. If the path
        // holds an ID, the cached item is replaced by the FindByID result; if the path is empty,
        // the assigned item stays.
        objDefaultSetISRS = value;
        var list = new List<string>();
        if (objDefaultSetISRS != null)
        {
          if (objDefaultSetISRS.ID != 0)
          {
            list.Add(objDefaultSetISRS.ID.ToString());
          }
        }

        SetParamValues(DefaultSetISRSXpath, list);

        base.RaisePropertyChanged(() => DefaultSetISRS);
      }
    }

    //=>=>=>=> Действие, выполняемое при отмене блокировки.
    protected String DefaultClearISRSXpath = "ExtendedAttributes/DefaultClearISRS";
    private QUARATOR.Collection.RStandardCollectionItem objDefaultClearISRS;
    private Boolean isLoadDefaultClearISRS = false;

    /// <summary>
    /// Действие, выполняемое при отмене блокировки
    /// </summary>
    public RStandardCollectionItem DefaultClearISRS
    {
      get
      {
        base.CheckLoad();

        // Works the same way as DefaultSetISRS, using its own path and load flag.
        if (!isLoadDefaultClearISRS)
        {
          String sTmp = GetParamValue(DefaultClearISRSXpath);
          Int32 iTmp;
          if (!String.IsNullOrEmpty(sTmp) && Int32.TryParse(sTmp, out iTmp))
          {
            objDefaultClearISRS = QUARATOR.Collection.RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.DefaultCardAction).FindByID(iTmp);
          }

          isLoadDefaultClearISRS = true;
        }
        return objDefaultClearISRS;
      }

      set
      {
        objDefaultClearISRS = value;
        var list = new List<string>();
        if (objDefaultClearISRS != null)
        {
          if (objDefaultClearISRS.ID != 0)
          {
            list.Add(objDefaultClearISRS.ID.ToString());
          }
        }

        SetParamValues(DefaultClearISRSXpath, list);

        base.RaisePropertyChanged(() => DefaultClearISRS);
      }
    }

    //=>=>=>=>  Минимальный период действия блокировки
    protected String MinBlockPeriodNumberOfPeriodsXpath = "ExtendedAttributes/MinBlockPeriodNumberOfPeriods";
    protected String MinBlockPeriodPeriodTypeXpath = "ExtendedAttributes/MinBlockPeriodPeriodType";
    protected String MinBlockPeriodAdditionDaysXpath = "ExtendedAttributes/MinBlockPeriodAdditionDays";
    private QUARATOR.Common.RDatePeriodDuration objMinBlockPeriod;
    public QUARATOR.Common.RDatePeriodDuration MinBlockPeriod
    {
      get
      {
        // The period lives only in this field. The setter does not touch the stored values; they
        // are written when NeedToSave is read.
        base.CheckLoad();
        return objMinBlockPeriod;
      }
      set
      {
        objMinBlockPeriod = value;
        base.RaisePropertyChanged(() => MinBlockPeriod);
      }
    }


    #region Методы для проверки использования

    private QUARATOR.Business.BankTopology.IUser lastRequestedUser;
    private Boolean lastCanSetAccess, lastCanCancelAccess;

    /// <summary>
    /// Проверяет может ли пользователь применять данный тип блокировки для установки маски
    /// Использует загруженные правила
    /// </summary>
    /// <param name="user">Пользователь</param>
    /// <returns>Доступен</returns>
    public Boolean UserCanSet(IUser user)
    {
      checkUserAccess(user);
      return lastCanSetAccess;
    }

    /// <summary>
    /// Проверяет может ли пользователь отменять маски, установленные с использованием данного вида (типа) блокировки
    /// (для каких-либо масок)
    /// Использует загруженные правила
    /// </summary>
    /// <param name="user">Пользователь</param>
    /// <returns>Доступен</returns>
    public Boolean UserCanCancel(IUser user)
    {
      checkUserAccess(user);
      return lastCanCancelAccess;
    }

    /// <summary>
    /// Проверка доступа пользователя
    /// </summary>
    /// <param name="user">Пользователь</param>
    private void checkUserAccess(QUARATOR.Business.BankTopology.IUser user)
    {
      // Only the last user's answer is cached, keyed by ID. Alternating between two users re-runs
      // the service on every call, and a cached answer is never refreshed for the same user.
      if (lastRequestedUser == null || lastRequestedUser.ID != user.ID)
      {
        // The service is given this block type and the user; CanSet and CanCancel are read only
        // after Execute.
        RCheckUserAccessBlockTypeService checkUserAccessService = new RCheckUserAccessBlockTypeService(this, user);
        checkUserAccessService.Execute();
        lastCanSetAccess = checkUserAccessService.CanSet;
        lastCanCancelAccess = checkUserAccessService.CanCancel;
        lastRequestedUser = user;
      }
    }
    #endregion



    public override bool NeedToSave
    {
      get
      {
        var NumberOfPeriods = new List<string>();
        var PeriodType = new List<string>();
        var AdditionDays = new List<string>();

        // All three values are written only when the period exists, has a nonzero PeriodTypeCode
        // and has NumberOfPeriods. Otherwise empty lists clear all three paths. For example,
        // NumberOfPeriods 2, code 3 and AdditionDays 1 write "2", "3" and "1".
        if ((objMinBlockPeriod != null) && (objMinBlockPeriod.PeriodTypeCode != 0) && (objMinBlockPeriod.NumberOfPeriods != null))
        {
          NumberOfPeriods.Add(objMinBlockPeriod.NumberOfPeriods.ToString());
          PeriodType.Add(((int)objMinBlockPeriod.PeriodTypeCode).ToString());
          AdditionDays.Add(objMinBlockPeriod.AdditionDays.ToString());
        }
        SetParamValues(MinBlockPeriodNumberOfPeriodsXpath, NumberOfPeriods);
        SetParamValues(MinBlockPeriodPeriodTypeXpath, PeriodType);
        SetParamValues(MinBlockPeriodAdditionDaysXpath, AdditionDays);

        // Reading this property serializes the period as a side effect, before the base decides
        // whether a save is needed.
        return base.NeedToSave;
      }
    }

    /// <summary>
    /// Получение минимального периода действия блокировки
    /// </summary>
    private void makeMinBlockPeriod()
    {
      // The field is reset first, so a load with no stored period leaves it null rather than
      // keeping an older value.
      objMinBlockPeriod = null;
      Decimal? numberOfPeriods = null;
      RPeriodCode? periodType = null;
      Decimal? additionDays = null;

      String tmp = GetParamValue(MinBlockPeriodNumberOfPeriodsXpath);
      // Decimal.Parse uses the current culture and throws on text it cannot read, which stops the
      // load.
      if (!String.IsNullOrEmpty(tmp)) numberOfPeriods = Decimal.Parse(tmp);

      tmp = GetParamValue(MinBlockPeriodPeriodTypeXpath);
      // The period type is stored as a number; it is parsed as a decimal and then cast to
      // RPeriodCode.
      if (!String.IsNullOrEmpty(tmp)) periodType = (RPeriodCode)Decimal.Parse(tmp);

      tmp = GetParamValue(MinBlockPeriodAdditionDaysXpath);
      if (!String.IsNullOrEmpty(tmp)) additionDays = Decimal.Parse(tmp);

      // The period type and the count are both required, while the addition days may be missing
      // and are then passed as null.
      if (periodType != null && numberOfPeriods != null)
      {
        objMinBlockPeriod = new QUARATOR.Common.RDatePeriodDuration((RPeriodCode)periodType, numberOfPeriods, additionDays);
      }
    }

    protected override void VirtLoad(IDataRecord rec)
    {
      // The base load runs first so the stored values are present; any unsaved MinBlockPeriod is
      // then replaced by the stored one.
      base.VirtLoad(rec);

      makeMinBlockPeriod();
    }
	}

  /// <summary>
  /// Passes POBID to the service and receives a string of up to 2000 characters in RetValue.
  /// AutoAddErrorParam = false sets that the adapter adds no automatic error parameter.
  /// </summary>
  [RServiceName("TUNE_OBJECTS.CheckDeleteBlockCardTypes", AutoAddErrorParam = false)]
  public class CheckDeleteAdapter : RExecServiceAdapter
  {
   /// <summary>
   /// Реестровая позиция объета метаданных.
   /// </summary>
   [RServiceProperty("POBID")]
   public decimal? POBID { get; set; }

   /// <summary>
   /// Результат выполнения.
   /// </summary>
   [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.String, Size = 2000)]
   public String RetValue { get; set; }
 }
}
