using System;

namespace QUARATOR.Business.Financial
{
    [Flags]
    enum RAccountPropertiesFlags : uint
    {
        /// <summary>
        /// NoBits and AllBits are the empty and full masks. AllBits sets all 32 bits, including the
        /// unnamed high ones.
        /// </summary>
        NoBits = 0,

        /// <summary>
        /// Счет влияет на контроль величины лимита по банковской карте
        ///   (аналит. при мес.отчетности BC1) / 0
        /// </summary>
        IsAffectsCardsLimit = 1,

        /// <summary>
        /// Активный
        ///   (аналит. при мес.отчетности ВК1) / 1
        /// </summary>
        IsActiv = 2,

        /// <summary>
        /// Пассивный
        ///   (аналит. при мес.отчетности ВК1) / 1
        /// </summary>
        IsPassiv = 4,

        /// <summary>
        /// Активно-пассивный (остаток продавать и покупать)
        ///  (аналит. при мес.отчетности БК1) / 0
        /// </summary>
        IsAccountBalance = 8,

        /// <summary>
        /// Режим доступа
        ///   0 - по счету разрешено сальдирование (только проверка по допустимым знакам остатка при проводках и сальдо на конец д.)
        ///   1 - сальдирование не разрешено
        /// По умолчанию в каждом конкретном случае задается
        /// Свойство счета 
        /// Признак / 1
        /// </summary>
        NotValidateResidues = 16,

        /// <summary>
        /// Режим доступа
        /// 0 - результирующий остаток не связывается с внебалансовым аналитом, вести протокол предоставления доступа
        ///     Протокол ведется.
        /// 1 - результирующий остаток связывается с внебалансовым аналитом
        ///
        /// Свойство счета, запрет сальдирования по выбранному счету при работе со счетами клиента 
        ///
        /// Счета с данными свойствами внутри кредитных досье можно сальдировать между собой, 
        /// но не разрешено сальдирование во внутреннем документе
        ///  / 0
        /// </summary>
        NotKeepRecords = 32,

        /// <summary>
        /// Счет может быть использован только для технологических целей. 
        /// Свойство счета
        /// Признак / 0
        /// </summary>
        IsTechnological = 64,

        /// <summary>
        /// Типизация резиденства контрагента
        /// Счет только для резидентов валютного контроля
        /// </summary>
        OnlyForResident = 128,

        /// <summary>
        /// Счет только для нерезидентов валютного контроля
        /// </summary>
        OnlyForNotResident = 256,

        /// <summary>
        /// Счет задолженности по ссуде.
        /// </summary>
        LoanDebtAccount = 512,

        /// <summary>
        /// Счет просроченной задолженности, в том числе просроченный счет неоплаченных процентов.
        /// </summary>
        OverdueLoanDebtAccount = 1024,

        /// <summary>
        /// Кассовый счет
        /// </summary>
        CashAccount = 2048,

        /// <summary>
        /// Для счета установлены ограничения
        /// </summary>
        AccountRestrictionExists = 4096,

        /// <summary>
        /// Да - контроль шаблона при вводе ЛС, но без проверки типов объектов, нет контроля 
        /// </summary>
        AccountCheck_bit13 = 8192,

        /// <summary>
        /// Нет - проверка при вводе ЛС, но без проверки типов объектов, есть контроль
        /// 
        /// 1 Да - контроль шаблона при вводе ЛС, с проверкой типов объектов, есть контроль   
        /// 11  Аналогично, но в общем интерфейсе пользователя не доступен
        /// 0   Нет - проверка при вводе ЛС, с проверкой типов объектов, нет контроля
        /// 00  Аналогично, но в общем интерфейсе пользователя не доступен  
        /// 
        /// Для счетов электронного банкинга пункт не заполняется
        /// </summary>
        AccountCheck_bit14 = 16384,

        /// <summary>
        /// These four consecutive bits (15–18) seem to form a multi-bit field rather than
        /// independent flags; compare them as a group under a combined mask.
        /// </summary>
        AccountType_bit1 = 32768,
        AccountType_bit2 = 65536,
        AccountType_bit3 = 131072,
        AccountType_bit4 = 262144,

        /// <summary>
        /// uint.MaxValue equals 0xFFFFFFFF, so testing against AllBits with HasFlag only succeeds
        /// when every bit is set.
        /// </summary>
        AllBits = uint.MaxValue,
    }
}
