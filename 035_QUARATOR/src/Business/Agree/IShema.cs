using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core.FindObject;
using QUARATOR.Business.Money;
using QUARATOR.Business.Tariff;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Interest scheme: currency, calculation method, rate steps and linked tariff schemes for a
    /// deposit agreement.
    /// </summary>
    public interface IShema : IObject, IName
    {
        new String Name { get; set; }
        Decimal InterestShemaCurrCode { get; set; }
        ICurrency Currency { get; set; }
        Decimal InterestMetodCode { get; set; }
        IMethodPercent Method { get; set; }
        String BalanceTermUnitOfTimeMeasure { get; set; }
        Decimal BaseRateType { get; set; }
        Decimal AgreementID { get; set; }
        Decimal BalanceTermDefinitionMethod { get; set; }
        Boolean MinPeriodBalanceAcc { get; set; }
        Boolean CurrentPeriodAgreeProlong { get; set; }
        Boolean CondMinPeriodBalanceAcc { get; set; }
        Boolean AdditionalRates { get; set; }
        Boolean IgnoreIncreaseNormRate { get; set; }
        Boolean OneTimeCalcUserFunction { get; set; }
        Boolean PurposeUserFunction { get; set; }
        Boolean ModeUseRatesSpecialSchema { get; set; }
        String InterestPeriodUnitOfTimeMeasure { get; set; }
        String ShortInterestPeriodUnitOfTimeMeasure { get; set; }
        Decimal FileID { get; set; }
        Decimal SourceID { get; set; }
        Decimal BaseRateUsingType { get; set; }                                 // Тип использования ставки
        String InterestPeriodShortBenchmark { get; set; }                       // Короткий ориентир периода начисления процентов
        Decimal BankingAccomodationCategory { get; set; }                       // Категории размещения денежных средств банком
        Decimal AnnualSwitchInterestRate { get; set; }                          // Годовую процентную ставку для переключения
        Decimal MSInterestRate { get; set; }                                    // Процентную ставку по договору в месяц-кс
        Boolean IsTermAgreement { get; set; }                                   // Установлен срок действия договора
        Boolean IsAmountInitialPayment { get; set; }                            // Установлена сумма первоначального взноса
        Boolean IsAccountBalance { get; set; }                                  // Определять дату вывода остатка на счет из расчета остатков
        Boolean IsTermAccountBalance { get; set; }                              // Определять срок действия вклада из расчета суммы и дат остатков
        Boolean IsMinThresholdInterestPeriod { get; set; }                      // Установлена минимальная продолжительность порогового числа процентов
        Boolean IsMinFoldInterestPeriod { get; set; }                           // Установлена минимальная продолжительность числа процентов для вклада
        Boolean IsSourceInitialBalance { get; set; }                            // Использовать в качестве источника первоначального взноса остаток по вкладу
        Boolean IsAmountChoice { get; set; }                                    // Алгоритм определения стороны, по которой отсчитывается пороговая сумма:
        Boolean IsUsedBalanceStartThresholdPeriod { get; set; }                 // Использовать остаток по счету в начале порогового периода
        String InterestRateSelectionSum { get; set; }                           //  Значения сумм, с которыми сравнивается пороговая сумма, при включении процентов в состав вклада
        Decimal ArchDate { get; set; }
        Decimal MemberStatusCode { get; set; }                                  // Статус плательщика - нерезидента
        Decimal AccountGroupNameId { get; set; }                                // Операции по учету на счете
        /// <summary>
        /// ListRates can be replaced as a whole, while ListTariffs is read-only and is changed only
        /// through its own members.
        /// </summary>
        IListRatePercent ListRates { get; set; }
        IListTariffSchema ListTariffs { get; }                                  //  Тарифные схемы базового договора
    }
}
