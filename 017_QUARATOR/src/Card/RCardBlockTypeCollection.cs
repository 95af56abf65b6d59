using System;
using System.Collections.Generic;
using System.Linq;


using QUARATOR.Interfaces;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Container;
using QUARATOR.TypeManager.Business;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Card;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Business.Card.Services;

namespace QUARATOR.Card
{
	public class RCardBlockTypeCollection: RTuneObjectCollection<RCardBlockType>
	{
    public RCardBlockTypeCollection() : base(928) { }
	}

  /// <summary>
  /// Статические методы для получения типов блокировки и фильтров для них
  /// </summary>
  public class RCardBlockTypeCollectionPull
	{
    /// <summary>
    /// Все маски блокировок (фильтр)
    /// </summary>
     private static RCardBlockTypeCollection _AllBlockTypes = null;
    public static RCardBlockTypeCollection AllBlockTypes
    {
      get
      {
        // The list is loaded on first use and stays cached until refresh() is called.
        if (_AllBlockTypes == null) refresh();
        return _AllBlockTypes;
      }
    }


    /// <summary>
    /// Доступные типы масок блокировок (фильтр)
    /// </summary>
    public static RCardBlockTypeCollection AvaiableBlockTypes
    {
      get
      {
        // A new collection is built on every read; internal kinds are left out.
        RCardBlockTypeCollection res = new RCardBlockTypeCollection();
        res.AddRange(
          AllBlockTypes.Where(v => v.IsInternal == false)
          );

        return res;
      }
    }

    #region Тип блокировки по умолчанию
    public static RCardBlockType DefaultBlockType
    {
      get
      {
        // The default kind is the one whose ISRS is exactly "0"; an empty value does not count.
        var res = AllBlockTypes.Where(v => v.ISRS == "0");

        // Если обнаружено больше одного, то попадет первый из найденных
        //

        if (res.Count() == 0)
        {
          // Если в НСИ их несколько, то неважно какой установлен, они все одинаковые
          // Если в НСИ его нет вообще, то это ошибка настройки
          //
          throw new Exception("Не найден вид блокировки по умолчанию, некорректно загружена P15");
        }

        // When more than one kind matches, the first in collection order is used.
        return res.First();
      }
    }
    #endregion

    public static void refresh()
    {
      // The same collection instance is reloaded rather than replaced, so references callers
      // already hold see the new data.
      if (_AllBlockTypes == null)
      {
        _AllBlockTypes = new RCardBlockTypeCollection();
      }
      _AllBlockTypes.Load();
    }

  

    #region Признак использования механизма заявок на блокировку

    private static Boolean? canUseCardBlockRequests = null;
    /// <summary>
    /// Возможно использование механизма заявок на установку и отмену блокировок.
    /// </summary>
    public static Boolean CanUseCardBlockRequests
    {
      get
      {
        // Computed once per process and never reset, not even by refresh().
        if (canUseCardBlockRequests == null)
        {
          RCheckCardBlockRequestService checkService = new RCheckCardBlockRequestService();
          checkService.Execute();
          canUseCardBlockRequests = checkService.CanUseBlockRequests;
        }
        return canUseCardBlockRequests.Value;
      }
    }

    #endregion

  }
	
}
