/*
 * Shared shape of card and card group activity limits: per-period amount and count limits, the
 * period's length, time unit, start point and reset flag, and a validation mode of DoNotValidate,
 * OnlyNotOnUS or ForAll. ICardOnlineParameters keeps a list of these in LimitActivities.
 */
using System;
using QUARATOR.Core.Reflection.DescribingTypes;
using QUARATOR.Business.Core.SerealizingForDataContract;
using QUARATOR.Business.Core;
using QUARATOR.Core.Persistence;

namespace QUARATOR.Business.Card
{
  public interface ICardLimitActivityBase : IBaseObject
  {
    LimitActivityVariants ActivityVariant { get; set; }
    decimal ActivityAmountTransferPeriod { get; set; }
    decimal ActivityAmountCashPeriod { get; set; }
    decimal ActivityAmountRetailPeriod { get; set; }
    decimal ActivityCountAllPeriod { get; set; }
    decimal ActualCashConstant { get; set; }

    decimal ActualConstantCurrency { get; set; }
    decimal ActivityCountRetailPeriod { get; set; }
    LimitActivationMethodType LimitActivationMethodType { get; set; }
    /// <summary>
    /// Код единицы измерения часового пояса
    /// </summary>
    LimitTimeUnitType LimitTimeUnitType{ get; set; }
    /// <summary>
    /// Длительность периода 
    /// </summary>
    decimal ActivityLengthPeriod { get; set; }
    /// <summary>
    /// Контроль лимита активности при операции
    /// </summary>
    ActivityLimitValidateType ActivityLimitValidateType { get; set; }
    /// <summary>
    /// Точка отсчета периода
    /// </summary>
    Nullable<decimal> ActivityPeriodPoint { get; set; }
    /// <summary>
    /// Сбрасывание контроля периода
    /// </summary>
    bool ActivityControlPeriodReset { get; set; }

    decimal ActivityAmountAllPeriod { get; set; }
    void SetEmpty();
    bool IsEmpty
    {
      get;
    }
    /// <summary>
    /// Writes into a caller-supplied destination typed as the base, so a card limit can be copied
    /// into a group limit and back.
    /// </summary>
    void CopyTo(ICardLimitActivityBase destination);
    /// <summary>
    /// Read-only, of the same collection type as ICardManager.EmptyCardValidationErrorCollection.
    /// </summary>
    ICardValidationErrorCollection ValidationErrors
    {
      get;
    }

  }

}
