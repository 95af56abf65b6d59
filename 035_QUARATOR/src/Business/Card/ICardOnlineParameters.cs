using System.Collections;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Core.Reflection.DescribingTypes;
using QUARATOR.Business.Core.SerealizingForDataContract;
using QUARATOR.Core.Persistence;
using QUARATOR.Business.Money;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Online authorization parameters of a card or card group; all read-only here and changed only
  /// by copying.
  /// </summary>
  public interface ICardOnlineParameters : IBaseObject
  {
    /// <summary>
    /// Способ оказания услуги
    /// </summary>
    CardOnlineMethodOfServices MethodOfService { get; }
    /// <summary>
    /// Рабочая зона
    /// </summary>
    CardOnlineWorkingAreas WorkingArea { get; }
    /// <summary>
    /// Тип операции
    /// </summary>
    CardOnlineOperationTypes OperationType { get; }
    /// <summary>
    /// Тип конвертации
    /// </summary>
    CardOnlineConversionTypes ConversionType { get; }
    /// <summary>
    /// Определяет код расчета на базе овердрафта
    /// </summary>
    CardOnlineOTBCodes OTBCode { get; }
    /// <summary>
    /// Лимит овердрафта
    /// </summary>
    ISum OverdraftLimit { get; }
    /// <summary>
    /// Lимит резервирования средств
    /// </summary>
    decimal? ReserveBallance { get; }
    /// <summary>
    /// Таблица региональных ограничений
    /// </summary>
    ICardRegionRestrictionsCollection RegionRestrictionsCollection { get; }
    /// <summary>
    /// События до которых надо опрашивать лимит овердрафта
    /// </summary>
    CardOnlineOverdraftLimitCheckEvents OverdraftLimitCheckEvent { get; }
    /// <summary>
    /// Условия ограничения карты
    /// </summary>
    CardOnlineCardRestrictionConditions CardRestrictionCondition { get; }
    /// <summary>
    /// Запрет при не PIN операции
    /// </summary>
    bool BanForNonPINOperation { get; }
    /// <summary>
    /// Запрет при моментальном пополнении 
    /// </summary>
    bool BanForInstantReplenishment { get; }
    /// <summary>
    /// Лимиты на активность
    /// </summary>
    IList<ICardLimitActivityBase> LimitActivities { get; }
    /// <summary>
    /// Copies these parameters into an existing destination object.
    /// </summary>
    void CopyTo(ICardOnlineParameters destination);
    //Копирвание лимитов активности
    void LimitActivitiesCopyTo(IList<ICardLimitActivityBase> destination);
    /// <summary>
    /// Copies parameters together with the activity limits; the flag also adds empty online
    /// parameters.
    /// </summary>
    void CopyAllOnlineParametersTo(ICardOnlineParameters destination,bool addEmptyOnlineParameters);
    /// <summary>
    /// Currency in which the overdraft and limit amounts are set.
    /// </summary>
    ICurrency Currency
    {
      get;
    }
  }

}
