using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// One rate step of an interest scheme; each amount exists both as a plain Decimal and as an
    /// ISum carrying the currency.
    /// </summary>
    public interface IRatePercent : IBaseObject
    {
        DateTime StartDate { get; set; }
        Decimal ThresholdPeriod { get; set; }
        Decimal ConstantSum { get; set; }
        ISum ConstantSumS { get; set; }
        DateTime AlterationDate { get; set; }                               // Дата изменения срока действия
        Decimal MinDurationAgr { get; set; }                                // Минимальная продолжительность
        Decimal MinSumAgr { get; set; }                                     // Минимальная сумма
        ISum MinSumAgrS { get; set; }                                       // Минимальная сумма
        Decimal MaxTime { get; set; }                                       // Макс. Время
        Decimal MaxDays { get; set; }                                       // Максимальное кол-во дней (в месяцах)
        Decimal MaxSum { get; set; }                                        // Грлобальная максимальная сумма
        ISum MaxSumS { get; set; }                                          // Без проверки курсов
        Decimal MaxRest { get; set; }                                       // Максимальный остаток по вкладу
        ISum MaxRestS { get; set; }                                         // Без проверки курсов
        DateTime? EndDate { get; set; }                                     // Дата окончания
        Decimal EmployerID { get; set; }                                    // Номер клиента, являющегося работодателем
        Int32 AccountType { get; set; }                                     // Тип счета по вкладу (0 – Вкладной, 1 – Кредитный)
        String Comment { get; set; }
        Int32 FlagSum { get; set; }                                         // Производить начисление на часть вклада, сумма которой меньше порогового значения (0 – НЕТ, 1 – ДА)
        Decimal MinPeriodAccrual { get; set; }                              // Мин.период для начисления процентов (количество дней)
        Decimal MinMultiplePeriodAccrual { get; set; }                      // Кратность минимального периода для начисления процентов (количество дней)
        /// <summary>
        /// Rate is a plain annual percentage, so 15 means fifteen percent a year, not 0.15.
        /// </summary>
        Decimal Rate { get; set; }                                          // Ставка дохода (процентов годовых) ставка: для "15"
        Decimal AddRate { get; set; }
        Decimal RateId { get; set; }
        Decimal ThresholdSum { get; set; }
        ISum ThresholdSumS { get; set; }
        Decimal SchemaCode { get; set; }
        IShema Schema { get; set; } 
    }
}
