namespace QUARATOR.Collection
{
	/// <summary>
	/// Reference-book type codes; each member carries an explicit code, so the order does not
	/// matter, but the numbers must stay as they are.
	/// </summary>
	public enum RStandardCollectionTypes
	{

		/// <summary>
		/// Zero, so default(RStandardCollectionTypes) is DescriptionOfDirectory.
		/// </summary>
		DescriptionOfDirectory = 0,
		/// <summary>
		/// Codes are not contiguous; 1 is not used.
		/// </summary>
		PeriodTypes = 2,
		FormDocumentTypes = 3,
		SubscribeObjectTypes = 4,
		AgreeClientDocumentType = 5,
		/// <summary>
		/// Типы объектов классфикатора "Классификатор Типов Объектов Системы (Standard Object Types)" id = 6
		/// </summary>
		StandardObjectTypes = 6,
		PeriodSuffixTypes = 7,
		/// <summary>
		/// Типы объектов классфикатора "Классификатор Типов Объектов Системы (Standard Object Types)" id = 206 (типы только для р-таблиц обл. документов)
		/// </summary>
		StandardObjectTypesHaveAccount = 206,
		ClientAgreeStates = 12,
		CashSymbols = 13,
		NormiliseInterestRates = 14,
		FinancialDocumentCode = 17,
		FileExchangeFormatTypes = 19,
		TransitionSystemName = 55,
		NonResidentCurrencySources = 63,
		DopInfoSystemName = 69,
		LegalActivityCategories = 72,
		LegalTypicalAgreeCategories = 73,
		PaymentCanal = 74,
		PaymentOrder = 76,
		TypesProvision = 79,
		TypesOfPayment = 80,
		DateTypes = 82,
		RiskGroupCode = 83,
		ValutCashSymbol = 84,
		OfRepaymentScheduleTypes = 86,
		OfRepaymentScheduleProcentTypes = 87,
		BankProductTOCCbyfl = 85,
		PaymentBase = 93,
		PaymentType = 94,
		ContactInfoSystemNames = 96,
		StandardFeeTypes = 97,
		BankConfigParameters = 100,
		AppServers = 101,
		TypicalErrandCategories = 102,
		FinancialStreamTypes = 103,
		ProviderTypicalMessageDirection = 105,
		ProviderMessageDirection = 107,
		ProviderTypicalMessageFlags = 106,
		LegalAgree = 109,
		TaxBonanzaCategories = 110,
		SourceIdTypes = 113,
		TreasureCategories = 114,
		TreasureUnits = 115,
		TreasureMaterials = 116,
		SubGroupElementAccountPlan = 117,
		ProcedureIssuingStatements = 123,
		NotificationSendingChannelTypes = 125,
		StoplistAddressTypes = 126,
		StoplistIdentDocTypes = 128,
		ClassifierOfOrganizationalForm = 134,
		ClassifierPatternOfOwnership = 135,
		/// <summary>
		/// 515 is declared here, out of numeric order; keep every code distinct, because a code
		/// shared by two members makes ToString ambiguous.
		/// </summary>
		ClassificationOfFinancialEconomicActivity = 515,
		/// <summary>
		/// The digits are part of the name and not a code.
		/// </summary>
		OperationCodes1481 = 136,
		OptionsCalculatIngInterestAccount = 137,
		CalendarTypes = 139,
		DBFLoadDictionaryType = 140,
		ExternalSystemMessages = 146,
		ExternalSystemResponseClass = 147,
		AgreeAccountTariffType = 149,
		SchedulePlannedRepayTariffTypes = 150,
		TypeFixedAmount = 151,
		WhoProvidedStatements = 153,
		ObjectSubscribeEvents = 154,
		PeriodicityStatements = 156,
		ExternalSystemNames = 164,
		TypicalEventHandlers = 165,
		NaturalPersonTypicalAgreeCategories = 173,
		PayOutMethod = 175,
		FeaturesOfProduct = 176,
		GroupsOfLoansByTargetPurposes = 177,
		ReasonsOfCancellation = 180,
		MOPSchemCalcualtionFeatures = 184,
		CardSourceDocClassifier = 209,
		TypicalServices = 212,
		ExternalSystemTransportTypes = 213,
		BusinessEventTypes = 217,
		SettlementPositionTypes = 224,
		TypicalInformationMessagesConstantNames = 226,
		ResidencyTypes = 227,
		UserPositionTypes = 232,
		UsedSystems = 233,
		AddressReferenceBookLevels = 236,
		NetworkAddressClassifier = 237,
		PlHandlerExecuteFormats = 240,
		UnitsOfMass = 243,
		StoplistTypes = 244,
		LogLevels = 252,
		TypicalProductAndMetadataTypeCorrespondence = 256,
		/// <summary>
		/// From here the members are no longer in numeric order; search by value before adding a
		/// code.
		/// </summary>
		PaymentPayTypes = 502,
		BankProductTOCC = 68,
		NotificationKeepingMessages = 246,
		PayConditionForAccept = 507,
		PaymentTemplateRecipientTypes = 222,
		PaymentTemplateDirections = 223,
		PaymentTemplateDestinationTypes = 258,
		ErrorLevelTypes = 118,
		LegalTrustConditionsDefault = 259,
        DepositProductProperties = 260,
        CardBlockInsertionReasons = 160,
        IdCOA = 511,
        ElemAccPlanLevel = 512,
        ProtocolTypes = 167,
        /// <summary>
        /// Name kept as it stands; the value is 152.
        /// </summary>
        T68P003 = 152,
        AccountCategory = 8,
        OperationCode113i = 127,
		/// <summary>
		/// Виды реестровых электронных документов (Репозитарий документов)
		/// </summary>
        RepositoryXMLDocumentTypes = 189,
        BusinessRole = 133,
        SignLevel = 513,
         /// <summary>
         /// Trailing whitespace before the comma is harmless.
         /// </summary>
         AccountCBTypes = 516	,
         SWIFTErrorCodes = 518,
         SWIFTAssignments =520,
         SWIFTFinSubType =522,
         SWIFTBEI  =523,
        SWIFTPaymentSystems = 524,
        SWIFTOrganizationDepartmensTypes = 525,
        CardRangeProperties = 190,
        SWIFTClearingSystems = 527,
        SWIFTOptions = 528,
        SWIFTTypicalMessages = 529,
        IncomeExpensesSymbols = 530,
        SWIFTMessagesBankInstructions = 531,
        HAVINGS_CATEGORY = 533,
        NamedListOfChoiceSystemNames=239,
        CheckRKOState = 534,
        TypeDevices = 32,
        ScheduleTypeSystemNames = 111,
        JOURNAL_FORMAT = 25,
        PINPAD_TYPES = 119,
        SWIFTTypicalMessagesSequences = 536,
        /// <summary>
        /// The digits in the name are part of the name, not the code.
        /// </summary>
        TaxMessages365PErrorsCodes3_0 = 540,
        TypesRegularPeriodicActivity = 181,
        TypicalAccountingTransactionDocumentGroups = 57,
        DaData = 550,
        MVKDecisionsTypes = 549,
        MVKDecisionsKinds = 548,
        MVKDesicionsListTypes = 547,
        CancelMessages550CancelReasonsCodes=551,
        QRCodes = 542,
        DirectionFeeList = 121,
        SpecialRestrictions = 191,
        Category_Authority_Trustagree = 553,
        /// <summary>
        /// Last member; it needs no trailing comma.
        /// </summary>
        CBRF_Restruct_TypeCodes = 284,

		// Other names of the same collections, as the callers use them
		ProtocolType = ProtocolTypes,
		RepositorXMLType = RepositoryXMLDocumentTypes,
		C217_RUL_EventType = BusinessEventTypes,
		ApplicationServer = AppServers,
		EventTypes = ObjectSubscribeEvents,
		MemberTypes = SubscribeObjectTypes,
		ExchangeFormatType = FileExchangeFormatTypes,
		TFS137075_LogLevels = LogLevels,
		ExternalSystemName = ExternalSystemNames,
		ExternalSystems = ExternalSystemNames,
		ObjectType = StandardObjectTypes,
		MDB_OBJECT_TYPES = StandardObjectTypes,
		// The object types a certificate's owner is chosen from (workstations, employees), by their type ids
		AnyEmployee = StandardObjectTypes,
		BusinessRoles = BusinessRole,
		PeriodDuration = PeriodTypes,
		PeriodType = PeriodTypes,
		// The order of the legal payment sorts; its collection id is not given in the code
		PP_PAYMENT_SORTS_SPECIFY_ORDER = -27040,

		// Agreement types and the roles of an object route; their database ids are not given in the code
		AgreeTypes = -1,
		ListRoles = -2,

		// Bank products' collections, under the names their callers use
		RCollection = DescriptionOfDirectory,
		BranchList = LegalActivityCategories,
		TaxBonanzaList = TaxBonanzaCategories,
		RInterestAccountCalcVariant = OptionsCalculatIngInterestAccount,
		QUARATORAgreeAccountCalcMethodCollection = OptionsCalculatIngInterestAccount,
		TypeOfScheduleLoanRepayment = OfRepaymentScheduleTypes,
		TypeOfRepaymentLoanSchedule = OfRepaymentScheduleTypes,
		TypeOfScheduleInterestRepayment = OfRepaymentScheduleProcentTypes,
		Tarifftype = AgreeAccountTariffType,
		Tariffrepaymentscheduletype = SchedulePlannedRepayTariffTypes,
		TimeUnits = PeriodTypes,
		TimeUnitConstant = PeriodTypes,
		RiskGroup = RiskGroupCode,
		AGREE_STATE = ClientAgreeStates,

		// Bank products' and agreements' collections whose database ids are not given in the code
		BankProductOwnerList = -1201,
		BankingAccomodationCategory = -1202,
		BankingAccomodationCategoryTemp = -1203,
		LoanQualityCategories = -1204,
		LoanQualityCategory = LoanQualityCategories,
		CreditQualityCategory = LoanQualityCategories,
		CreditRepaymentOrderTariffType = -1205,
		CreditTA_Category = -1206,
		DebtTypeForCreditRepaymentOrderAndStreamIncoming = -1207,
		LOAN_PERIOD_GRACE_PERIODE_UNIT_TYPE = -1208,
		PARTNER_BALANCE_OWNER_TYPE = -1209,
		PERIOD_START_METHOD = -1210,
		RAccountCBClassifier = -1211,
		RCollectionDetail = -1212,
		R_ACC_ANALYTIC_GROUP = -1213,
		AmountParticularization = -1214,
		TypesOfCollateral_Ensuring = -1215,
		CBClassifiers = -1301,
		CapitalRepaymentSchedule = -1302,
		DebtTypeParameterRepaymentOrder = -1303,
		Durations = -1304,
		FillingQueueRepaymentInterestType = -1305,
		ReportTypeDict = -1306,
		Tariff = -1307,
		TradeCreditManagementPeopleSchedule = -1308,
		ValueTypes = -1309,
		YesNoRefusal = -1310,
		ACCOUNT100 = -901,
		ChargeType = -902,
		DayType = -903,
		KindMTarifShema = -904,
		rctRefundTypes = -26004,
		TypicalTrustedpowerInterfaceCategory = -26005,
		// The typical trust authority screen's names for the same collections
		TrustAgreeAuthorityСategory = Category_Authority_Trustagree,
		RecipientTypes = PaymentTemplateRecipientTypes,
		// The sources of a financial monitoring request and the kinds of a trust agreement's client; their database ids are not given in the code
		MessageSourceTypes = -26613,
		ClientType = -26615,
		ВидыИмущества = -26017,
		rctTransTableID = -26018,
		CollectionOfPayerType = -26019,
		rctRejectReasonType = -26100,
		// The codes of the currency operations; the name gives the collection's id
		RCollection_0037 = 37,
		SourceTypeStatementGARP = -26500,
		MOPParameters = -905,
		NotResidentPaymentDirections = -906,
		PaymentDirectionFee = DirectionFeeList,
		SSYDA_QUALITY_RATING = -908,
		ScheduleType = -909,
		SystemSheduleDocumentPaternRisk = -910,
		TypesOfCollateralNDInventory = -911,
		sctLoanAndDebitPlan = -912,
		sctTimeInterval = -913,

		// Financial registers' collections whose database ids are not given in the code
		TypeOfSourceObjectOfRIDFilter = -1401,
		AccountingPlanAccountType = -1402,
		BusinessObjectExtendPropertyStructure = -1403,
		RegionalTypes = -1404,
		// Provider services' collections whose database ids are not given in the code
		TypicalProviderMessageConstantNames = -1501,
		OutOfBankDirection = -1502,
		ApplicationState = -1503,
		// Financial collections whose database ids are not given in the code
		BarMaterial = -23101,
		BarSourceOperationType = -23102,
		NormativRateTypeForTax = -23103,
		AccountTreeTypes = -23104,
		RFEE_OPERATION_LIST = -23105,
		ST_RQCODEINVENTORY = -23106,
		// The account plan's flags, the account categories and the object types hidden from the account card;
		// their database ids are not given in the code
		AccountPlan = -23483,
		AccountCategories = -23484,
		InvisibleObjectTypes = -23485,
		UnitOfMass = UnitsOfMass,
		TreasureCategory = TreasureCategories,
		USER_TreasureCategory = TreasureCategories,
		// Payment, provider service and data export screens' collections whose database ids are not given in the code
		CheckReceiptsReasons = -22101,
		FinancialPS = -22102,
		TnQRCodeParameters = -22103,
		ContactInfoKindsForNotification = -22104,
		EmailAddresses = -22105,
		NotificationSystemCollection = -22106,
		SWIFTTYPICALMESSAGE = -22107,
		// Card collections whose database ids are not given in the code
		ClearDebitCashType = -24011,
		DefaultCardAction = -24012,
		// Legal entities' collections under the names their callers use
		BP_CODES_PER_CLASSIFIER_OF_FORMS_OF_ORGANIZATIONAL = ClassifierOfOrganizationalForm,
		BP_CODES_PER_CLASSIFIER_OF_FORMS_OF_OWNERSHIP = ClassifierPatternOfOwnership,
		// Legal entities' collections whose database ids are not given in the code
		CB_SECTOR_NUMBERS = -20001,
		// Agreements' collections whose database ids are not given in the code
		HC1849A0_OBJ_TYPE = -20016,
		sctBCDL = -20017,
		N38 = -20018,
		// Provider services' collections under the names their callers use
		MutualSettlementType = SettlementPositionTypes,
		// Provider services' collections whose database ids are not given in the code
		DeliveryMode = -20019,
		OutOfBankSendMode = -20020,
		WorkflowSendingPackageType = -21700,
		IntraBankOperationsCode = -22108,
		U2020130Option = -22109,
		SWIFT_MT202Fields = -22110,
		SWIFTLegalPaymentAssignmentTypes = -22111,
		QRCODE_FIELD_ID = -22112,
		// The monetary control's reasons of denial (SWIFT operations); its collection id is not given in the code
		rsctDeniedReasons = -26200,
		// The remittances' transfer types; its collection id is not given in the code
		RemittanceTransferTypes = -26208,
		// Owners of the department accounts (MBST), whose collection id is not given in the code
		MBST = -25106,
		// The address and data cleaning service's user settings (token, secret) and connection (token, address); their
		// database ids are not given in the code
		TCDaDataUserSettings = -27206,
		DaDataConnectParam = -27207,
		// The sources of a request to the financing structure (FBS); its collection id is not given in the code
		FBS_QuerySourceType = -26636,
		// The modes of keeping collected e-mail notification messages; its collection id is not given in the code
		EmailNotificationKeepingMessageMode = -22887,
		// The bank's rate types that a normative rate takes; its collection id is not given in the code
		BANK_RATE = -23804,
		// The tax payment's reasons and types, and the purposes of trade transactions, that the credit and debit payment
		// orders offer; their collection ids are not given in the code
		TaxPaymentReasons = -22918,
		TaxPaymentTypes = -22919,
		PurposesOfTradeTransactions = -22920,
		// The payment conditions that the collection order (inkasso) of the debit payment offers; its collection
		// id is not given in the code
		PayConditionsForInkasso = -22921,
		// The ISRS actions a card block type offers; the block type reads its stored ones back from DefaultCardAction
		EmbossingRequestISRSTypes = DefaultCardAction,
		// The groups of typical accounting documents; its collection id is not given in the code
		GroupTypicalAccTrDoc = -23901,
		// The currency restriction codes that the currency register templates of a posting scheme offer; its
		// collection id is not given in the code
		DTS_CURR_RESTRICTION_CODES = -23871
	}
}
