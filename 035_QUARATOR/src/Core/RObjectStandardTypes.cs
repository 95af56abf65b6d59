namespace QUARATOR.Core
{
    /// <summary>
    /// Стандартные типы объектов системы.
    /// </summary>
    public enum RObjectStandardTypes : long
    {
        //ИНСТРУМЕНТАЛЬНЫЕ ТИПЫ
        Unknown = 0, // это значение возвращается функцией COM_USR.GetObjType, когда по ID объекта не удается определить значение TypeID.

        // Типы метаданных

        BusinessClass = -1,
        /// <summary>
        /// Negative values are metadata types. Positive values are business object types. Unknown
        /// (0) means the type could not be determined.
        /// </summary>
        TableClass = -13,
        StructClass = -22,
        ProductBasedClass = -17,
        BusinessAgreeClass = -18,
        Domain = -2,
        Attribute = -3,
        IndicatorAttribute = -19,
        AttributeTypicalLink = -20,
        Method = -4,
        State = -5,
        Transition = -6,
        OperationParameter = -8,
        HiddenDomain = -9,
        TypeTableRealization = -10,
        TypeHistoryRealization = -15,
        AttributeRealization_TableField = -11,
        AttributeRealization_DopInfo = -7,
        AttributeRealization_TypeProperty = -14,
        TreeConditionValidationRule = -12,
        TreeConditionReportBasedValidationRule = -16,
        AuditRule = -21,

        /// <summary>
        /// Values are stored codes and must not be renumbered.
        /// </summary>
        RegisteredClient = 8,
        NaturalClient = 612,
        ClientByOperation = 613,
        LegalClient = 99,
        Dictionary = 41,
        Currency = 203,
        Report = 616,

        //Unsorted

        ClientAgreement = 101,
        /// <summary>
        /// Members in this part are not in numeric order.
        /// </summary>
        ContactInfo = 23,
        AnalyticalAccount = 105,
        ConsolidatedAccount = 106,
        JuridicalAgreement = 109,
        // Agreements under the names their classes use; a client credit agreement is stored as 770
        Agree = ClientAgreement,
        PhysicalAgree = ClientAgreement,
        LegalAgree = JuridicalAgreement,
        ClientCreditAgree = 770,
        TypicalOperation = 102,
        TypicalPhase = 103,
        TypicalActivity = 116,
        TypicalReglament = 117,
        VirtualClient = 676,

        /// <summary>
        /// Reglament variant with its own timetable, code 677.
        /// </summary>
        TypicalReglamentWithEmbeddedTimetable = 677,

        CreditRequest = 190,

        TypicalLink = 602,
        TypicalLinkRole = 1207,
        TypicalLinkMember = 1208,

        Link = 632,

        Remittance = 200,
        OperationDocument = 115,
        OperationPhase = 202,
        // The bank operation, as the events of an operation and the operation monitors name its object type
        BankOperation = OperationPhase,
        TypicalRestriction = 610,
        BankProduct = 666,

        AbstractDocument = 600,
        Clip = 604,
        PayOrderDocument = 606,
        PayOrderCommission = 607,

        Trust = 104,

        GuardianshipDocument = 146,
        MinorRepresentativeDocument = 147,

        Testament = 667,
        ProbateCaseDocument = 776,
        NotarialTestamentDocument = 777,

        ReglamentTaskGroup = 118,
        ReglamentTask = 119,


        StructuralBankDepartment = 728,
        Bank = 130,
        Bank_T70 = 140,
        Branch = 131,
        Department = 132,
        Division = 133,

        DiagramNode = 141,

        Workstation = 100,
        Employee = 110,
        EmployeeRole = 220,

        Restriction = 197,

        StoplistEntry = 221,
        ClientStoplistInfo = 222,
        Stoplist = 223,
        StoplistMatch = 224,
        StoplistSearchMask = 225,
        StoplistSearchMaskForRegisteredClient = 226,
        StoplistSearchMaskForLegalClient = 227,
        LegalClientStoplistInfo = 228,

        OptionsSet = 230,
        ProductOptionsSet = 231,

        TypicalAccountingTransactionDocument = 704,
        DefinitionOfAccount = 706,
        TypicalAccountingDocument = 714,

        /// <summary>
        /// The 100xx range of codes. The name spellings are part of the type's public contract and
        /// are used as written.
        /// </summary>
        AnaliticalSign = 10014,
        AnaliticalSingGroup = 10013,
        AnaliticalSingValue = 10020,
        AccountingDocument = 10010,
        AccountingBalance = 10028,

        // финансовые объекты системы (на некоторые типы ниже может ссылаться неиспользуемый код ПО типу Remittance, использовать в коде можно только нижеперечисленные)
        PrimaryDocument = 10029,
        /// <summary>
        /// These financial types follow PrimaryDocument (10029) in sequence, from 10033 to 10043.
        /// </summary>
        BalanceMemOrder = 10033,
        BankOrder = 10034,
        Payment = 10035,
        PaymentRequest = 10036,
        PayOrder = 10037,
        InkassPayment = 10038,
        InCashOrder = 10039,
        OutCashOrder = 10040,
        CashPaymentOrder = 10041,
        Receipt = 10042,
        BagBill = 10043,


        Country = 42,

        ConditionTree = 700,
        ConditionTreeFunction = 744,

        TypicalDatabaseTableComponent = 732,
        TypicalPLSQLPackageComponent = 733,
        TypicalDatabaseTypeComponent = 734,
        TypicalExecutableFileComponent = 735,
        TypicalSubsystemComponent = 736,
        TypicalDeploymentProductComponent = 737,

        TypicalReportTemplateFileComponent = 752,

        DebitPayment = 743,

        PaymentOrderSourceDoc = 745,

        Organization = 150,
        ArrestDocument = 196,

        NaturalWithoutIdentification = 639,

        Dealer = 1092,

        ScheduleTask = 657,
        ScheduledOperation = 1228,
        ExternalSystemSubscribeObject = 658,
        ExternalSystem = 11,

        CorrespondentAcount = 767,

        BankCorrespondent = 769,

        PayRequest = 754,

        IncassoPaymentOrder = 755,

        PaymentOrder = 758,
        MemorialOrderBalance = 765,
        MemorialOrderNoneBalance = 766,
        BankPayOrder = 772,
        CorrectionMemorialOrder = 773,

        StornoMemorialOrder = 793,

        Client_Identity_Card = 782,

        /// <summary>
        /// TypicalMenu is 210 in this enum. It is also 214 in RUserCollectionTypes, which is a
        /// separate set of codes.
        /// </summary>
        TypicalMenu = 210,
        MainMenu = 213,
        // The additional main menu, the separated menu, the type and operation catalogs and the
        // numbered operation menu; their type ids are not given in the code
        AdditionalMainMenu = -27020,
        SeparatedMenu = -27021,
        TypeCatalog = -27022,
        OperationCatalog = -27023,
        NumOperationMenu = -27024,
        ReportMenu = 212,
        /// <summary>
        /// Has the same value (1195) as AutostartMenu, so the two names are interchangeable and
        /// cannot be told apart at run time.
        /// </summary>
        StartMenu = 1195,
        PaymentMenu = 211,
        PaymentMenuForExternalSystem = 216,
        TypicalContextMenu = 215,
        ExternalSystemUserCertificate = 22,

        DocumentInCardFile = 790,

        JuridicalAgreementRKO = 801,

        BudgetPayment = 792,

        AcceptDocument = 894,

        /// <summary>
        /// Has the same value (804) as InAdvanceGivenOutAcceptDocument. Converting 804 to text
        /// gives only one of these names.
        /// </summary>
        AcceptDocumentInAdvanceGivenOut = 804,

        ReportDescription = 10057,

        ExtraPayment = 10,
        PaymentTemplate = 214,

        OesBase = 779,
        LegalByOperation = 900,
        OesSuspectOperation = 902,
        OesRejectEventBase = 903,
        OesFreezeInspectionResults = 904,
        OesFreezeAssets = 905,
        TypicalBankPromoAction = 907,
        OesNaturalMember = 912,
        OesLegalMember = 913,
        OesUnknownTypeMember = 914,
        OesRejectMakeAgreement = 916,
        OesRejectPerformOperation = 917,
        OesTerminateAgreement = 918,

        FrozenAccountDocument = 922,

        LegalTrust = 923,

        /// <summary>
        /// Duplicate of AcceptDocumentInAdvanceGivenOut (804).
        /// </summary>
        InAdvanceGivenOutAcceptDocument = 804,

        TaxProfitCode = 932,
        TaxDeductionCode = 933,

        TypicalOperationDocument = 952,
        FinancialAccountingSxema = 1178,
        FinancialAccountingSxemaNoBalanse = 1179,
        TypicalOperationDocumentReportBased = 703,

        TaxMessage = 897,
        RAccointingPlan = 663,
        RAccointingPlanAccount = 940,
        TaxProfit = 938,
        TaxDeduction = 939,
        TaxPayment = 980,

        ProtocolRecord = 984,

        PaymentSystemMember = 9,


        ConfigurationParameter = 990,
        /// <summary>
        /// Small positive codes such as 16 and 9 are valid types. They are not special values.
        /// </summary>
        SystemInstance = 16,

        TypicalNamedListOfChoice = 10021,
        NamedListOfChoice = 934,
        RAccountType = 920,

        DocumentRoute = 994,

        Terminal = 20,

        BackgroundProcess = 1028,

        BaseObjectGroup = 617,
        ClientLoanGroup = 19,

        BankruptcyCase = 1033,
        RepaymentSchedule = 15,
        Errand = 112,
        TypicalErrand = 111,
        ClientAgreeProduct = 170,
        JuridicalAgreeProduct = 180,
        TariffSchema = 32,

        CutOfHistory = 1035,

        NominalAccountDocument = 1050,
        TariffMethod = 1058,

        Legal_Representatives_Powers_Groups = 1066,

        BankCard = 160,
        GRAPH_CARD = BankCard,

        RSWIFTMessage = 10066,
        ExternalAccount = 300,

        PlaceDeposit = 120,
        Vault = 135,
        CachOffice = 136,
        CachOfficeOut = 137,
        Exchange = 138,

        OesSuspectInformationInfo = 1090,
        CreditPayment = 784,
        CreditIncassoPaymentOrder = 785,
        CreditPayRequest = 787,
        CreditPaymentOrder = 786,

        RSWIFTMessageTypicalField = 10069,


        RIndividualMenu = 1108,
        RReportTransition = 1109,
        RReportTransitionOnReport = 1110,
        RReportTransitionOnOperation = 1111,

        BaseConversionDeal = 1081,
        TestDescription = 1080,
        Test = 1115,
        TestGroup = 1114,
        RAccountAgreement = 795,
        ExecuteProfile = 1116,

        Agreement = 791,

        Havings = 1128,
        MovablesHavings = 1135,
        Overoader = 1155,
        EstateHavings = 1132,
        PaperHavings = 1137,

        PledgeCertificate = 1145,

        AuthorisationMessage = 204,
        CardTransaction = 60,
        ScheduleType = 154,
        ScheduleTemplate = 155,
        // A range of a schedule's content; the schedule types run 154 (type), 155 (template),
        // 156 (type link), 157 (range), 158 (object schedule)
        ScheduleRange = 157,
        CollectArrestedDocument = 1175,

        CollectCancelDocument = 1216,

        PodFT = 1180,
        SchemaMOP = 31,
        SchemaPreferentialPeriodCredit = 1184,

        FileSluiceSetting = 973,
        CardDesign = 781,
        CardRange = 4,

        CargGroup = 796,

        ReservFundsOrder = 1173,

        ClientIdentDocType = 44,

        RSWIFTOperation = 10065,

        ExchangeFileTypeSetting = 1030,

        ContactInfoType = 1159,

        TaxRegisterDocument = 1189,

        AddressType = 1158,

        OperationFee = 1165,
        CardTransactionReceivedReject = 1187,
        ConsolidatedAccountTree = 1196,
        ExchangeRate = 1164,

        QueryFBS = 1118,
        PortTree = 1197,
        AgreeTree = 1199,
        CreditRequestTree = 1200,
        /// <summary>
        /// Duplicate value with StartMenu (1195).
        /// </summary>
        AutostartMenu = 1195,
        ArrestCancelDocument = 1203,
        OSPEntryLoadable = 1204,
        OSPEntryEditable = 1205,

        RSWIFTMessageSystemTypicalField = 10079,

        RSWIFTMessageRule = 1002,

        RSWIFTCommonMessageRule = 1063,

        RSWIFTFieldsMessageRule = 1064,

        RSWIFTUserMessageRule = 1065,

        RegisterCardTransactions = 1036,
        Calendar = 713,

        PackTransactions = 1223,

        DetailedPosition = 1209,

        DebtRestructuringArrangement = 1231,

        DebtRestructArrangeParamsTypicalVariant = 1238,


        TrustAgreeAuthority = 1239,

        TrustAgree = 1236,
        // Placeholders for the database's keys
        AgreeCloseDoc = -26001,
        TypicalTrustedpowerInterface = -26002,
        ROSPEntry = -26021,
        RUnifiedOSPEntry = -26022,
        TrustManagement = -26541,
        RD_STP_DOC__BAIL_PLAT_POR = -26542,
        // The owner of the trust over the servicing of an account: the current transaction
        CurrentTransaction = -26850,

        /// <summary>
        /// Code 10080, the highest value in the 100xx range.
        /// </summary>
        RCreditSWIFTOperation = 10080,

        // Other names of the same types, as the callers use them
        None = Unknown,
        Type = BusinessClass,
        MetadataType = BusinessClass,
        BaseDBTable = TableClass,
        BaseDBTableMetaDataType = TableClass,
        ProductBasedType = ProductBasedClass,
        AgreementKind = BusinessAgreeClass,
        AgreementMetadataType = BusinessAgreeClass,
        MetaDataTypes_Attributes = Attribute,
        MetaDataTypes_Indikator = IndicatorAttribute,
        Indikator = IndicatorAttribute,
        AttributeTypicalLinkMetadata = AttributeTypicalLink,
        MetaDataTypes_Methods = Method,
        MetaDataTypes_States = State,
        MetaDataTypes_Transitions = Transition,
        StateTransition = Transition,
        TypeTableReal = TypeTableRealization,
        RTypeTableRealization = TypeTableRealization,
        TypeHistoryReal = TypeHistoryRealization,
        RTypeHistoryRealization = TypeHistoryRealization,
        TableField = AttributeRealization_TableField,
        Type_TableColumnsMetadataType = AttributeRealization_TableField,
        DopInfo = AttributeRealization_DopInfo,
        AttributeDopInfo = AttributeRealization_DopInfo,
        Type_DopInfoMetadataType = AttributeRealization_DopInfo,
        CSharpTypeProperty = AttributeRealization_TypeProperty,
        MetaAttrCSharpProperty = AttributeRealization_TypeProperty,
        Type_PropertyMetadataType = AttributeRealization_TypeProperty,
        MetaDataTypes_ConditionValidationRule = TreeConditionValidationRule,
        ValidationRuleConditionTree = TreeConditionValidationRule,
        MetaDataTypes_ReportConditionValidationRule = TreeConditionReportBasedValidationRule,
        TreeConditionReportBasedValidationRuleStandardType = TreeConditionReportBasedValidationRule,
        MetaDataTypes_Audit = AuditRule,
        ClientType = RegisteredClient,
        Certificate = ExternalSystemUserCertificate,
        NPSMember = PaymentSystemMember,
        LegalPerson = LegalClient,
        TransferSystemPaymentMember = Organization,
        otOperation = TypicalOperation,
        otTypicalLink = TypicalLink,
        ObjectLink = Link,
        tpOverloader = Overoader,
        TYPTREG = TypicalReglament,
        RTypicalReglament = TypicalReglament,
        TypeReglamentTaskGroup = ReglamentTaskGroup,
        TOPIC_TYPCL_OP_DIAG = DiagramNode,
        EXECUTE_PROFILE = ExecuteProfile,
        ExecuteProfileType = ExecuteProfile,
        RORDER_RESTRICT = Restriction,
        RSTAND_TYPE_RESTRICTION = Restriction,
        RSTAND_TYPE_ACCOUNT = AnalyticalAccount,
        Account = AnalyticalAccount,
        ObjectRoute = DocumentRoute,
        GroupObjectTypeID = BaseObjectGroup,
        SystemInstanceX = SystemInstance,
        ConditionTreeType = ConditionTree,
        DatabaseTable = TypicalDatabaseTableComponent,
        PLSQLPackage = TypicalPLSQLPackageComponent,
        DatabaseType = TypicalDatabaseTypeComponent,
        DLL = TypicalExecutableFileComponent,
        TypicalDLLComponent = TypicalExecutableFileComponent,
        Subsystem = TypicalSubsystemComponent,
        SubSystemComponent = TypicalSubsystemComponent,
        TypicalSubSystemComponent = TypicalSubsystemComponent,
        DeploymentProduct = TypicalDeploymentProductComponent,
        ReportTemplate = TypicalReportTemplateFileComponent,
        ReportTemplateFile = TypicalReportTemplateFileComponent,
        Report2ReportTransition = RReportTransitionOnReport,
        Report2OperationTransition = RReportTransitionOnOperation,

        // Types with no code of their own above; their database ids are not given in the code.
        // Metadata types of the metadata editors
        BaseMetaDataObject = -1001,
        Action = -1002,
        UserAction = -1003,
        EventClass = -1004,
        ObjectType = -1005,
        GroupClass = -1006,
        Entry = -1007,
        Workflow = -1008,
        EntryRights = -1009,
        ObjectRights = -1010,
        // UBP C# class; its events drop the XAML template cache
        UBPCSharpClass = -27100,
        // Roots of the type trees
        BusinessTypeRoot = 5001,
        DBTableTypeRoot = 5002,
        BaseTable = 5003,
        BackOfficeDynamicType = 5004,
        ObjectSystem = 5005,
        OverloadCategoryType = 5006,
        RDocumentTypeNames_10 = 5007,
        // Groups of the system components
        TypicalDLLsGroup = 5010,
        TypicalDatabaseTablesGroup = 5011,
        TypicalDatabaseTypesGroup = 5012,
        TypicalDeploymentProductsGroup = 5013,
        TypicalPLSQLPackagesGroup = 5014,
        TypicalSubsystemsGroup = 5015,
        TypicalPhaseGroup = 5016,
        ReportTemplateFiles = 5017,
        // Links of a subsystem and of a report component
        Define = 5020,
        Reference = 5021,
        Register = 5022,
        MetaData = 5023,
        Source = 5024,
        PropertiesAndRestrictions = 5025,
        CollectionOfConstraints = 5026,
        Form = 5027,
        UserProfile_ = 5028,

        // A bank operation, as the operation engine tells operations from other objects; its id
        // is not given in the code
        BANK_OPERATION = -1101,
        /// <summary>
        /// Signatory of a legal entity. Its code is not given; this value matches no real type.
        /// </summary>
        rotLegalPost = -90001,
        /// <summary>
        /// Unit of a legal entity. Its code is not given; this value matches no real type.
        /// </summary>
        rotLegalUnit = -90002,
        // Member types of accounts (balance, off-balance, passive, active and revaluation accounts)
        // and of business objects, as the account definitions check them; their ids are not given
        // in the code
        AccountRecording = -23001,
        AccountRecOffBalance = -23002,
        AccountPas = -23003,
        AccountPasStp = -23004,
        AccountAct = -23005,
        AccountActStp = -23006,
        AccountActPas = -23007,
        AccountRevAct = -23008,
        AccountRevPas = -23009,
        AccountRevActPas = -23010,
        AccountRevStp = -23011,
        Business = -23012,
        TypeTypicalDocument = TypicalOperationDocument,
        TaxProfitRecord = TaxProfit,
        // Owners of a cut of history, under the names the object history screen uses
        Client = RegisteredClient,
        AccountType = RAccountType,
        RestrictionType = TypicalRestriction,
        RestrictionElement = Restriction,
        // The client's registration data, which the tax screens edit when no operation document is given
        ClientStandingData = RegisteredClient,
        // Owners of a cut of history whose codes are not given in the code
        CutOfHistoryElement = -23491,
        AccountGroup = -23492,
        CreditInterestRateValue = -23493,
        DepositInterestRateValue = -23494,
        OperationProhibitionAttribute = -23495,
        GeneratingEvent = -23496,
        // Payment screens' object types whose codes are not given in the code
        mt103Type = -22301,
        PaymentRequestOut = -22302,
        prioritypayorderType = -22877,
        InternalPayDoc = -22808,
        WorkContactInfo = -22810,
        // The periodical notification forms, a client's subscriptions to them, and a client's refusal of a channel; their codes are not given in the code
        PeriodicalTypicalEventNotificationForm = -22943,
        PeriodicalTypicalEventNotificationScoreForm = -22944,
        ClientPeriodicalEventSubscription = -22945,
        ClientPeriodicalEventSubscriptionScore = -22946,
        ClientNotificationUnsubscription = -22947,
        /// <summary>
        /// Post-reject card transaction. Its code is not given; this value matches no real type.
        /// </summary>
        PostRejectCardTransaction = -24010,
        /// <summary>
        /// The end of a restarted operation's transaction, as the card file's events name it. Its
        /// code is not given; this value matches no real type.
        /// </summary>
        Transaction_RestartedOperationEnd = -24114,
        /// <summary>
        /// Contract document of a bank product. Its code is not given; this value matches no real type.
        /// </summary>
        RProductContractDocument = -25009,
        /// <summary>
        /// Full-text XML document of the file repository. Its code is not given; this value matches no real type.
        /// </summary>
        RepositoryXMLDocument = -25100,
        // Legal entities and their units under the names their callers use
        JURIDICALPERSON = LegalClient,
        LegalTypeID = LegalClient,
        rotLegal = LegalClient,
        LegalUnit = rotLegalUnit,
        NaturalLegalUnit = rotLegalUnit,
        // Agreements' objects under the names their callers use
        BankClient = RegisteredClient,
        Document = AbstractDocument,
        NotarialTestamentDocuments = NotarialTestamentDocument,
        // Agreements' objects whose codes are not given; these values match no real type
        INTEREST_SCHEME = -20010,
        Service = -20011,
        RLegalCreditMBKTranshAgree = -20012,
        // The common users' agreement whose payment templates the communal payment offers to every payer; its code is not given
        CommonUserAgree = -22910,
        // The cash window and the branch's section that own a bank's own accounts, as the payment request tells them
        // apart; their codes are not given
        Window = -22911,
        BranchSection = -22912,
    }
}
