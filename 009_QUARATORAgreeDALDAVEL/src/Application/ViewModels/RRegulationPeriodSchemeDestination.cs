/*
 * Lists the destinations a regulation period scheme can serve. Because the enum is marked Flags,
 * members combine bitwise, so accrual (Bit0) plus debt fixation (Bit2) gives 5.
 */
using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    [Flags]
    public enum RRegulationPeriodSchemeDestination
    {
        /// <summary>
        /// Zero means no destination and, unlike the other members, carries NoDisplay.
        /// </summary>
        [NoDisplay]
        NoBits = 0,
        [DisplayString("Начисление процентов и тарифов по счетам")]
        Bit0 = 1,
        [DisplayString("Уплата процентов и тарифов по счетам")]
        Bit1 = 2,
        [DisplayString("Фиксация и погашение ссудной задолженности")]
        Bit2 = 4,
        [DisplayString("Фиксация и погашение процентов и тарифов")]
        Bit3 = 8,
        [DisplayString("Проверка условий льготного (беспроцентного) периода кредитования")]
        Bit4 = 16,
    }
}
