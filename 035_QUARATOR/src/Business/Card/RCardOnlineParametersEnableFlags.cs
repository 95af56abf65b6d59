/*
 * Bit flags marking which groups of online card parameters are enabled, each with a display label
 * such as area of circulation, operation type, conversion, PIN requirement, limit calculation
 * method, non-withdrawable balance, activity limits or PIN tries. Values are distinct powers of
 * two from 1 to 32768, so groups combine with bitwise OR and are tested with a mask.
 */
using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// With Flags, ToString lists combined names: PIN | LA is 64 + 2048 = 2112 and prints as "PIN,
    /// LA", and (value &amp; PIN) != 0 tests the PIN group. No member equals zero, so an empty set
    /// prints as 0.
    /// </summary>
    [Flags]
    public enum RCardOnlineParametersEnableFlags
    {
        /// <summary>
        /// 1
        /// </summary>
        [DisplayString("Область хождения")]
        OH = 1,

        /// <summary>
        /// 2
        /// </summary>
        [DisplayString("Тип операции")]
        TO = 2,

        /// <summary>
        /// 4
        /// </summary>
        [DisplayString("Способ обслуживания")]
        SO = 4,

        /// <summary>
        /// 8
        /// </summary>
        [DisplayString("Конвертация")]
        KO = 8,

        /// <summary>
        /// 16
        /// </summary>
        [DisplayString("Разрешенные операции по региональности и валютам")]
        RO = 16,

        /// <summary>
        /// 32
        /// </summary>
        [DisplayString("Условия совершения операций в пункте обслуживания")]
        UO = 32,

        /// <summary>
        /// 64
        /// </summary>
        [DisplayString("Требование задания пинкода")]
        PIN = 64,

        /// <summary>
        /// 128
        /// </summary>
        [DisplayString("Метод расчета лимита")]
        COTB = 128,

        /// <summary>
        /// 256
        /// </summary>
        [DisplayString("Неснимаемый остаток")]
        OVDL = 256,

        /// <summary>
        /// 512
        /// </summary>
        [DisplayString("Дополнительный процент")]
        RSVB = 512,
        /// <summary>
        /// 1024
        /// </summary>
        [DisplayString("Условие действия неснимаемого остатка")]
        OVDLCondition = 1024,

        /// <summary>
        /// 2048
        /// </summary>
        [DisplayString("Лимиты активности")]
        LA = 2048,

        /// <summary>
        /// 4096
        /// </summary>
        [DisplayString("Секретные параметры")]
        IDENT = 4096,

        /// <summary>
        /// 8192
        /// </summary>
        [DisplayString("Запрет моментального пополнения")]
        IR = 8192,

        /// <summary>
        /// 16384
        /// </summary>
        [DisplayString("Количество попыток ввода ПИН")]
        PinTries = 16384,

        /// <summary>
        /// 32768
        /// </summary>
        [DisplayString("Статус смещения ПИН")]
        PinOffsetStatus = 32768

    }
}
