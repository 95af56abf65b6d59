/*
 * Gives numeric codes to named system settings and references, most of them paired with a Russian
 * caption through the DisplayString attribute imported from QUARATOR.ViewModel.Core. The enum is
 * int-backed, and its members are declared in no numeric order. A member is therefore identified
 * by its value alone, and a new member needs a number checked against the whole list. Non-negative
 * codes carry captions, while the negative codes and the four alias names carry none. The aliases
 * reuse another member's value, so turning such a value back into a name may give either spelling.
 */
namespace QUARATOR.Business.TypeManager {
    using QUARATOR.ViewModel.Core;
    
    
    /// <summary>
    /// Without a Flags attribute, the members are single codes, not bits to combine. Any int can
    /// still be cast in: (AttributeSystemName)203 is a legal value, but no member has 203.
    /// Enum.IsDefined therefore returns false for it, and ToString yields the digits "203".
    /// </summary>
    public enum AttributeSystemName {
        
        /// <summary>
        /// Zero is also default(AttributeSystemName). A field or array element of this type that
        /// was never assigned compares equal to None, and to its aliases Nothing and Empty.
        /// </summary>
        [DisplayString("<Нет>")]
        None = 0,
        
        /// <summary>
        /// CONTROL_EMID is 30 even though it comes right after None. From here on the list follows
        /// neither numeric nor strictly alphabetical order, so moving lines changes no value while
        /// renumbering a member does.
        /// </summary>
        [DisplayString("Сотрудник, проконтролировавший открытие счета")]
        CONTROL_EMID = 30,
        
        /// <summary>
        /// The three CUR_ codes are declared as MAX, OTHER, SOURCE, with values 10, 11, 9, so their
        /// numeric order is SOURCE, MAX, OTHER. Code that keys on them must use the member, not its
        /// position.
        /// </summary>
        [DisplayString("Максимальный объем поступлений")]
        CUR_MAX = 10,
        
        [DisplayString("Иные сведения")]
        CUR_OTHER = 11,
        
        [DisplayString("Предполагаемый источник поступления валюты")]
        CUR_SOURCE = 9,
        
        [DisplayString("Пункт договора о безакцептном списании средств")]
        DOG_PP = 34,
        
        [DisplayString("Право досрочного закрытия лимита банком")]
        DOSR_ZAKR = 47,
        
        [DisplayString("Ответственное лицо для доверенностей")]
        DOV_OTV = 25,
        
        [DisplayString("Карты Агентов Нордлайн-банка")]
        EF_AGENTCARD = 36,
        
        [DisplayString("Номер телефона сотрудника")]
        EMPLOYEE_TEL = 155,
        
        /// <summary>
        /// The seven ICHP_ members fill codes 12 through 18 with no gap, and each caption begins
        /// with the same "ИЧП:" prefix. Declared alphabetically, they read 17, 13, 12, 18, 15, 16,
        /// 14.
        /// </summary>
        [DisplayString("ИЧП: Срок действия свидетельства")]
        ICHP_LONG = 17,
        
        [DisplayString("ИЧП: Номер свидетельства")]
        ICHP_NUM = 13,
        
        [DisplayString("ИЧП: Сведения о свидетельстве")]
        ICHP_SVED = 12,
        
        [DisplayString("ИЧП: Вид деятельности")]
        ICHP_VID = 18,
        
        [DisplayString("ИЧП: Когда выдано свидетельство")]
        ICHP_WHEN = 15,
        
        [DisplayString("ИЧП: Где выдано свидетельство")]
        ICHP_WHERE = 16,
        
        [DisplayString("ИЧП: Кто выдал свидетельство")]
        ICHP_WHO = 14,
        
        [DisplayString("Ответственное лицо для договоров")]
        INF_OTV = 1,
        
        /// <summary>
        /// INITIALINSTALMENT_CURC, _PLCN and _SUMM hold 152, 154 and 153. The 153 belongs to the
        /// sum declared below, not to the prolongation number between them.
        /// </summary>
        [DisplayString("Валюта первоначального взноса")]
        INITIALINSTALMENT_CURC = 152,
        
        [DisplayString("Номер пролонгации для установки первоначального взноса")]
        INITIALINSTALMENT_PLCN = 154,
        
        [DisplayString("Сумма первоначального взноса")]
        INITIALINSTALMENT_SUMM = 153,
        
        [DisplayString("ИНН")]
        INN = 21,
        
        [DisplayString("Виды деятельности юр лиц для отчета 0409302")]
        JUR_VID_0409302 = 97,
        
        [DisplayString("Список допустимых кодов КБК для получателя коммунальных платежей")]
        KBK_AVAILABLE_LIST = 96,
        
        [DisplayString("Версия загрузки справочника КЛАДР")]
        KLADR_VERSION = 136,
        
        [DisplayString("Коэффициент группы активов")]
        KOEF_GR_AKTIV = 46,
        
        /// <summary>
        /// AGREE_TERMS_LIST at 138 and the negative AgreeTerms near the end are separate values. A
        /// comparison with one never matches the other, although both captions or comments point at
        /// a list of allowed agreement terms.
        /// </summary>
        [DisplayString("Список допустимых сроков договоров по банковскому продукту")]
        AGREE_TERMS_LIST = 138,
        
        [DisplayString("Дата начала действия лицензии для валютных операций")]
        AUTHORITY_BEGIN_DATE = 148,
        
        [DisplayString("Дата окончания действия лицензии для валютных операций")]
        AUTHORITY_END_DATE = 149,

        /// <summary>
        /// AUTHORIZED_BANK at 147 and the two licence dates at 148 and 149 are consecutive codes,
        /// although the flag is declared after the dates.
        /// </summary>
        [DisplayString("Признак уполномоченного банка для валютных операций")]
        AUTHORIZED_BANK = 147,
        
        [DisplayString("Код агента в кодировке ИБС \"Банкир\"")]
        BANKIR_AGENT_CODE = 120,
        
        [DisplayString("Лицензия банка")]
        BANK_LIC = 26,
        
        [DisplayString("АСВ: Идентификатор ликвидируемого банка")]
        DIA_BANK_REF = 22,
        
        /// <summary>
        /// The per-system ..._CNTR_FEATURE members take 187 to 191 and are scattered through the
        /// list by name, with 188 here. The general CNTR_FEATURE is 140, and its description,
        /// CNTR_FEATURE_DESC, is 139.
        /// </summary>
        [DisplayString("Особенности законодательства страны для ПС \"Бегом\"")]
        BEGOM_CNTR_FEATURE = 188,
        
        /// <summary>
        /// The BKI_EI_ members span 106 to 110, 124 to 125 and 160 to 161. A numeric range check
        /// would not capture the group; only the shared name prefix gathers them.
        /// </summary>
        [DisplayString("Номер счета субъекта в старой системе")]
        BKI_EI_ACCOUNT_NUMBER = 124,
        
        [DisplayString("Список значений поля Статус выплат по cчету для БКИ-ЭИ")]
        BKI_EI_ACCOUNT_PAYMENT_STATUS = 161,
        
        [DisplayString("Список значений поля Специальный статус счета БКИ-ЭИ")]
        BKI_EI_ACCOUNT_SPECIAL_STATUS = 160,
        
        [DisplayString("Код субъекта кредитной истории для БКИ ЭИ")]
        BKI_EI_CREDIT_SUBJECT_CODE = 125,
        
        [DisplayString("Типы финансирования по классификации БКИ \"Экспириан-Интерфакс\"")]
        BKI_EI_FINANCE_TYPE = 106,
        
        [DisplayString("Идентификатор группы в рамках обмена с БКИ \"Э-И\"")]
        BKI_EI_GROUP_ID = 109,
        
        [DisplayString("Код подписчика в рамках обмена с БКИ \"Э-И\"")]
        BKI_EI_SUBSCRIBER_CODE = 107,
        
        [DisplayString("Имя подписчика в рамках обмена с БКИ \"Э-И\"")]
        BKI_EI_SUBSCRIBER_NAME = 108,
        
        [DisplayString("Идентификатор пользователя в рамках обмена с БКИ \"Э-И\"")]
        BKI_EI_USER_ID = 110,
        
        [DisplayString("Базовое групповое имя счетов лимита карты, учитывающих требования, не увеличивающие уже имеющуюся задолженность по карточному лимиту")]
        CARD_RESERVE_REQUIREMENTS_ACGN = 162,
        
        [DisplayString("Код клиента в кодировке процессингово центра")]
        CLIENT_PROCESSING_CODE = 104,
        
        [DisplayString("Уровень риска клиента")]
        CLIENT_RISK_LEVEL = 185,
        
        [DisplayString("Особенности законодательства страны")]
        CNTR_FEATURE = 140,
        
        [DisplayString("Расшифровка особенностей законодательства страны")]
        CNTR_FEATURE_DESC = 139,

        [DisplayString("Особенности законодательства страны для ПС \"Contact\"")]
        CONTACT_CNTR_FEATURE = 189,

        [DisplayString("Особенности обслуживания стран в системе CONTACT при выплате перевода")]
        CONTACT_COUNTRY_PAY_FEATURE = 180,

        [DisplayString("Особенности обслуживания стран в системе CONTACT при оформлении перевода")]
        CONTACT_COUNTRY_SEND_FEATURE = 178,

        [DisplayString("Правила валидации платежа по системе Contact")]
        CONTACT_VALIDATION_RULE = 151,
        
        [DisplayString("Виды организаций выкупающих и продающих кредиты")]
        CREDIT_AGREE_SELLER_BUYER_TYPE = 131,

        [DisplayString("Группа целевого назначения ссуды")]
        CREDIT_TARGET_GROUP = 156,
        
        /// <summary>
        /// The caption here repeats the member name as written instead of giving a Russian
        /// description.
        /// </summary>
        [DisplayString("CYBER_ID")]
        CYBER_ID = 150,
        
        /// <summary>
        /// According to their captions, DATESHIFT_INITIAL_INTERVAL (169) and DATESHIFT_MIN_INTERVAL
        /// (168) are counted in repayment periods. The first runs from the agreement's start to the
        /// first payment-date change, and the second lies between successive changes.
        /// </summary>
        [DisplayString("Минимально допустимый интервал в периодах погашения от начала договора до первого изменения даты платежа")]
        DATESHIFT_INITIAL_INTERVAL = 169,
        
        [DisplayString("Минимально допустимый интервал в периодах погашения между последовательными изменениями даты платежа")]
        DATESHIFT_MIN_INTERVAL = 168,

        [DisplayString("Число документов, удостоверяющих личность в заявке")]
        DCTP_COUNT = 43,
        
        [DisplayString("Код адреса рассылки выписок для Diners Club")]
        DINERS_CLUB_ADDRESS = 73,
        
        /// <summary>
        /// According to their captions, EPS (89) and EPS_LOW (90) are an agreement's effective
        /// interest rate, the second taking the grace period into account.
        /// </summary>
        [DisplayString("Эффективная процентная ставка по договору ")]
        EPS = 89,
        
        [DisplayString("Эффективная процентная ставка по договору с учетом льготного периода")]
        EPS_LOW = 90,
        
        [DisplayString("Имя внешней системы")]
        EXTERNAL_SYSTEM_NAME = 128,
        
        [DisplayString("Код карточной программы, проставляемый по умолчанию в сообщения Fee Collection при неопределённом значении поля S01ESH9")]
        FC_DEFAULT_ESH9 = 87,
        
        /// <summary>
        /// According to the caption, the attribute's value is 0 or 1. A 0 means the last period's
        /// sum in an equal-share repayment schedule need not be smaller than the others. The enum
        /// itself only names the code 121 and holds no such value.
        /// </summary>
        [DisplayString("Признак для определения значения суммы последнего периода в графике погашения ссуды равными долями (0/1). 0 - сумма последнего периода не обязана быть меньше остальных.")]
        LAST_IS_LESS = 121,
        
        [DisplayString("Cумма разности процентов за предшествоваший год, расчитанных ранее и полученных в результате пересчёта, проведённого в текущем операционном документе")]
        LASTYEAREXCESSINTEREST = 141,
        
        [DisplayString("Сумма разности материальной выгоды за предшествоваший год, расчитанной ранее и полученной в результате пересчёта, проведённого в текущем операционном документе")]
        LASTYEAREXCESSPROFIT = 142,

        [DisplayString("Особенности приема файлов в разрезе юр. лиц")]
        LEGAL_RECEIVE_FILE_FEATURE = 184,
                
        [DisplayString("Идентификатор связанного продукта")]
        LINK_PRODUCT = 40,
        
        /// <summary>
        /// The six MAXDAYS_ codes run 78 to 83 in pairs by name suffix, increase before decrease:
        /// OPERATOR 78/79, ADMIN 80/81, SYSADMIN 82/83. Declared sorted by name, they read 81, 79,
        /// 83, 80, 78, 82.
        /// </summary>
        [DisplayString("Максимальное количество дней, на которое можно уменьшить дату опердня на рабочем месте системного")]
        MAXDAYS_DECREASE_LOCALOPERDATE_ADMIN = 81,
        
        [DisplayString("Максимальное количество дней, на которое можно уменьшить дату опердня на рабочем месте операциониста")]
        MAXDAYS_DECREASE_LOCALOPERDATE_OPERATOR = 79,
        
        [DisplayString("Максимальное количество дней, на которое можно уменьшить дату опердня на рабочем месте системного администратора")]
        MAXDAYS_DECREASE_LOCALOPERDATE_SYSADMIN = 83,
        
        [DisplayString("Максимальное количество дней, на которое можно увеличить дату опердня на рабочем месте администратора")]
        MAXDAYS_INCREASE_LOCALOPERDATE_ADMIN = 80,
        
        [DisplayString("Максимальное количество дней, на которое можно увеличить дату опердня на рабочем месте операциониста")]
        MAXDAYS_INCREASE_LOCALOPERDATE_OPERATOR = 78,
        
        [DisplayString("Максимальное количество дней, на которое можно увеличить дату опердня на рабочем месте системного администратора")]
        MAXDAYS_INCREASE_LOCALOPERDATE_SYSADMIN = 82,
        
        [DisplayString("Максимальный процент финансирования приобретения залогового объекта")]
        MAX_PART_OF_PRICE = 157,
        
        [DisplayString("Особенности законодательства страны для ПС \"Migom\"")]
        MIGOM_CNTR_FEATURE = 187,
        
        [DisplayString("Особенности законодательства страны для ПС \"Migom\" (Payserver) ")]
        MIGOMPAYSERVER_CNTR_FEATURE = 191,
        
        [DisplayString("Кодовое имя расчетного банка в системе МИГОМ")]
        MIGOM_SETTLEMENT_BANK_CODE = 163,

        [DisplayString("Налоговые льготы")]
        NALOG_LGOT = 32,

        /// <summary>
        /// The NBKI_ codes are 113 to 119 except 116, plus 143 and 146. The 116 belongs to
        /// OW_CLIENT_ADD_INFO_1, so the NBKI block is not contiguous.
        /// </summary>
        [DisplayString("Код субъекта кредитной истории для НБКИ")]
        NBKI_CREDIT_SUBJECT_CODE = 119,
        
        [DisplayString("Код участника")]
        NBKI_MEMBER_CODE = 114,
        
        [DisplayString("Номер счета")]
        NBKI_ACCOUNT_NUMBER = 117,
        
        [DisplayString("Типы счета (банковский продукт) по классификации НБКИ")]
        NBKI_ACCOUNT_TYPE = 113,
        
        [DisplayString("Код авторизации")]
        NBKI_AUTHORIZATION_CODE = 115,
        
        [DisplayString("Идентификатор клиента для формирования номера счета")]
        NBKI_CLIENT_ID = 143,
        
        [DisplayString("Виды залога по классификации НБКИ")]
        NBKI_COLLATERAL_TYPE = 118,
        
        [DisplayString("Старый номер счета")]
        NBKI_OLD_ACCOUNT_NUMBER = 146,
        
        /// <summary>
        /// The NCC_ codes form the unbroken run 52 to 66, plus 35, 37, 38, 39, 44 and 45. The 36
        /// inside the first short run is EF_AGENTCARD, which does not share the prefix.
        /// </summary>
        [DisplayString("Идентификатор портированных карт в NCC")]
        NCC_ACCOUNT = 39,
        
        [DisplayString("Статус счета NCC")]
        NCC_ACCT_STATUS = 58,
        
        [DisplayString("Флаг разрешения снятия наличных в банкомате по счету NCC")]
        NCC_ATM_PERMITTED = 64,
        
        [DisplayString("Автоматическое переиздание в NCC")]
        NCC_AUTO = 35,
        
        [DisplayString("Код банка в NCC")]
        NCC_BANK_ID = 44,
        
        [DisplayString("BIN в NCC")]
        NCC_BIN = 45,
        
        [DisplayString("Флаг разрешения внесения наличных по карте NCC")]
        NCC_CARD_CASH_PERM = 57,
        
        [DisplayString("Флаг разрешения зачисления наличных по счету NCC")]
        NCC_CASH_PERMITTED = 62,
        
        [DisplayString("Комиссия в NCC")]
        NCC_COMISS = 37,
        
        [DisplayString("Код адреса доставки заказа NCC")]
        NCC_DELIVERY_CODE = 54,
        
        [DisplayString("Постоянный номер работника NCC")]
        NCC_EMP_PERM_ID = 56,
        
        [DisplayString("Табельный номер работника NCC")]
        NCC_EMP_SEQ_ID = 55,
        
        [DisplayString("Код формата печати анкет NCC")]
        NCC_FORMAT_ID = 66,
        
        [DisplayString("Номер кассы в NCC портированных карт")]
        NCC_KASS = 38,
        
        /// <summary>
        /// The day, month and week limits are 59, 61 and 60. Numerically the order is day, week,
        /// month, while the declaration puts month before week.
        /// </summary>
        [DisplayString("Лимит дебетных операций по счету в день NCC")]
        NCC_LIMIT_DAY_SUMM = 59,
        
        [DisplayString("Лимит дебетных операций по счету в месяц NCC")]
        NCC_LIMIT_MONTH_SUMM = 61,
        
        [DisplayString("Лимит дебетных операций по счету в неделю NCC")]
        NCC_LIMIT_WEEK_SUMM = 60,
        
        [DisplayString("Флаг разрешения безналичных зачислений/списаний по счету NCC")]
        NCC_PAY_PERMITTED = 63,
        
        [DisplayString("Флаг печати анкет NCC")]
        NCC_PRINT = 65,
        
        [DisplayString("Код формата выписок NCC")]
        NCC_STATEMENT_DEL = 53,
        
        [DisplayString("Флаг запрета печати выписок NCC")]
        NCC_STATEMENT_SUP = 52,
        
        [DisplayString("Идентификатор контракта по неперсонифицированной карте OpenWay")]
        NOPERS_OWAGID = 112,
        
        [DisplayString("Идентификатор клиента по неперсонифицированной карте OpenWay")]
        NOPERS_OWCLID = 111,
        
        [DisplayString("Код операции создания неперсонифицированных карт")]
        NOTPERSFIC = 33,
        
        [DisplayString("ОКПО")]
        OCPO = 23,
        
        [DisplayString("Признак самостоятельности подачи ОЭС")]
        OES_BRANCH = 100,
        
        /// <summary>
        /// OPEN_EMID 28, this OPEN_DATE 29 and CONTROL_EMID 30 are consecutive codes, all
        /// concerning account opening according to their captions.
        /// </summary>
        [DisplayString("Дата открытия счета")]
        OPEN_DATE = 29,
        
        [DisplayString("Сотрудник открывший счет")]
        OPEN_EMID = 28,
        
        [DisplayString("Перечень выполняемых именованных списков проверок для типовой операции")]
        OPERATION_VALID_TREE_LIST = 186,
        
        /// <summary>
        /// OW_CLIENT_ADD_INFO_1 (116) and OW_SECURITY_NAME (137) stand apart from the other OW_
        /// codes. Those other codes occupy 48 to 51.
        /// </summary>
        [DisplayString("Дополнительная информация по клиенту 1 для Openway")]
        OW_CLIENT_ADD_INFO_1 = 116,
        
        [DisplayString("Openway XML: Секретное слово клиента")]
        OW_SECURITY_NAME = 137,
        
        /// <summary>
        /// According to the captions, the OW_SMS codes pair a service with its phone number: the
        /// notification service 48 with phone 49, and the banking service 50 with phone 51.
        /// </summary>
        [DisplayString("OpenWay: Услуга \"SMS-оповещение\"")]
        OW_SMS = 48,
        
        [DisplayString("OpenWay: Услуга \"SMS-банкинг\"")]
        OW_SMS_BANKING = 50,
        
        [DisplayString("OpenWay: Номер телефона для услуги \"SMS-банкинг\"")]
        OW_SMS_BANK_PHONE = 51,
        
        [DisplayString("OpenWay: Номер телефона для услуги \"SMS-оповещение\"")]
        OW_SMS_PHONE = 49,
        
        /// <summary>
        /// Together with TANNUM and TANBLOCK further down, these form the run 74 to 77. The
        /// envelope numbers are 74 and 75 and the block codes are 76 and 77, with the password
        /// before the session keys in each pair.
        /// </summary>
        [DisplayString("Код блокировки пароля (БСС)")]
        PASSBLOCK = 76,
        
        [DisplayString("Номер конверта c паролем (БСС)")]
        PASSNUM = 74,
        
        [DisplayString("Порядок погашения")]
        PAYING_ORDER = 41,
        
        [DisplayString("Тип источника появления платежа от внешней системы")]
        PAYMENT_SOURCE_TYPE = 72,
        
        /// <summary>
        /// PHONE_COUNT at 42 and DCTP_COUNT at 43 are adjacent codes. According to their captions,
        /// both name a count of entries within an application.
        /// </summary>
        [DisplayString("Число контактных телефонных номеров в заявке")]
        PHONE_COUNT = 42,
        
        /// <summary>
        /// The PORTFOLIO_ codes are 91, 92, 94 and 95. The 93 is REQUEST_VALID_CPOM_FOR_AGTP, which
        /// is declared among the REQUEST_ members.
        /// </summary>
        [DisplayString("Часть капитала банка для удаления договоров из портфелей(в валюте резидента)")]
        PORTFOLIO_CAPITAL = 92,
        
        [DisplayString("Группы портфелей по признаку однородности")]
        PORTFOLIO_GROUP = 91,
        
        [DisplayString("Группа ссуд по величине периода просрочки платежей")]
        PORTFOLIO_DELAY_PERIOD = 95,
        
        [DisplayString("Группа ссуд по целевому назначению")]
        PORTFOLIO_LOAN_TARGET = 94,

        [DisplayString("Код получателя платежа в кодировке провайдера")]
        RECIPIENT_PROVIDER_CODE = 144,

        [DisplayString("Правило проведения платежа в провайдере")]
        RECIPIENT_PROVIDER_RULE = 145,
        
        [DisplayString("Тип источника погашения кредита")]
        REPAYMENT_SOURCE_TYPE = 129,
        
        [DisplayString("ОГРН банка, выдавшего кредит для погашения существующего кредита")]
        REPAYMENT_SOURCE_CREDIT_BANK_REGN = 130,
        
        [DisplayString("Функция подсчета суммы страхового депозита по договору")]
        REP_CUSTOM_INSDEP_FUNCTION = 170,
        
        /// <summary>
        /// The three REQUEST_GPD_ codes fill 84 to 86. According to their captions, they give the
        /// credit application term as a number of periods (84), a period type (85) and a day offset
        /// (86).
        /// </summary>
        [DisplayString("Смещение в днях срока обращения за кредитом")]
        REQUEST_GPD_DOFS = 86,
        
        [DisplayString("Число периодов срока обращения за кредитом")]
        REQUEST_GPD_UTMN = 84,
        
        [DisplayString("Тип периода срока обращения за кредитом")]
        REQUEST_GPD_UTMV = 85,
        
        [DisplayString("Разрешенные способы выдачи кредита")]
        REQUEST_VALID_CPOM_FOR_AGTP = 93,
        
        /// <summary>
        /// The RESPITE_ group holds 164 to 167 and the DATESHIFT_ pair holds 168 and 169, so 164 to
        /// 169 is one unbroken run of payment-rescheduling limits.
        /// </summary>
        [DisplayString("Минимально допустимый интервал в периодах погашения от начала договора до первой отсрочки платежей")]
        RESPITE_INITIAL_INTERVAL = 167,
        
        [DisplayString("Максимальное количество периодов отсрочки погашений по кредиту")]
        RESPITE_MAX_PERIODS_QNTY = 164,
        
        [DisplayString("Максимальное количество периодов отсрочки погашений по кредиту при наличии просроченных платежей")]
        RESPITE_MAX_PERIODS_QNTY_WITH_ARREARS = 165,

        [DisplayString("Минимально допустимый интервал в периодах погашения между последовательными отсрочками платежей")]
        RESPITE_MIN_INTERVAL = 166,

        [DisplayString("Код российских рублей при взаимодействии с объектом ")]
        RUR_CODE = 99,
        
        [DisplayString("Список разрешенных типов банковских ячеек")]
        SAFE_CELL_TYPE_LIST = 126,
        
        [DisplayString("Признак необходимости формирования исходящих файлов по ONUS-транзакциям")]
        SEND_ONUS_TRANZ = 123,
        
        [DisplayString("Признак необходимости формирования исходящих файлов по SMS-транзакциям")]
        SEND_SMS_TRANZ = 122,
        
        [DisplayString("Код виртульной фирмы, для отправки пополнений в систему Smart Vista в режиме on-line")]
        SMART_VISTA_VIRTUAL_MERCHANT = 98,
        
        [DisplayString("Код виртульного терминала, для отправки пополнений в систему Smart Vista в режиме on-line")]
        SMART_VISTA_VIRTUAL_TERMINAL = 88,
        
        [DisplayString("Флаг отмены по счету при обмене с СТБ")]
        STB_CAN_ACC = 27,
        
        [DisplayString("Идентификатор лимита для обмена с СТБ")]
        STB_IDLIMIT = 24,
        
        [DisplayString("Принадлежность субъекта к малому и среднему предпринимательству")]
        SUBJECT_OF_SMALL_MEDIUM_BUSINESS = 127,
        
        [DisplayString("Коды подозрительных операций в соответствии со 115-ФЗ")]
        SUSPECT_OPERATION_CODES = 102,
        // The rating indicators of a correspondent account and of a bank, an account's external
        // attributes and the account attribute that the rating indicators read; their codes are
        // not given in the code
        INDICATORS_BD = -27030,
        /// <summary>
        /// Values counting down by one from -27030 keep these three names apart from each other and
        /// from every non-negative code.
        /// </summary>
        ExternalAttributes = -27031,
        /// <summary>
        /// C# accepts Cyrillic letters in identifiers, so this name compiles as written and must be
        /// referenced by exactly these characters.
        /// </summary>
        Неав_атрибут = -27032,
        // The user's vocabulary of key words for the search of suspicious operations; its code is not given in the code
        Vocabulary_of_the_keywords_for_the_search_of_suspicious_operations = -23461,
        
        /// <summary>
        /// Although it is declared after the negative members, this code is 101, the neighbour of
        /// SUSPECT_OPERATION_CODES at 102 and UNUSUAL_OPERATION_CODES at 103.
        /// </summary>
        [DisplayString("Критерии отнесения операции к подозрительной")]
        SUSPECT_OPERATION_CRITERIA = 101,
        
        /// <summary>
        /// The SVOD_ codes fill 2 to 8 with no gap. The text template SVOD_SH_ASST is 2, and the
        /// six grouping switches take 3 to 8.
        /// </summary>
        [DisplayString("Группировать свод. док. по типу продукта")]
        SVOD_GR_AGTP = 4,
        
        [DisplayString("Группировать свод. док. по сотруднику")]
        SVOD_GR_EMID = 6,
        
        [DisplayString("Группировать свод. док. по типу оперерационному документа")]
        SVOD_GR_IDTP = 5,
        
        [DisplayString("Группировать свод. док. по типу БО")]
        SVOD_GR_OPTP = 3,
        
        [DisplayString("Группировать свод. док. по отделу")]
        SVOD_GR_OWID = 7,
        
        [DisplayString("Группировать свод. док. по дате расч.")]
        SVOD_GR_VALD = 8,
        
        [DisplayString("Шаблон текста назначения для сводного учета")]
        SVOD_SH_ASST = 2,

        /// <summary>
        /// SWIFT_ACCOUNT_NUMBER is 159, while SWIFT_CODE, declared after it, is one lower at 158.
        /// </summary>
        [DisplayString("Номер счета в SWIFT банке")]
        SWIFT_ACCOUNT_NUMBER = 159,

        [DisplayString("SWIFT код банка ")]
        SWIFT_CODE = 158,
        
        [DisplayString("Код блокировки набора сеансовых ключей (БСС)")]
        TANBLOCK = 77,
        
        [DisplayString("Номер конверта с набором сеансовых ключей (БСС)")]
        TANNUM = 75,
        
        [DisplayString("Обращение к клиенту, эмбоссируемое на карту")]
        TIEM = 31,
        
        /// <summary>
        /// The TOPOLOGY_ codes are spread over 171 to 182 and 253 to 255, interleaved with other
        /// names. For example, 175 is EXTERNAL_OBJECT_IDENTIFICATION and 177 is EXTERNAL_AI_3CARDF.
        /// </summary>
        [DisplayString("Возможность выплаты адресного перевода")]
        TOPOLOGY_CAN_ADDRESSED_PAYOUT = 182,
        
        [DisplayString("Возможность выплаты безадресного перевода")]
        TOPOLOGY_CAN_UNADDRESSED_PAYOUT = 173,

        [DisplayString("Особенности обслуживания точек платежной системы при выплате перевода")]
        TOPOLOGY_POINT_PAY_FEATURE = 176,

        [DisplayString("Особенности обслуживания точек платежной системы при оформлении перевода")]
        TOPOLOGY_POINT_SEND_FEATURE = 174,
        
        [DisplayString("Подтип точки топологии сети ")]
        TOPOLOGY_POINT_SUBTYPE = 171,
        
        [DisplayString("Сумма комиссии с клиента за выдачу кредитных средств рассчитанная ЦА")]
        TRANSACTION_FEE_CREDIT_AMOUNT = 135,
        
        [DisplayString("Общая сумма комиссии с клиента рассчитанная ЦА")]
        TRANSACTION_FEE_TOTAL_AMOUNT = 134,

        [DisplayString("Ид. карточного счета для UCS")]
        UCS_CARD_ACCOUNT = 105,
        
        [DisplayString("Особенности законодательства страны для ПС \"Unistream\"")]
        UNISTREAM_CNTR_FEATURE = 190,
                
        [DisplayString("Коды признаков необычных операций и сделок в соответствии с 115-ФЗ")]
        UNUSUAL_OPERATION_CODES = 103,

        [DisplayString("Номер карты, подписанной на услугу VISA Money Transfer")]
        VISA_MONEY_TRANSFER_SIGN_CARD = 133,
        
        [DisplayString("Дата окончания подписки на услугу VISA Money Transfer")]
        VISA_MONEY_TRANSFER_SIGN_DATE = 132,
        
        [DisplayString("Место работы")]
        WORK_PLACE = 19,
        
        [DisplayString("Должность")]
        WORK_POST = 20,
        
        [DisplayString("Номер договора, присваеваемый агенту Яндексом")]
        YANDEX_AGENT_CONTRACTNUMBER = 183,
        
        [DisplayString("ИД Расчетного Агента для Яндекса")]
        YANDEX_AGENT_ID = 172,
        
        /// <summary>
        /// A C# identifier cannot begin with a digit, so these names carry a leading underscore.
        /// The five codes run 67 to 71.
        /// </summary>
        [DisplayString("Услуга \"Информация о блокировке банковской карты\" в виде SMS уведомления в 3Card-F")]
        _3CARDF_SMS_BLOCK = 70,
        
        [DisplayString("Язык SMS уведомления для передачи в 3Card-F")]
        _3CARDF_SMS_LANG = 67,
        
        [DisplayString("Услуга \"Информация о доступном лимите на банковской карте\" в виде SMS уведомления в 3Card-F")]
        _3CARDF_SMS_LIMIT = 71,
        
        [DisplayString("Услуга \"Информация по произошедшей операции по банковской карте\" в виде SMS уведомления в 3Card-F")]
        _3CARDF_SMS_OPER = 69,
        
        [DisplayString("Номер телефона для отправки SMS уведомления в 3Card-F")]
        _3CARDF_SMS_PHONE = 68,
        
        /// <summary>
        /// Despite the similar name, this code (192) has no value relation to
        /// TRANSACTION_FEE_CREDIT_AMOUNT (135) or TRANSACTION_FEE_TOTAL_AMOUNT (134). Its caption
        /// is in English.
        /// </summary>
        [DisplayString("Fee Details")]
        TRANSACTION_FEED_AMOUNT = 192,
        
        [DisplayString("Внешний идентификатор")]
        EXTERNAL_ID = 193,
        
        [DisplayString("Основание изменения уровня риска клиента")]
        CLIENT_RISK_LEVEL_REASON = 194,
        
        [DisplayString("Структура для описания рейтинга")]
        RATING = 195,
        
        [DisplayString("Идентификатор клиентской организации")]
        CLIENT_COMPANY_ID = 196,
        
        [DisplayString("Код оператора точки приема")]
        CYBER_OP = 197,
        
        [DisplayString("Доп. информация к платежу в адрес провайдера")]
        PROVIDER_REMITTANCE_INFO = 198,

        [DisplayString("Список банковских продуктов, использующих при расчете процентов и тарифов по счетам историю привязки схем расчета к счетам договоров")]
        INSC_HISTORY_USE_AGTPLIST = 199,
        
        [DisplayString("Количество периодов действия обещанного платежа")]
        NUMBER_OF_PROMISED_PAYMENT_PERIODS = 200,
        
        /// <summary>
        /// According to its caption, the sum is expressed in the smallest units of the agreement's
        /// currency. For a currency with two decimal places, 123.45 is written as 12345.
        /// </summary>
        [DisplayString("Сумма обещанного платежа (в минимальных единицах валюты договора)")]
        AMOUNT_OF_PROMISED_PAYMENT = 201,
        
        /// <summary>
        /// OWID is 202 and the next code, BROKER_CONFIRMATION_STATUS, is 204. No member has 203,
        /// which is why a cast of 203 yields an undefined value.
        /// </summary>
        [DisplayString("Подразделение")]
        OWID = 202,

        [DisplayString("Статус подтверждения (для БДО)")]
        BROKER_CONFIRMATION_STATUS = 204,

        [DisplayString("Статус договора (для БДО)")]
        BROKER_AGREE_STATUS = 205,

        [DisplayString("Список счетов, используемых при расчете МОП")]
        LIST_ACCOUNT_USED_MOP = 206,

        [DisplayString("Метод распределения процентов в графике при переносе сроков погашения")]
        METHOD_DISTR_PRECENT_SHEDULE_FOR_RESCHIDULING = 207,

        [DisplayString("Шаблон учетного номера документа в банке  - атрибут,в котором храниться шаблон для формирования номера")]
        NUMBER_TEMPLATE = 213,

        [DisplayString("Запрет удаления конечных периодов графика погашения имеющих нулевую сумму погашения (характерно для аннуитетных графиков)")]
        NO_REMOVE_LAST_ZERO_GRAF_PERIODS = 214,

        [DisplayString("Признак сохранения периодичности уплаты/фиксации процентов после наступления даты планового завершения договора")]
        KEEP_PERCENT_PERIODS_AFTER_DTEX = 215,

        [DisplayString("Атрибут, в котором хранится имя отчета, задающего смещение для даты окончания действия по-умолчанию относительно даты начала")]
        DOCUMENT_DEFAULT_FINISHDATE_OFFSET = 216,

        [DisplayString("Признак стратегического для ОПК клиента в соответствии со 115-ФЗ п.1.3, ст.6")]
        STRATEGIC_CLIENT_TO_OPK_FZ_115 = 217,

        /// <summary>
        /// This code (218) and the negative
        /// Vocabulary_of_the_keywords_for_the_search_of_suspicious_operations member are distinct
        /// values. A check against one does not match the other.
        /// </summary>
        [DisplayString("Словарь ключевых слов сотрудника для поиска подозрительных операций")]
        LOCAL_SUSPECT_OPERATION_KEYWORD_VOCABULARY = 218,

        /// <summary>
        /// BankProductOptional is defined as this member, so both names compare equal at 220.
        /// BANKPRODUCT_OPTIONS_REPORT at 221 is a separate code.
        /// </summary>
        [DisplayString("Группа опций по договору")]
        BANKPRODUCT_OPTIONS = 220,

        [DisplayString("Отчёт для установки соответствия опций и технологических параметров банковского продукта")]
        BANKPRODUCT_OPTIONS_REPORT = 221,

        [DisplayString("Форма документа для печати - атрибут, в котором хранится краткое название отчета для печати документа")]
        DOCUMENT_FORM = 222,

        [DisplayString("Способ расчетов с ПФР")]
        PFR_PAYMENT_TYPE = 223,

        [DisplayString("Код участника для БКИ CRE")]
        BKI_CRE_MEMBER_CODE = 224,

        [DisplayString("Тип кредитного договора по классификации CRE")]
        BKI_CRE_CREDIT_TYPE = 225,

        [DisplayString("Предмет залога по классификации CRE")]
        BKI_CRE_COLLATERAL_TYPE = 226,

        [DisplayString("Оценочная стоимость залога")]
        COLLATERAL_ASSESSMENT = 227,

        [DisplayString("Валюта оценки")]
        COLLATERAL_CURRENCY = 228,

        [DisplayString("Дата оценки залога")]
        COLLATERAL_ASSESSMENT_DATE = 229,

        [DisplayString("Идентификатор залога")]
        COLLATERAL_ID = 230,

        [DisplayString("Дата гос. регистрации выпуска облигаций")]
        COLLATERAL_BONDS_REGISTRATION_DATE = 231,

        [DisplayString("Адреc нахождения или регистрации залога")]
        COLLATERAL_ADDRESS = 232,

        [DisplayString("Описание залога")]
        COLLATERAL_DESCRIPTION = 233,

        [DisplayString("Номер кредитной заявки")]
        CREDIT_REQUEST_NUMBER = 234,

        [DisplayString("Дата кредитной заявки")]
        CREDIT_REQUEST_DATE = 235,

        [DisplayString("Сумма заявки на кредит")]
        CREDIT_REQUEST_AMOUNT = 236,

        [DisplayString("Построение графика погашения с несколькими значениями аннуитета при наличии изменения процентной ставки по ссуде в течении срока действия кредитного договора")]
        MULTI_PART_REPAYMENT_SCHEDULE = 237,

        /// <summary>
        /// According to their captions, GRID_ACTIVITY_LIMIT (238) and GRID_ACTIVITY_ROWSLIMIT (239)
        /// are counts: grids open at once, and rows shown in a grid.
        /// </summary>
        [DisplayString("Максимальное количество справок, которое может быть открыто одновременно")]
        GRID_ACTIVITY_LIMIT = 238,

        [DisplayString("Максимальное количество строк, которое может быть отображено в справке")]
        GRID_ACTIVITY_ROWSLIMIT = 239,

        /// <summary>
        /// The codes jump here from 239 to 245, so 240 to 244 have no member. PFR_PAYMENT_TYPE, at
        /// 223, sits well apart from the two PFR_OFFICE codes.
        /// </summary>
        [DisplayString("Внешний объект -отделение ПФР")]
        PFR_OFFICE = 245,

        [DisplayString("Наличие внешних счетов в реестре")]
        PFR_OFFICE_AVAILABLE_ACCOUNTS = 246,

        /// <summary>
        /// Although it is declared among codes above 240, this member keeps the value 175, inside
        /// the TOPOLOGY_ span.
        /// </summary>
        [DisplayString("Атрибут, указывающий на идентификатор объекта во внешней системе")]
        EXTERNAL_OBJECT_IDENTIFICATION = 175,

        [DisplayString("Идентификатор типового ограничения")]
        TYPICAL_RESTRICTION_ID = 181,

        /// <summary>
        /// The alias ArbitraryAttributes3CardFHeader below is defined as this member, so the two
        /// are equal. A value of 177 may therefore print under either name.
        /// </summary>
        [DisplayString("Внешние аналитические признаки системы 3Card-F")]
        EXTERNAL_AI_3CARDF = 177,

        [DisplayString("Ссылка на договор")]
        AGID = 179,

        [DisplayString("Нотариальный округ")]
        NotarialDistrict = 247,

        [DisplayString("Идентификатор нотариуса")]
        NotaryID = 248,
        
        [DisplayString("Номер нотариальной доверенности Бенефициара")]
        BeneficiaryTrustNotaryNum = 249,

        [DisplayString("Дата нотариальной доверенности Бенефициара")]
        BeneficiaryTrustNotaryDate = 250,

        /// <summary>
        /// No member has 252; TOPOLOGY_POINT_ID resumes the sequence at 253.
        /// </summary>
        [DisplayString("Идентификатор объекта")]
        Identifier = 251,

        [DisplayString("ИД точки топологии")]
        TOPOLOGY_POINT_ID = 253,

        [DisplayString("Список идентификаторов групп полей точки топологии")]
        TOPOLOGY_ATTR_GRPS = 254,

        [DisplayString("Список валют точки топологии")]
        TOPOLOGY_REC_CURR = 255,

        /// <summary>
        /// This code (210) and its deferred-interest variant (211) are distinct from the negative
        /// AnnuityPayment and AnnuityPaymentDefInt further down. Comparing a value against one pair
        /// never matches the other.
        /// </summary>
        [DisplayString("Сумма аннуитетного платежа по кредитному договору")]
        AMOUNT_OF_ANNUITY_PAYMENT = 210,

        [DisplayString("Сумма аннуитетного платежа по кредитному договору c учетом процентов за периоды отсроченного или обещанного платежа")]
        AMOUNT_OF_ANNUITY_PAYMENT_WITH_DEFERRED_INTEREST = 211,

        // Other names of no system name, as the callers use them
        Nothing = None,
        /// <summary>
        /// Nothing, Empty and None all equal 0, so a switch can carry a case label for only one of
        /// them. The compiler rejects a second label with the same constant value.
        /// </summary>
        Empty = None,
        // The header attribute of the external analytical indicators of 3CardF
        ArbitraryAttributes3CardFHeader = EXTERNAL_AI_3CARDF,
        // A system name code that none of the names above stands for
        UserDefined = -1,
        // The document number and the report that computes a document's close date; their codes
        // are not given, so these match no stored attribute
        DocNumber = -2,
        // The name a new fund reservation order takes; its code is not given
        NameDocumentDALDAVEL = -26530,
        /// <summary>
        /// Despite its place after NameDocumentDALDAVEL, this is the -3 of the short run
        /// UserDefined -1, DocNumber -2, CloseDateCalcReport -3.
        /// </summary>
        CloseDateCalcReport = -3,
        // The optional parameters of a bank product, under the name its callers use
        BankProductOptional = BANKPRODUCT_OPTIONS,
        // The attribute whose presence in a product's structure marks an agreement made by the
        // constructor; its code is not given, so this matches no stored attribute
        is_vip_client = -20013,
        // The annuity payment and the annuity payment of deferred interest of a credit agreement;
        // their codes are not given, so these match no stored attribute
        AnnuityPayment = -21901,
        /// <summary>
        /// This code is one below AnnuityPayment, so the two negative codes stay adjacent, like
        /// their positive counterparts 210 and 211.
        /// </summary>
        AnnuityPaymentDefInt = -21902,
        // Additional information (1) and (2) of an operation phase document; their codes are not given
        AdditionalInfo1 = -22701,
        /// <summary>
        /// AdditionalInfo1 and AdditionalInfo2 differ by one, at -22701 and -22702, and share no
        /// value with any other member.
        /// </summary>
        AdditionalInfo2 = -22702,
        // The printed form of a memorial order; its code is not given in the code
        MemorialOrderForm = -22879,
        // The list of agreement terms a bank product allows ("unit^count" values); its code is not
        // given, so this matches no stored attribute
        AgreeTerms = -21100,
        // The attribute whose presence in a product's structure lets the agreement's options be set up by a
        // template; its code is not given, so this matches no stored attribute
        ИменованиеПоШаблону = -21810,
        // The printed form of a bank order; its code is not given in the code
        ReportBankOrder = -22904,
    }
}
