using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.BankProduct.Product
{
    // для Схемы кредитования
    /// <summary>
    /// Типы метода расчета графика
    /// </summary>
    [Flags]
    public enum RMethodOfCreditTypes : uint
    {
        /// <summary>
        /// A flags enum whose values do not follow declaration order: Overdraft is bit 0x1 and
        /// Credit is bit 0x2.
        /// </summary>
        [DisplayString("<Не задано>")]
        None                   = 0x0,
        
        [DisplayString("Разовый кредит")]
        Credit                 = 0x2,

        [DisplayString("Овердрафт")]
        Overdraft              = 0x1,

        [DisplayString("Кредитная линия")]
        CreditLine             = 0x4,

        // Schedule methods the product screens compare with; their bits are not in the code
        [NoDisplay]
        Annuity                = 0x8,

        [NoDisplay]
        LinearPayment          = 0x10,

        [NoDisplay]
        Classional             = 0x20
    }

    /// <summary>
    /// Типы дат ограничения для оконцовочной схемы графика погашения
    /// </summary>
    public enum RContractTerms
    {
        [DisplayString("Не установлено")]
        None  = 0,

        [DisplayString("Неограничен")]
        NotLimited = 1,

        [DisplayString("Ограничен диапазоном")]
        Limited = 2,

        [DisplayString("Совпадает с основным")]
        ByMain = 3,

        [DisplayString("Ограничен списком")]
        LimitedListValues = 4,


        [DisplayString("Конкретная дата")]
        Date = 5,

        // Terms the agreement and product screens use; their keys are not in the code
        Кратный = -21024,
        WiithoutContract = -21025,
        WithoutBalanceSheet = -21026,
        OnlineContractSigning = -21027
    }

    // для справочника - модели и параметры схем погашения.
    /// <summary>
    /// Типы ограничений в кредитных продуктах (кредитном договоре)
    /// </summary>
    public enum RCreditRestrictionsTypes
    {
        [DisplayString("Без ограничений")]
        None                          = 0,

        [DisplayString("Лимит выдачи")]
        IssuingCreditLimit            = 1,

        [DisplayString("Лимит задолженности")]
        DebtLimit                     = 2,
        
        [DisplayString("Лимит выдачи и задолженности")]
        DebtAndIssuingLimit           = 3
    }

    /// <summary>
    /// Сумма кредита для нового периода договора
    /// </summary>
    public enum RCreditSumForNewlyAgreePeriod
    {
        [DisplayString("Максимальная сумма кредита")]
        MaxCreditSum                  = 0,

        [DisplayString("Минимальная сумма кредита")]
        MinCreditSum                  = 1,

        [DisplayString("Не устанавливается")]
        NotAssign                     = 2
    }

    /// <summary>
    /// Тип схемы дежурного начисления процентов
    /// </summary>
    public enum RAccountInterestMethodsBeyondPeriod
    {
        [DisplayString("По основной схеме")]
        InterestSchema                = 0,

        [DisplayString("По пониженной схеме")]
        ReducedInterestSchema         = 1,

        [DisplayString("Другая")]
        OtherInterestSchema           = 2,

        // By the account type; its key is not in the code
        AccountType = -21035
    }

    /// <summary>
    /// Типы начала периода начисления процентов
    /// </summary>
    public enum RAccrualAccountInterestPeriodStartType
    {
        /// <summary>
        /// Has no display string, so it serves as an unset marker rather than a choice for the
        /// user.
        /// </summary>
        None = -1,

        [DisplayString("начало текущего(ей)")]
        CurrentPeriod                 = 0,

        [DisplayString("начало следующего(ей)")]
        NextPeriod                    = 1
    }

    /// <summary>
    /// Типы значений действия отговоренный сумм
    /// </summary>
    public enum ROutstandingSumCalcTypes
    {
        [DisplayString("<Не задано>")]
        None                          = 0,

        [DisplayString("Баланс счета 1")]
        DebtAccountBallance           = 1,

        [DisplayString("%% по счету 1")]
        InterestDebtAccount           = 2,

        [DisplayString("%% по счету 1 + баланс по счета 2")]
        InterestDebtAccountAndBalanceInterestAccountBalance          = 3,

        [DisplayString("Тариф по счету 1")]
        TariffDebtAccount              = 4,

        [DisplayString("Тариф по счету 1 + баланс счета 2")]
        TariffDebtAccountAndInterestAccountbalance           = 5,

        [DisplayString("Баланс счета 1 в разрезе периодов")]
        DebtAccountBallanceSectionalPeriods       = 6,

        // Types the repayment settings check; their keys are not in the code
        Tariff = -21032,
        Registration = -21033,
        Both = -21034
    }

    /// <summary>
    /// Типы начала расчета погашения
    /// </summary>
    public enum RRepayStartTypes
    {
        [DisplayString("День плановой фиксации")]
        FixDay                        = 0,

        [DisplayString("Последний день периода фиксации")]
        LastDayOfPeriod               = 1,

        /// <summary>
        /// Unlike most enums here, "not set" is the highest value (2), not zero, so a default of 0
        /// means FixDay.
        /// </summary>
        [DisplayString("< Не задано >")]
        None                          = 2
    }

    /// <summary>
    /// Типы начала расчета начисления процентов
    /// </summary>
    public enum RAccrualStartTypes
    {
        [DisplayString("Первый день периода")]
        FirstDayOfPeriod              = 1,

        [DisplayString("Последний день периода")]
        LastDayOfPeriod               = 2,
        
        /// <summary>
        /// "Not set" is 0 here, so an uninitialised value reads as None, while the real choices
        /// start at 1.
        /// </summary>
        [DisplayString("< Не задано >")]
        None                          = 0
    }

    /// <summary>
    /// Метода корректировки даты
    /// </summary>
    public enum RDateCorrectionMethods
    {
        [DisplayString("Корректировка не производится")]
        WithoutCorrection             = 0,

        [DisplayString("Предыдущий рабочий день")]
        LastWorkDay                   = 1,
        
        [DisplayString("Следующий рабочий день")]
        NextWorkDay                   = 2,

        /// <summary>
        /// "Not set" is 3, so a default of 0 means WithoutCorrection rather than None.
        /// </summary>
        [DisplayString("< Не задано >")]
        None                          = 3,

        // Methods the product screens leave out of their lists; their keys are not in the code
        [NoDisplay]
        FormationOfPayments           = -21500,

        [NoDisplay]
        NextInNotIBDBDay              = -21501
    }

    /// <summary>
    /// Метода корректировки даты
    /// </summary>
    public enum RDateCorrectionMethodsExtended
    {
        [DisplayString("Корректировка не производится")]
        WithoutCorrection   = 0,

        [DisplayString("Предыдущий рабочий день")]
        LastWorkDay   = 1,

        [DisplayString("Следующий рабочий день")]
        NextWorkDay   = 2,

        [DisplayString("Для даты погашения предыдущий операционный день")]
        RepayDateLastWorkDay   = 3,

        [DisplayString("Для даты погашения следующий операционный день.")]
        RepayDateNextWorkDay   = 4,

        /// <summary>
        /// Same as RDateCorrectionMethods with two repay-date options added, so None moves to 5;
        /// the shared values 0 to 2 match across both enums.
        /// </summary>
        [DisplayString("< Не задано >")]
        None   = 5,

        // Methods the product screens name; their keys are not in the code
        MinimalTime = -21028,
        Budget300_306 = -21029,
        MultipleMake_281 = -21030,
        MultipleMake_350 = -21031
    }

    /// <summary>
    /// Типы начала периода тарифа погашения
    /// </summary>
    public enum RRepaymentTariffPeriodStartType
    {
        [DisplayString("<Не задано>")]
        None = 0,

        [DisplayString("Первый день плановой фиксации")] 
        FirstDayOfFixingPeriod = 1,

        [DisplayString("Последний день периода фиксации")]
        LastDayOfFixingPeriod = 2
    }
    
    /// <summary>
    /// Возможности предоставления разрешения на снятие образцов подписей под расчетным документом
    /// </summary>
    public enum RPossibilityOfWarrantDepositTypes
    {
        [DisplayString("Запрещено")]
        Prohibited               = 0,

        [DisplayString("Разрешено")]
        Allow                    = 1
    }

    /// <summary>
    /// Типы схем начисления процентов
    /// </summary>
    public enum RAvailableInterestSchemaTypes
    {
        [DisplayString("Пониженная")]
        Reduced = 0,

        [DisplayString("Основная")]
        Main = 1,

        // Schemas of a prolonged account; its key is not in the code
        ProlongAccount = -21023
    }

    /// <summary>
    /// None is -1 so that 0 stays a real method (FromStartDebt).
    /// </summary>
    public enum RDifferentialPaymentMethod
    {
        None = -1,

        [DisplayString("По количеству периодов погашения в периоде кредитования")]
        FromStartDebt = 0,
        
        [DisplayString("По количеству полных календарных периодов в периоде кредитования, кроме 1-ого периода")]
        FromSecondDebtPeriod = 1,

        [DisplayString("По количеству полных календарных периодов в периоде кредитования, кроме 1-ого и 2-го периодов")]
        FromThirdDebtPeriod = 2
    }

    /// <summary>
    /// Типы погашения ссудной задолженности
    /// </summary>
    public enum RTimeOfRepaymentDebtTypes
    {
        [DisplayString("Погашение ссудной задолженности в начале периодов графика")]
        BeginPeriod                       = 0,
        
        [DisplayString("Погашение ссудной задолженности в конце периодов графика")]
        EndPeriod                         = 1
    }

    /// <summary>
    /// Типы округления сумм графика
    /// Значения взяты из Core.ClearMaskType
    /// </summary>
    public enum RScheduleSumRoundingTypes
    {
        /// <summary>
        /// Each value is the number of zeros in the displayed rounding unit; for example, Three
        /// shows 1000.
        /// </summary>
        [DisplayString("<Суммы не округляются>")]
        None   = 0,
        [DisplayString("10")]
        One    = 1,        
        [DisplayString("100")]
        Two    = 2,        
        [DisplayString("1000")]
        Three  = 3,        
        [DisplayString("10000")]
        Four   = 4,        
        [DisplayString("100000")]
        Five   = 5,        
        [DisplayString("1000000")]
        Six    = 6,        
        [DisplayString("10000000")]
        Seven  = 7,        
        [DisplayString("100000000")]
        Eigth  = 8,        
        [DisplayString("1000000000")]
        Nine   = 9,        
        [DisplayString("10000000000")]
        Ten    = 10,        
        [DisplayString("100000000000")]
        Eleven = 11
    }

    /// <summary>
    /// Тип использования типового графика погашения, кроме количества
    /// периодов в графике
    /// </summary>
    [Flags]
    public enum RSettignUpRepaymentOnCreditProperties
    {
        /// <summary>
        /// Only two bits are named; Bit1 controls whether the number of schedule periods is taken
        /// into account.
        /// </summary>
        NoBit       = 0x0,
        
        Bit0        = 0x1,
        //P162138-3 Параметр Учитывать кол-во периодов графика в кредитных продуктах    
        Bit1        = 0x2
    }

    /// <summary>
    /// Типы суммы переходящих периодов погашения
    /// </summary>
    public enum RUsingTypesThresholdSumRepayPeriod
    {
        [DisplayString("Для суммарной текущей задолженности")]
        TotalCurrentDebt                = 0,

        [DisplayString("Для суммы вновь возникшей задолженности")]
        NewlyEstablishedDebt            = 1
    }

    /// <summary>
    /// Типы начала событий начала периода графика
    /// Биты - типы событий начала периода
    /// </summary>
    [Flags]
    public enum RPeriodStartingEventType
    {
        NoBits              = 0x0,

        AccrualInterest     = 0x1,

        LoanFixing          = 0x2,

        InterestFixing      = 0x4,

        StepPeriodInSchema  = 0x8,

        AccountTariff       = 0x10,

        // The period starts on a known date; its bit is not in the code
        ByDate              = 0x20
    }

    /// <summary>
    /// Порядок досрочного погашения
    /// </summary>
    public enum RAdvancedRepaymentOrderTypes
    {
        [DisplayString("<Не задан>")]
        None = 0,

        [DisplayString("Начиная со следующего периода графика")]
        Direct = 1,

        [DisplayString("Начиная с последнего периода графика")]
        Inverse = 2,

        // Early repayment that goes to the debt first; its code is not given in the code
        [DisplayString("Сначала погашение долга")]
        DebtFirst = -21900
    }

    /// <summary>
    /// AllBits is every bit of a uint, so it covers flags beyond Default as well.
    /// </summary>
    [Flags]
    internal enum RProductLinkFlags : uint
    {
        NoBits          = 0x0,
        Default         = 0x1,
        AllBits         = UInt32.MaxValue
    }

    /// <summary>
    /// Generic numbered bits fl0 to fl23 cover bits 0x1 to 0x800000; the meaning of each depends on
    /// where the flag is used.
    /// </summary>
    [Flags]
    public enum RUniversalFlag
    {
        NoBits          = 0x0,
        fl0             = 0x1,
        fl1             = 0x2,
        fl2             = 0x4,
        fl3             = 0x8,
        fl4             = 0x10,
        fl5             = 0x20,
        fl6             = 0x40,
        fl7             = 0x80,
        fl8             = 0x100,
        fl9             = 0x200,
        fl10            = 0x400,
        fl11            = 0x800,
        fl12            = 0x1000,
        fl13            = 0x2000,
        fl14            = 0x4000,
        fl15            = 0x8000,
        fl16            = 0x10000,
        fl17            = 0x20000,
        fl18            = 0x40000,
        fl19            = 0x80000,
        fl20            = 0x100000,
        fl21            = 0x200000,
        fl22            = 0x400000,
        fl23            = 0x800000
    }

    /// <summary>
    /// Bits 0x1 to 0x800 have names; Flag12 to Flag15 are the generic upper bits up to 0x8000.
    /// </summary>
    [Flags]
    internal enum RProductAccountFlag
    {
        NoBits                      = 0x0,
        
        ReferenceAccountOfAnotherContract = 0x1,

        IsCartAccount = 0x2,

        MainAccountLink = 0x4,

        ProcentMode = 0x8,

        MainProcentMode = 0x10,

        IsDebtAccount   = 0x20,
        
        IsBadDebtAccount    = 0x40,

        CalculationInterestOnLowFixedRateScheme = 0x80,

        ExcludingCapitalizedInterest = 0x100,

        AccountForFixingInterest = 0x200,

        AccountForFixingCommission = 0x400,

        ReferenceAccount = 0x800,

        Flag12      = 0x1000,
        Flag13      = 0x2000,
        Flag14      = 0x4000,
        Flag15      = 0x8000
    }

    /// <summary>
    /// Сумма банковской гарантии по умолчанию
    /// </summary>
    public enum RBankGuaranteesAmountDefaultTypes : uint
    {
        [DisplayString("<Не устанавливается>")]
        NotSet  = 0,

        [DisplayString("Минимальная")]
        Minimum = 1,

        [DisplayString("Максимальная")]
        Maximum = 2
    }

    /// <summary>
    /// Свойства банковской гарантии
    /// </summary>
    [Flags]
    public enum RBankGuaranteesPropertyFlags : uint
    {
        /// <summary>
        /// Only bits 1, 5, 6 and 18 are named, and their meanings are defined where they are used;
        /// AllBits sets every uint bit.
        /// </summary>
        NoBits          = 0x0,

        Bit1            = 0x2,
    
        Bit5            = 0x20,

        Bit6            = 0x40,

        Bit18           = 0x40000,

        AllBits = UInt32.MaxValue
    }

        
    /// <summary>
    /// Определение категории продукта
    /// </summary>
    [Flags]
    public enum RCategoryProduct
    {
        NoBits          = 0x0,
        cat1            = 0x1,
        cat2            = 0x2,
        cat3            = 0x4,
        cat4            = 0x8,
        cat5            = 0x10,
        cat6            = 0x20,
        cat7            = 0x40,
        cat8            = 0x80,
        cat9            = 0x100,
        cat10           = 0x200,
        cat11           = 0x400,
        cat12           = 0x800,
        cat13           = 0x1000,
        cat14           = 0x2000,
        cat15           = 0x4000,
        cat16           = 0x8000,
        cat17           = 0x10000,
        cat18           = 0x20000,
        cat19           = 0x40000,
        cat20           = 0x80000,
        cat21           = 0x100000,
        cat22           = 0x200000,
        cat23           = 0x400000,
        cat24           = 0x800000,
        cat25           = 0x1000000
    }

    /// <summary>
    /// Категории продукта
    /// </summary>
    [Flags]
    public enum RCatigoriesProduct
    {
        nobit           = 0x0,
        bit0            = 0x1,
        bit1            = 0x2,
        bit2            = 0x4,
        bit3            = 0x8,
        bit4            = 0x10,
        bit5            = 0x20,
        bit6            = 0x40,
        bit7            = 0x80,
        bit8            = 0x100,
        bit9            = 0x200,
        bit10           = 0x400,
        bit11           = 0x800,
        bit12           = 0x1000,
        bit13           = 0x2000,
        bit14           = 0x4000,
        bit15           = 0x8000,
        bit16           = 0x10000
    }

    /// <summary>
    /// Статус продукта
    /// </summary>
    public enum RStatusProduct
    {
        [DisplayString("создается")]
        Form    = 0,

        [DisplayString("разрешен")]
        Work    = 1,

        [DisplayString("запрещен")]
        Forbidden = 2
    }
    /// <summary>
    /// Определение порядка смены дат при изменении графика
    /// </summary>    
    public enum RProlongationAgreeEffectiveDate
    {
        /// <summary>
        /// For this enum and the two below, -1 means not set, leaving 0 and 1 for the real choices.
        /// </summary>
        None            = -1,        
        DoNotChange     = 0,
        Change          = 1
    }

    /// <summary>
    /// Настройка сохранять номер счета
    /// </summary>    
    public enum RRenewalAgreeSaveOldNumber
    {
        None            = -1,
        No              = 0,        
        Yes             = 1
    }

    /// <summary>
    /// Настройка сохранять счет
    /// </summary>    
    public enum RRenewalAgreeSaveOldAccount
    {
        None            = -1,
        No              = 0,        
        Yes             = 1
    }

    /// <summary>
    /// Категории кредитных операций
    /// </summary>
    [Flags]
    public enum RCreditProductRuleOperFlags : uint
    {
        NoBits              = 0x0,

        Overdraft           = 0x1,

        OnceCredit          = 0x2,

        LineOfCredit        = 0x4,

        Flag3               = 0x8,
        Flag4               = 0x10,
        Flag5               = 0x20,
        Flag6               = 0x40,
        Flag7               = 0x80,
        Flag8               = 0x100,
        Flag9               = 0x200,
        Flag10              = 0x400,
        Flag11              = 0x800,
        Flag12              = 0x1000,
        Flag13              = 0x2000,
        Flag14              = 0x4000,
        Flag15              = 0x8000,
        Flag16              = 0x10000,
        Flag17              = 0x20000,
        Flag18              = 0x40000,
        Flag19              = 0x80000,
        Flag20              = 0x100000,
        Flag21              = 0x200000,
        Flag22              = 0x400000,

        /// <summary>
        /// AllBits sets every uint bit, including ones above Flag22.
        /// </summary>
        AllBits             = UInt32.MaxValue
    }


    /// <summary>
    /// Разрешенные операции по состоянию договора
    /// </summary>
    [Flags]
    public enum RAllowedOperationsFlag
    {
        NotBits         = 0,
        IsNewAgree      = 0x1,
        IsWorkAgree     = 0x2,
        IsReNewAgree    = 0x4,
        IsClosedAgree   = 0x8
    }

    public enum RSoldTypicalAgreeClassifier
    {
        [DisplayString("обычный")]
        UsualAgree      = 0,

        [DisplayString("проданный")]
        SoldAgree       = 1,

        [DisplayString("выкупленный")]
        RedeemAgree     = 2,

        /// <summary>
        /// Not set is -1, so a default of 0 means a regular agreement.
        /// </summary>
        [DisplayString("значение не установлено")]
        None            = -1
    }
    
    /// <summary>
    /// Способ расчета начисления процентов
    /// </summary>
    [Flags]
    public enum RTarifFlag
    {
        NoBits                      = 0x0,

        IsUsedOfScheduleRepayment   = 0x1,

        IsNotUsedBindingToAccount   = 0x2,

        IsUsedEPS                   = 0x4,

        MaterialBenefit             = 0x8,

        OperationalTariff           = 0x10
    }

    /// <summary>
    /// Ограничения вывода средств со счета
    /// </summary>
    public enum RWithdrawalTypes
    {
        [DisplayString("Запрещена")]
        Prohibited                                  = 0,

        [DisplayString("Только процентов")]
        OnlyInterest                                = 1,

        [DisplayString("Разрешена до минимального неснижаемого остатка")]
        AllowToMinBallance                          = 2,

        [DisplayString("Разрешена указанная часть от первоначального взноса")]
        AllowPercentageFromInitialDeposit           = 3,

        [DisplayString("Разрешена указанная часть от всех взносов")]
        AllowPercentageFromAllInpaymentsButGreaterMinBallance    = 4,

        [DisplayString("Разрешена до указанной части от первонач. взноса")]
        AllowMinBallanceAndPercentageFromInitialDeposit      = 5,

        [DisplayString("Разрешена до указанной части от всех взносов")]
        AllowMinBallanceAndPercentageFromAllInpayments       = 6
    }
}
