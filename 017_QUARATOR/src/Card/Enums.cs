using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card
{
    /// <summary>
    /// Ограничения на совершения операции
    /// </summary>
    [Flags]
    public enum RCardBlockFlags
    {
        /// <summary>
        /// Zero is the value with no bit set, and it is also what an unassigned field of this type
        /// holds. Enum.HasFlag(Empty) returns true for every value, so check for "no flags" by
        /// comparing with Empty, not with HasFlag.
        /// </summary>
        Empty = 0,
        
        /// <summary>
        /// Стандарт авторизации (либо разрешаем либо запрещает ВСЕ !!!)
        /// </summary>
        Standart = 1,          
    }
}

namespace QUARATOR.Card.Model.Implementation
{
    /// <summary>
    /// Перечисление возможных запретов на регион моделей платежных карт визначення можливих заборон
    /// </summary>
    /// <remarks>Заборони, які обробляються в процесі авторизації</remarks>
    internal enum CardRestrictionRegionFlags
    {
        /// <summary>
        /// Дозволяється оформлення карт Е-сommerce (Таблиця P171 - маски BIN)
        /// </summary>
        b0 = 1,

        /// <summary>
        /// Дозволяється оформлення карт проти рахунку (картки не для власного користування) (Таблиця P172 - маски BIN))
        /// </summary>
        b1 = 2,

        /// <summary>
        /// Дозволяється оформлення карт під зарплатний проект (картки використовуються як зарплатні) (Таблиця Р177 - зарплатні проєкти)
        /// </summary>
        b2 = 4,

        /// <summary>
        /// Дозволяється надання в користування карт Inter в стондарті ЕМV «Окремий платіж» (Таблиця Р173 Флаг в МПС)
        /// </summary>
        b4 = 0x10,

        /// <summary>
        /// Дозволяється повторне оформлення карт випуcку, заблокованих зі статусом «Анульований по причині - інше» (Таблиця P175 - регіон полів статусів випуску карт та Р176 - регіон полів статусів листів )
        /// </summary>
        b5 = 0x20,

        /// <summary>
        /// Дозволяється повторну реєстрацію в процессінговій системі D-Ka вже раніше анульованої карти випуску з кодом анулювання «Помилка, дублювання»
        /// </summary>
        b6 = 0x40,

        /// <summary>
        /// Дозволяется оформление карт cо статусным признаком «Сотрудник банка» (Таблица Р178 - статусные признаки)
        /// </summary>
        b8 = 0x100,

        /// <summary>
        /// Запрет на выпуск карты вручную, если в ряду побитовых запретов есть этот бит
        /// </summary>
        /// <remarks>
        /// Если не включен, то выпуск карт вручную не разрешен. Заборона на видачі картки, якщо на рівні побітових заборон присутній цей біт
        /// </remarks>
        b9 = 0x200,

        /// <summary>
        /// Обязательное указание неробходимости перевыпуска текущей карты (контролируется при ручном выпуске) Обов’язкове вказання необхідності переоформлення поточної картки (контролюється при видачі вручну)
        /// </summary>
        /// <remarks>Если не включен, то признак перевыпуска не обязателен</remarks>
        b10 = 0x400,

        /// <summary>
        /// Признак того, что карта выпускается на имя Физического лица (ФЛ) указанного в кодированном приложении листа
        /// </summary>
        /// <remarks>Признак того, що картка видається на ім’я Фізичної особи (ФО) (див. кодуюче додаток листа)</remarks>
        b12 = 0x1000,

        /// <summary>
        /// Признак того, что карта выпускается под корпоративным проектом с лимитами на пользователя карты. 
        /// Признак того, что карта является "full count" (карта с полным этиражом (в том числе BasicCard)
        /// Признак того, что карта выпускается с кодом доступа. (стабльное управление - лимиты, группы торговых точек, и др - должен присутствовать UID BaseCardNumber)
        /// Ознака того, що картка видається під корпоративним проєктом з лімітами на користувача картки.
        /// Ознака того, що картка видається з кодом доступу. (стабільне керування - ліміти, групування торгових точок, і т.д. - повинен присутствувати UID BaseCardNumber)
        /// Ознака того, що картка випуcкається з повним лічильником (в тому числі BasicCard)
        /// </summary>
        /// <remarks>0-нет, 1-есть</remarks>
        b13 = 0x2000,

        /// <summary>
        /// Признак того, что карта выпускается на альтернативный материал (холограмма, СИМО, пластина Magnetic stripe,паперовий носій)
        /// Признак того, что карта выпускается на альтернативный материал (пластина с полосой, без холограммы); с использованием штрихкодирования; а так же ручного выпуска.
        /// Признак того, что карта выпускается под корпоративным проектом частичным, т.е. форма: + 55.56.**
        /// </summary>
        /// <remarks>RCard.FlagCardRestrictionRegion_b14</remarks>
        b14 = 0x4000,
    }

    /// <summary>
    /// No member has an explicit number, so the values follow declaration order: NoneEmbossing = 0,
    /// ShortName = 1, FullName = 2. Reordering or inserting members changes the number behind any
    /// stored or transferred value, so add new members at the end only.
    /// </summary>
    public enum EmbossingNameAlgorithms
    {
        /// <summary>
        /// As the zero member, this is also the value of an uninitialized field, so a field never
        /// set reads as "Нет".
        /// </summary>
        [DisplayString("Нет")]
        NoneEmbossing,

        /// <summary>
        /// Для МПС VISA и Maestro:<br/>
        /// Если длина фамилии не превышает длину строки для эмбоссирования, то в строке для эмбоссирования выдавливается кодированная запись, состоящая из текста:<br/>
        /// Имя клиента - начиная с первого символа;<br/>
        /// Фамилия клиента - начиная с первого символа;<br/>
        /// </summary>
        [DisplayString("Сокращено")]
        ShortName,

        /// <summary>
        /// Для МПС МастерКард:<br/>
        /// Если длина фамилии не превышает длину строки для эмбоссирования, то в строке для эмбоссирования выдавливается кодированная запись, состоящая из текста:<br/>
        /// Имя клиента - начиная с первого символа;<br/>
        /// Фамилия клиента - начиная с первого символа;<br/>
        /// Частная компания - только если в анкете вводилась информация о компании клиента.<b/>
        /// </summary>
        [DisplayString("Полное")]
        FullName
    }

    /// <summary>
    /// Ограничения по алфавитам
    /// </summary>
    public enum EmbossingNameLanguageBans : uint
    {
        /// <summary>
        /// Нет запретов
        /// </summary>
        [DisplayString("<Без ограничений>")]
        None = 0,

        /// <summary>
        /// Запретить ввод русских символов
        /// </summary>
        [DisplayString("Запретить ввод русских символов")]
        NoRussian = 1,

        /// <summary>
        /// Запретить ввод английиских символов
        /// </summary>
        [DisplayString("Запретить ввод английиских символов")]
        NoEnglish = 2,
    }

    /// <summary>
    /// Формат карты
    /// </summary>
    [Flags]
    public enum RCardRangeKindOFCards : uint
    {
        None = 0,

        /// <summary>
        /// Магнитная
        /// </summary>
        [DisplayString("Магнитная")]
        Magnetic = 1,

        /// <summary>
        /// Дебетово-кошельковая
        /// </summary>
        [DisplayString("Дебетово-кошельк.")]
        Smart = 2,

        /// <summary>
        /// Кошелек
        /// </summary>
        [DisplayString("Кошелек")]
        SmartMagnetic = 4,

        /// <summary>
        /// Виртуальная
        /// </summary>
        [DisplayString("Виртуальная")]
        Virtual = 8
    }

    /// <summary>
    /// Источник или тип транзакции
    /// </summary>
    public enum RCardStatusCodeInsertionReasons
    {
        /// <summary>
        /// Zero is reserved for a reason that was never set. ISSUER and SYS_ISSUER have no explicit
        /// numbers and take 2 and 3 from CH_ISSUER = 1, so a member inserted before them would
        /// shift both. The personalization codes are fixed from 11, which leaves 4 to 10 free.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Коден выпускающего. Идет обэератор, смена статуса в кодене выпускающего.<br/>Вручную, оператор изменил статус через ПУ Аспект
        /// </summary>
        CH_ISSUER = 1,

        /// <summary>
        /// Модуль Коден выпускающего.<br/>Автоматическая смена статуса по таймауту. Срабатывает процесс обновления модели карты.
        /// </summary>
        ISSUER,

        /// <summary>
        /// Системные.<br/>CARDS.PROC_UNISSUED_BPCS(ONLY BPCS). <br/>Смена статусов по посленему успешному входящему сообщению
        /// </summary>
        SYS_ISSUER,

        /// <summary>
        /// ?Кодена персонализации.<br/>Смена статуса при последней успешной отработке сообщений
        /// </summary>
        CH_CA = 11,

        /// <summary>
        /// ?Кодена персонализации.<br/>Смена статуса при закрытии транзакции.<br/>Модуль выдачи готовых карт и таймауты.
        /// </summary>
        CA = 12,

        /// <summary>
        /// ?Кодена персонализации.<br/>Невостребованные карты.<br/>Модуль Таймаут невостребованных карт.
        /// </summary>
        CA_UNISSUED = 13,

        /// <summary>
        /// ?Кодена персонализации.<br/>Смена статуса в ручном режиме. На каком этапе достпуна никто незнает.
        /// </summary>
        CA_CVV2 = 14,
    }

    /// <summary>
    /// Поля отбивки о совершении платежа P042
    /// </summary>
    /// <remarks>Поля возвращаются, если выпущенная карта авторизирована Visa.</remarks>
    [Flags]
    public enum RFinAuthorisationFlags : uint
    {
        /// <summary>
        /// No field is returned
        /// </summary>
        None = 0,

        /// <summary>
        /// Тип операции [Операция] (P003)
        /// </summary>
        [DisplayString("Тип операции (P003)")]
        OperationType = 1,

        /// <summary>
        /// Категория фирмы [Краткое опис. операции] (P026)
        /// </summary>
        [DisplayString("Категория фирмы (P026)")]
        FirmCategory = 2,

        /// <summary>
        /// Дата операции [Дата/время] (P012)
        /// </summary>
        [DisplayString("Дата операции (P012)")]
        OperationDate = 4,

        /// <summary>
        /// Идентификация терминала [Код мерчанта] (P041)
        /// </summary>
        [DisplayString("Код терминала (P041)")]
        TerminalCode = 16,

        /// <summary>
        /// Трассировочный номер [Ссылочный номер документа] (P037)
        /// </summary>
        [DisplayString("Ссылочный номер операции (P037)")]
        RetrievalRefNum = 32,

        /// <summary>
        /// Наименование и местоположение вендора/терминала [CARD_ACCEPTOR_NAME] (P043)
        /// </summary>
        [DisplayString("Наименование пункта обслуживания (P043)")]
        ServiceDepartmentName = 64,
    }

    /// <summary>
    /// Типы чарджбэков МПС Visa
    /// </summary>
    public enum ReasonMessageType
    {
        /// <summary>
        /// Only the first member has an explicit number; the rest count up from it, from Reversal =
        /// 2 to Adjustment = 9. No member is zero, so a field of this type that was never assigned
        /// holds 0, which has no name and no caption.
        /// </summary>
        [DisplayString("Возврат платежа (ChargeBack)")]
        ChargeBack = 1,

        /// <summary>
        /// Reversal takes 2 from ChargeBack = 1; every later member depends on this position.
        /// </summary>
        [DisplayString("Отмена (Reversal)")]
        Reversal,

        [DisplayString("Повторное представление (Reresentment)")]
        Representment,

        [DisplayString("Взаимная выплата (FeeCollection)")]
        FeeCollection,

        [DisplayString("Запрос копии (RetrievalRequest)")]
        RetrievalRequest,

        [DisplayString("Представление на отказ (PostReject)")]
        PostReject,

        /// <summary>
        /// RetrievalRequestResponce takes 7 by position. Moving it, or inserting before it, changes
        /// the number it is stored under.
        /// </summary>
        [DisplayString("Ответ на запрос копии' (RetrievalRequestResponce)")]
        RetrievalRequestResponce,

        [DisplayString("Уведомления о мошенничестве (Fraud)")]
        Fraud,

        /// <summary>
        /// Adjustment is last with 9; new types belong after it so that the existing values stay
        /// the same.
        /// </summary>
        [DisplayString("Урегулирование (Adjustment)")]
        Adjustment,
    }
}
