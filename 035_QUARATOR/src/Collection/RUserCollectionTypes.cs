namespace QUARATOR.Collection
{
    /// <summary>
    /// Типы пользовательских коллекций
    /// </summary>
    public enum RUserCollectionTypes
    {
        /// <summary>
        /// Резидентная валюта
        /// </summary>
        ResidentCurrency = 1,
        /// <summary>
        /// Страна резидентства
        /// </summary>
        ResidentCountry = 2,
        /// <summary>
        /// Длина 20-го счета
        /// </summary>
        AccLength = 3,
        /// <summary>
        /// Наименование субъекта РФ, к которому относится данный населенный пункт
        /// (значение по умолчанию). Значение используется в случае, когда адрес задан
        /// полной строкой и очень демократично допустим ввод адресов без указания региона/округа,
        /// то есть когда неизвестно к какому региону относится адрес и регион не нормализован
        /// и не собирается выделяться в дополнительное поле (например, для москвичей и питерцев).
        /// </summary>
        DefaultRegionName = 12,

        /// <summary>
        /// Тип субъекта РФ, к которому относится данный населенный пункт (значение по умолчанию для
        /// случая, когда адрес задан полной строкой и очень демократично допустим ввод адресов без
        /// указания региона/округа, то есть когда неизвестно к какому региону относится адрес и
        /// регион не нормализован и не собирается выделяться в дополнительное поле (например, для
        /// москвичей и питерцев).
        /// </summary>
        DefaultRegionType = 41,

        /// <summary>
        /// Код округа РФ, к которому относится данный населенный пункт (значение по умолчанию для
        /// случая, когда адрес задан полной строкой и очень демократично допустим ввод адресов без
        /// указания региона/округа, то есть когда неизвестно к какому региону относится адрес и
        /// регион не нормализован и не собирается выделяться в дополнительное поле (например, для
        /// москвичей и питерцев)).
        /// </summary>
        DefaultArea = 13,
        /// <summary>
        /// Code of the lookup list that controls checking of phases. Enum values are stored codes,
        /// so a value must never be renumbered, and members here are not kept in numeric order.
        /// </summary>
        ProhibitCheckDiedPhases = 35,
        /// <summary>
        /// Тип округа из классификатора РФ, по умолчанию
        /// </summary>
        DefaultAreaType = 40,
        /// <summary>
        /// Название населенного пункта из классификатора РФ, по умолчанию
        /// </summary>
        DefaultCityName = 38,
        /// <summary>
        /// Тип населенного пункта из классификатора РФ, по умолчанию
        /// </summary>
        DefaultCityType = 39,
        /// <summary>
        /// Наименование выделенного населенного пункта (независимого населенного пункта
        /// либо районного/сельского нас. пункта, являющегося центром района) по умолчанию.
        /// Это мы кладем в город если вадится полная строка адреса и мы не знаем на какие
        /// поля ее разбить.
        /// </summary>
        DefaultPopulationAggregateName = 15,
        /// <summary>
        /// Тип выделенного населенного пункта (независимого населенного пункта либо районного/сельского
        /// нас. пункта, являющегося центром района) по умолчанию
        /// Это мы кладем в тип города, если вадится полная строка адреса и мы не знаем на какие
        /// поля ее разбить.
        /// </summary>
        DefaultPopulationAggregateType = 14,
        /// <summary>
        /// Оговорки по доверенности
        /// </summary>
        TrustConditions = 445,
        /// <summary>
        /// Trust conditions list for legal entities, kept apart from TrustConditions (445).
        /// </summary>
        LegalTrustConditions = 438,
        /// <summary>
        /// Read by IConfigBankReader.ConvertFamil, which needs no parameter name.
        /// </summary>
        ConvertFamil = 23,
        /// <summary>
        /// Сумма подозрительности операции для отправки на контроль
        /// </summary>
        SuspectOperationSum = 74,
        /// <summary>
        /// Threshold variants of SuspectOperationSum (74). The numeric suffix in each name is part
        /// of the name only, and the stored codes are 113, 114 and 115.
        /// </summary>
        SuspectOperationSum4007 = 113,
        SuspectOperationSum8001 = 114,
        SuspectOperationSum9001 = 115,
        /// <summary>
        /// Группы типовых бланков (для печати)
        /// </summary>
        DocumentFormGroups = 203,
        /// <summary>
        /// Типы тегов доступа к счетам
        /// </summary>
        AccessTagToAccount = 303,
        /// <summary>
        /// Виды Тарифных схем обслуживания Субъектов
        /// </summary>
        AgreeAccountTariffType = 259,
        /// <summary>
        /// Типы должностей сотрудников
        /// </summary>
        UserJobTypes = 215,
        /// <summary>
        /// Причины блокирования сдклок доверительного управления
        /// </summary>
        TrustBlockReasons = 205,
        /// <summary>
        /// Категория платежа
        /// </summary>
        TypesOfPayment = 238,
        /// <summary>
        /// Должности должностных лиц
        /// </summary>
        JuricalPostPersons = 239,
        /// <summary>
        /// Наиме-
        /// нование документа
        /// на основании
        /// которого юр. лицо
        /// действует
        /// </summary>
        OrganizationActivityBasis = 240,
        /// <summary>
        /// Цель кредита
        /// </summary>
        DestinationCredit = 242,
        /// <summary>
        /// Lookup list code 247. No other member may take this number, since one code maps to one
        /// list.
        /// </summary>
        DebitService = 247,
        /// <summary>
        /// Уровень риска кредита
        /// </summary>
        FinancingRating = 248,
        /// <summary>
        /// Качество обеспечения кредита
        /// </summary>
        CollateralQuality = 249,
        /// <summary>
        /// Решения принятие кредитной заявки
        /// </summary>
        CreditRequstApproval = 256,
        /// <summary>
        /// Виды неторговых операций
        /// </summary>
        NonTradeOperations = 260,
        /// <summary>
        /// Формулировки отказа анализа документации
        /// </summary>
        AcceptRejectCode = 271,
        /// <summary>
        /// Решения анализа кредита
        /// </summary>
        AcceptDecisionCode = 272,
        /// <summary>
        /// Виды договоров
        /// </summary>
        AcceptType = 273,
        /// <summary>
        /// Типы финансовых потоков
        /// </summary>
        FinancialStreamTypes = 275,
        /// <summary>
        /// по категории доступа к документам
        /// </summary>
        AgreeAccessGroup = 301,
        /// <summary>
        /// Категории доступа к адресам
        /// </summary>
        AdressTypeAccessGroup = 317,
        /// <summary>
        /// Категории редактирования к адресам
        /// </summary>
        AdressTypeEditGroup = 318,
        /// <summary>
        /// по категории доступа
        /// </summary>
        LegalUnitAccessTag = 304,
        /// <summary>
        /// Доступ на юр.лица
        /// </summary>
        LegalAccessTag = 309,
        /// <summary>
        /// Тэги доступа к зависимым объектам
        /// </summary>
        ObjectLinkAccessTag = 311,
        /// <summary>
        /// Code 401. Members of this enum are matched by number, so renaming a member is allowed
        /// but changing its value is not.
        /// </summary>
        Protocol = 401,
        /// <summary>
        /// Списки решений принятия сообщений от провайдеров
        /// </summary>
        DecisionsForIncomingProviderMessage = 410,
        /// <summary>
        /// Для процедуры нормализации процентных ставок
        /// </summary>
        NormiliseInterestRates = 420,
        /// <summary>
        /// Справочник заводов-изготовителей
        /// </summary>
        FactoriesList = 424,
        /// <summary>
        /// Размеры золотого слитка
        /// </summary>
        DimensionsBarOfGold = 425,
        /// <summary>
        /// Размеры серебряного слитка
        /// </summary>
        DimensionsBarOfSilver = 426,
        /// <summary>
        /// Размеры платинового слитка
        /// </summary>
        DimensionsBarOfPlatinum = 427,
        /// <summary>
        /// Размеры ПАЛЛАДИЕВОГО слитка
        /// </summary>
        DimensionsBarOfPalladium = 428,
        /// <summary>
        /// Типы проб слитков
        /// </summary>
        TypesOfQualityBars = 429,
        /// <summary>
        /// Причины закрытия договоров
        /// </summary>
        AgreeCloseReasons = 430,
        /// <summary>
        /// Библиотека функций даты
        /// (начало/конец двухнедельного/месячного/квартального/полугодового/годового периода)
        /// </summary>
        StartPeriodDateFuncs = 455,
        /// <summary>
        /// Тэги доступа к отчетам
        /// </summary>
        TagToAccessReports = 306,
        /// <summary>
        /// Типовые меню
        /// </summary>
        TypicalMenu = 214,
        /// <summary>
        /// Типовые меню отчетов
        /// </summary>
        TypicalReportMenu = 250,
        /// <summary>
        /// Типы тегов доступа к клиентам
        /// </summary>
        AccessTagToClient = 302,
        /// <summary>
        /// Типовое именованный лист по умолчанию
        /// </summary>
        DefaultNamedList = 62,
        /// <summary>
        /// Альтернативный типовой именованный лист стоп-листа, вызываемый для анкет с установленными соответствующими флагами.
        /// </summary>
        StoplistCheckForChangedClient = 59,
        /// <summary>
        /// по категории доступа реквизита
        /// </summary>
        AccessTagToAttribute = 307,
        /// <summary>
        /// По категории доступа на ввод для реквизита
        /// </summary>
        EditTagToAttribute = 308,
        /// <summary>
        /// Маска ИНН для клиентов
        /// </summary>
        INNMaskForClient = 53,
        /// <summary>
        /// Маска ИНН для юридических лиц
        /// </summary>
        INNMaskForLegal = 63,
        /// <summary>
        /// Тэг доступа к ограничениям
        /// </summary>
        TypicalRestrictionTag = 312,
        /// <summary>
        /// Тэги доступа к типовым сейфовым ячейкам
        /// </summary>
        SafeCellTag = 313,
        /// <summary>
        /// Тэги доступа к типовым поручениям
        /// </summary>
        ErrandAccessTag = 314,
        /// <summary>
        /// Коллекция по категории доступа к диапазонам карты
        /// </summary>
        CardRangeAccess = 305,
        /// <summary>
        /// Продукты карт
        /// </summary>
        CardProducts = 229,
        /// <summary>
        /// Весовой коэффициент на полное совпадение на одном языке
        /// </summary>
        FuzzyMatchSameLanguagesCoefficient = 93,
        /// <summary>
        /// Весовой коэффициент на совпадение с возможностью использования транслитерации
        /// </summary>
        FuzzyMatchWithTransliterationCoefficient = 94,
        /// <summary>
        /// использовать ли счётчик в номерах документов в модуле интеграции с УМБ
        /// </summary>
        UsePaydescCounter = 54,
        /// <summary>
        /// Тэги доступа к просмотру объектов поручений
        /// </summary>
        AccessToErrandObservableTag = 315,
        /// <summary>
        /// Тэги доступа к открытию поручений
        /// </summary>
        AccessToErrandEditableTag = 316,

        /// <summary>
        /// Code 431, next to SuspectOperationKeywordVocabulary (436) and RejectCodeList (437) in
        /// the 43x range.
        /// </summary>
        SuspectOperationOpinions = 431,
        /// <summary>
        /// Code 210. This enum and RObjectStandardTypes both contain 210 but do not clash, because
        /// they are separate code spaces.
        /// </summary>
        UserFeeTypes = 210,
        /// <summary>
        /// Отображение сейфовых ячеек в главном меню
        /// </summary>
        TreasureVisible = 101,
        /// <summary>
        /// Список ключевых слов для проверки подозрительности операции
        /// </summary>
        SuspectOperationKeywordVocabulary = 436,
        /// <summary>
        /// Code 437 is used by one member only. Before adding a member, check that its number is
        /// not already taken.
        /// </summary>
        RejectCodeList = 437,
        /// <summary>
        /// Default value setting, code 57.
        /// </summary>
        DefaultRemittanceTransretType = 57,
        /// <summary>
        /// Роль субъекта в доверительном управлении
        /// </summary>
        BusinessRole = 443,

        /// <summary>
        /// Имена системных атрибутов типа документ/пользователь
        /// </summary>
        UserSystemAttributeName = 444,
        /// <summary>
        /// Число "длинных" процессов, сохраняемых в пуле.
        /// </summary>
        SystemMaxLongProcCount = 117,
        /// <summary>
        /// Уровни подписей
        /// </summary>
        SignLevel = 513,
        /// <summary>
        /// Причины неуспешной валидации документов
        /// </summary>
        IdenDocCheckFailureReason = 516,
        /// <summary>
        /// Директории внешних файлов
        /// </summary>
        FileDirectories = 448,

        /// <summary>
        /// Максимальный процент от прибыли.
        /// </summary>
        MaxPartOfProfit = 86,
        /// <summary>
        /// Максимальный процент от дохода.
        /// </summary>
        MaxPartOfPrice = 87,

        /// <summary>
        /// Коллекция шаблонов ГКС
        /// </summary>
        GKXTemplates = 517,
        /// <summary>
        /// Группа мультикаста
        /// </summary>
        UDP_MULTICAST_GROUP_NAME = 111,
        /// <summary>
        /// The codes from here to the end are not grouped by number. The largest is 526.
        /// </summary>
        CorrectDateExp = 73,
        /// <summary>
        /// The upper-case name is used as written in the code.
        /// </summary>
        NULLABLE_PAY_SYSTEM_POINTS = 521,
        TypesPortfolios = 251,
        DebtRestrArrangNumberTemplate = 158,
        DebtRestrArrangCancelReasonCodes = 458,
        BankruptcyDecisionTypes = 525,
        /// <summary>
        /// Lookup list code 526, the highest value in this enum.
        /// </summary>
        MAX_SELECTEDOBJECTSCOUNT_TOSTART_OPERATION = 526,

        // Other names of the same collections, as the callers use them
        ConvertOS = ConvertFamil,
        EventsMulticastGroupName = UDP_MULTICAST_GROUP_NAME,
        Rights = AccessTagToAttribute,
        EditRights = EditTagToAttribute,
        id311_Tags = ObjectLinkAccessTag,
        Directories = FileDirectories,

        // Users of the operating day, joined to the roles of an object route; its database id is not given in the code
        UserByOperatingDay = -1,

        // Bank products' and agreements' user collections whose database ids are not given in the code
        AmountParticularization = -1201,
        BHVPLED = -1202,
        BranchGrattedCreditIssuanceAccountGroupType = -1203,
        CR_ProductRepaymentOrder_TariffType = -1204,
        REPEATED_PERIOD_START_METHODS = -1205,
        ReportTemplateGroups = -1206,
        Tarifftype = -1207,
        KindOfDirectory = -26003,
        ВидыИмущества = -26016,
        AvailableNeedsFromEnsuring = -1301,
        CreditDebtTypesG6 = -1302,
        // Agreement screens' and address user collections whose database ids are not given in the code
        CMNSDefinitions_497 = 497, // its id is given in its name
        BaseRateType = -21001,
        CLIENT_FINANCIAL_POSITION = -21002,
        LOAN_SERVICING_QUALITY = -21003,
        NoInfoRegionOrCity = -21004,
        NoInfoRegionOrCityType = -21005,
        NoInfoArea = -21006,
        NoInfoAreaType = -21007,
        NoInfoCity = -21008,
        NoInfoCityType = -21009,
        NoInfoPlace = -21010,
        NoInfoPlaceType = -21011,
        PledgeList_CreditTargetList = -21012,
        RAccessTag = -21013,
        RelationsCustomerRatingSegment = -21014,
        RelationsCustomerRationgBank = -21015,
        StateCollection = -21016,
        TarifSchemePurpose = -21017,
        TypeTarifMovingMoney = -21018,
        UC_GROUPLIST = -21019,
        // The staff codes of the NTOC selector; its collection id is not given in the code
        StaffCodeInfo = -27041,
        // The business process areas of the typical operations; its collection id is not given in the code
        BusinessProcessesAreaCollection = -27042,
        ProductReportGroups = ReportTemplateGroups,
        Tariff = Tarifftype,
        BarQualityIndicator = TypesOfQualityBars,
        RFEE_FeeType = UserFeeTypes,
        // Normative rate types of the user list; its database id is not given in the code
        NormativeRateTypes = -23151,
        // Financial monitoring lists whose database ids are not given in the code
        SuspiciousOperationsGlobalVocabularyType = -23152,
        SuspectOperation_MandatoryControl_Reserve = -23153,
        SuspectOperation_MandatoryControl_Code4007 = -23451,
        SuspectOperation_MandatoryControl_Code8001 = -23452,
        SuspectOperation_MandatoryControl_Code9001 = -23453,
        SuspiciousOperationOpinions = -23454,
        // The stop-list option of how a changed client is checked; its database id is not given in the code
        USERCOLL_STOPLIST_OPTIONS_FOR_SUBJECT_CHECK_FOR_CHANGE = -23455,
        // Ligature templates of the bars of gold, silver, platinum and palladium; their database ids are not given in the code
        AuLigatureTemplates = -23456,
        AgLigatureTemplates = -23457,
        PtLigatureTemplates = -23458,
        PdLigatureTemplates = -23459,
        // Payment screens' user collections whose database ids are not given in the code
        NtocCollection = -22201,
        UseToken = -22202,

        // Legal entities' collections under the names their callers use
        BP_ASSUSS_USER = LegalAccessTag,
        BP_BASIS_ACTIVITY = OrganizationActivityBasis,
        AccessTag = LegalUnitAccessTag,
        CONST_CARD_AC_TAG_COLLECTION = CardRangeAccess,
        // Legal entities' user collections whose database ids are not given in the code
        LegalPost = -20002,
        // Agreements' user collections whose database ids are not given in the code
        Decisions2SetOnRequest = -20015,
        // Remittances' and early repayments' user collections whose database ids are not given in the code
        NullableAmountProvider = -26201,
        DosrPogCancellationReasonList = -26202,
        // Card screens' user collections whose database ids are not given in the code
        SPDistricts = -24101,
        // The conditions a trust on special terms may take; its database id is not given in the code
        TrustAvailableConditions = -26600,
        // The reasons an agreement is closed for; its database id is not given in the code
        AGREECLOSEREASON = -26903,
    }
}
