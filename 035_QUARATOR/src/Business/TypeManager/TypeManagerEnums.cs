using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager
{
	/// <summary>
	/// Oracle column data types. These are persisted codes: changing a value breaks the mapping of
	/// the metadata that is already stored.
	/// </summary>
	public enum OracleDataType
	{
        /// <summary>
        /// No type is set. This is the default value of the enum.
        /// </summary>
        None = 0,

        #region Общие типы данных
        /// <summary>
        /// Тип данных боольшого бинарного объекта. 
        /// Похож на Long, но не имеет большенства ограничений этого типа.
        /// </summary>
        Blob = 102,

        
        /// <summary>
        /// Тип данных большого текстового объекта. 
        /// Похож на Long, но не имеет большенства ограничений
        /// этого типа.
        /// </summary>
		Clob = 105,

        /// <summary>
        /// Тип данных даты
        /// </summary>
		Date = 106,

        /// <summary>
        /// Числовой тип данных Oracle
        /// </summary>
		Number = 107,
		
        /// <summary>
        /// Текстовый тип данных Oracle для хранения текста большого объема
        /// </summary>
        Long = 109,

        /// <summary>
        /// The raw binary counterpart of Long.
        /// </summary>
        LongRaw = 110,

        /// <summary>
        /// A date and time value with fractional seconds.
        /// </summary>
        TimeStamp = 123,

        /// <summary>
        /// Тип данных символьный
        /// </summary>
		Varchar2 = 126,
		
        /// <summary>
        /// Тип для XML-поля
        /// </summary>
		XmlType = 127,

		// VARCHAR and NVARCHAR2 columns, told apart from Varchar2 by the column checks; no database code for them is given in the code
		VarChar = 128,
		NVarChar = 129,
        #endregion
	}

	/// <summary>
	/// Тип тела этапа типовой операции
	/// </summary>
	public enum LanguagesOfScript
	{
        /// <summary>
        /// Нет
        /// </summary>
        None = 0,

        /// <summary>
        /// Код на Pure C#
        /// </summary>
        CSharp = 1,

        /// <summary>
        /// Код на PL/SQL
        /// </summary>
        PLSQL = 2,

        /// <summary>
        /// Код на SilverLight
        /// </summary>
        SL = 3,

        /// <summary>
        /// Код на Centura
        /// </summary>
        Centura = 4,

        /// <summary>
        /// Код с универсальным переводом на любой язык
        /// </summary>
		Universal = 255,

        // Other names of the same languages, as the operation engine and the editors use them.
        ssNone = None,
        CSharpScript = CSharp,
        CSScript = CSharp,
        Csharp30 = CSharp,
        PseudoCSharp = CSharp,
        ssDotNetAssembly = CSharp,
        PL = PLSQL,
        PLSql = PLSQL,
        PlSql = PLSQL,
        ssPLSQLScript = PLSQL,
        NativeSQL = PLSQL,
        SilverLight = SL,
        Silverlight = SL,
        Gupta = Centura,
        ssGuptaScript = Centura,
        All = Universal,
        // Script that the operation engine runs as C#; its code is not given in the code
        CxxScript = -1,

        // SQL of an additional attribute and of a table field
        SQL = PLSQL,
        TSQL = PLSQL,

        // Plain text, a formula, and the condition that makes a value mandatory; these have no code of their own above
        Text = 5,
        Formula = 6,
        Mandatory = 7,
        Oracle = PLSQL,
        // Other script languages and XPath; their database codes are not in the code
        JavaScript = 8,
        JScript = JavaScript,
        WinScript = 9,
        PhpScript = 10,
        XPath = 11,
        FoxPro = 12,
	}

    /// <summary>
    /// Описывает состояние операции
    /// </summary>
    public enum TransitionState
    {
        /// <summary>
        /// Разрешен
        /// </summary>
        Enabled = 1,

        /// <summary>
        /// Запрещен
        /// </summary>
        Disabled = 2
    }

    /// <summary>
    /// Описывает состояние связи
    /// </summary>
    public enum RTypicalLinkMemberState
    {
        /// <summary>
        /// Пользовательская связь
        /// </summary>
        UserDefined = -1,
        /// <summary>
        /// Tells whether a link is active. The values are compared with the stored state, so they
        /// must not change. UserDefined (-1) is set apart from these.
        /// </summary>
        NotActive = 0,
        Active = 1,

        // Other names of the same states, as the link collections use them
        stStateNull = NotActive,
        stState_1 = Active,
        ACTUAL = Active,
        InWork = Active,
        Object = Active,
        Source = Active,
        LINK_RIGHT_UNCONDITIONAL = Active,
        Current = Active,
        // A link changed in the screen and not yet saved; its code is not given in the code
        Modified = -22403,
    }

    /// <summary>
    /// Primitive value kinds. None (0) is the default when no kind is set.
    /// </summary>
    public enum RPrimitiveTypes
    {
        /// <summary>
        /// No kind is set.
        /// </summary>
        None = 0,

        /// <summary>
        /// Числовой
        /// </summary>
        Number = 1,
        /// <summary>
        /// Строковый
        /// </summary>
        String = 2,
        /// <summary>
        /// Дата
        /// </summary>
        Date = 3,
        /// <summary>
        /// Бинарный
        /// </summary>
        Binary = 4,
        /// <summary>
        /// Булев
        /// </summary>
        Boolean = 5,

        // Long text and integer parameters, told apart from String and Number by the parameter builders; no database code for them is given in the code
        LONGVARCHARType = 6,
        Int = 7,
        // Other names of the same types
        Bool = Boolean,
        DateTime = Date,
        Integer = Int,
        Decimal = Number,
        Double = Number,
        Float = Number,
        Undefined = None
    }

    /// <summary>
    /// Значения для функции METADATA_UTILS.Get_RESTRICT_USED_FOR
    /// Выбор типового ограничения по сбалансированности учёта
    /// </summary>
    public enum RRestrictUsedFor
    {
        /// <summary>
        /// Hidden from display lists, because it only marks that no purpose has been chosen.
        /// </summary>
        [NoDisplay]
        None = 0,
        /// <summary>
        /// Правило '1_ARST> Cуть.: Ограничение на основной счет договора (групповое по арестам)
        /// </summary>
        [DisplayString("Ограничение на основной счет договора (групповое по арестам)")]
        MainAccount = 1,
        /// <summary>
        /// Правило '1_ARSC'> Суть: Ограничение на основной счет договора по операциям с участием документа-владельца ограничения
        /// </summary>
        [DisplayString("Ограничение на основной счет договора по операциям с участием документа-владельца ограничения")]
        MainAccountWithOwnerDocument = 2,
        /// <summary>
        /// Правило AGNT> Суть: Ограничение на лимиты агента на операции через элемент сети обслуживания
        /// </summary>
        [DisplayString("Ограничение на лимиты агента на операции через элемент сети обслуживания")]
        ServiceNetAgentLimit = 3,
        /// <summary>
        /// Правило PRVD> Суть: Ограничение на лимиты провайдера на операции через элемент сети обслуживания
        /// </summary>
        [DisplayString("Ограничение на лимиты провайдера на операции через элемент сети обслуживания")]
        ServiceNetProviderLimit = 4,
        /// <summary>
        /// Правило '1$ARS'> Суть: Ограничение на основной счет договора (индивидуальное)
        /// </summary>
        [DisplayString("Ограничение на основной счет договора (индивидуальное)")]
        MainAccountSeparate = 5,
        /// <summary>
        /// Правило 'RSA1'> Суть: Освобождение денежных средств по счету
        /// </summary>
        [DisplayString("Освобождение денежных средств по счету")]
        LiberationAccount = 6,

        // Other names of the same purposes
        Liberation = LiberationAccount,
        NotUsed = None,
        // The two parts of a split restriction; their database ids are not in the code
        FirstPart = 101,
        SecondPart = 102,
    }

    /// <summary>
    /// Различные состояния системных объектов
    /// </summary>
    public enum StateSystemName
    {
        /// <summary>
        /// Нет
        /// </summary>
        [DisplayString("<Нет>")]
        None = 0,

        /// <summary>
        /// Отменен
        /// </summary>
        [DisplayString("Отменен")]
        Canceled = 1,

        /// <summary>
        /// Действующий
        /// </summary>
        [DisplayString("Действующий")]
        Actual = 2,

        /// <summary>
        /// Новый
        /// </summary>
        [DisplayString("Новый")]
        New = 3
    }

    /// <summary>
    /// Описывает режим закрытия длинной процедуры
    /// </summary>
    public enum LongProcedureCloseMode
    {
        /// <summary>
        /// Завершать всегда
        /// </summary>
        [DisplayString("Завершать всегда")]
        Close = 0,

        /// <summary>
        /// Завершать если не было ошибок
        /// </summary>
        [DisplayString("Завершать, если не было ошибок")]
        DoNotCloseIfError = 1,

        /// <summary>
        /// Завершает пользователь
        /// </summary>
        [DisplayString("Завершает пользователь")]
        DoNotClose = 2
    }

    /// <summary>
    /// Описывает коды типовых связей
    /// </summary>
    public enum StandardTypicalLink
    {
        /// <summary>
        /// Направоление связей
        /// </summary>
        RELATION = 1,
        /// <summary>
        /// Содержит роли ссудополучателей
        /// </summary>
        SOBORROWER = 2,
        /// <summary>
        /// Связь между объектом допуска к сейфовой ячейке и самой ячейкой
        /// </summary>
        SAVECELLADMIT = 5,
        /// <summary>
        /// Связь между сейфовой ячейкой и ключами от неё
        /// </summary>
        SAVECELL = 6,
        /// <summary>
        /// Связь между ключем и сейфовой ячейкой
        /// </summary>
        SAVECELLKEY = 7,
        /// <summary>
        /// Связь объекта договора аренды ячеек сейфов с забронированным счетом
        /// </summary>
        RESTRICT_ACCOUNT = 8,
        /// <summary>
        /// Связь между агентом и разрешенным ему ресурсом
        /// </summary>
        ALLOWEDRESOURCE = 10,
        /// <summary>
        /// Связь между поручением клиента и сообщением об акцепте (обязательство)
        /// </summary>
        WARRANT_AGREES = 11,
        /// <summary>
        /// Связь между физическим лицом и его депозитами
        /// </summary>
        DEPOSITOR = 12,
        /// <summary>
        /// Связь между объектом арестов и объектом его подтверждений
        /// </summary>
        ARREST_AGREE = 86,
        /// <summary>
        /// Links documents that are compared with one another. ASSOCIATEDBORROWERS refers to this
        /// link.
        /// </summary>
        COMPAREDDOCUMENTS = 146, 
        /// <summary>
        /// Связь между ссудополучателями по одному ссуднику и первым документом в этой связи, все остальные документы
        /// связаны по типовой связи COMPAREDDOCUMENTS
        /// </summary>
        ASSOCIATEDBORROWERS = 147, 
        /// <summary>
        /// Standard link codes without a description here. The values must match the link IDs
        /// stored in the database.
        /// </summary>
        POT = 148,
        /// <summary>
        /// A standard link code. Its value must match the ID stored in the database.
        /// </summary>
        FILE_OBJECT = 157,
        /// <summary>
        /// Связь между объектами-законными представителями
        /// </summary>
        LEGACY = 160,
        /// <summary>
        /// Связь между объектом и его правопреемниками
        /// </summary>
        SUCCESSORS = 161,
        /// <summary>
        /// Standard link codes. Their numbers are persisted IDs, so the gaps between them are
        /// significant and must not be filled in again.
        /// </summary>
        AUTO_TYPICALOPERATION = 162,
        /// <summary>
        /// A standard link code that must match its stored ID.
        /// </summary>
        WARRANT_PERSONS = 163,
        /// <summary>
        /// Имеющийся у клиента документ, указанный в связи по данному типу связи
        /// </summary>
        BASE_CLIENT_IDENTDOC_TYPE = 169,
        NominalAccountDocument = -26006,
        RArrestReceiveDocumentOnTempOwnership = -26020,
        ArrestedAccountAgreementLink = -26503,
        // A payment order and register matching folder with its registers and with its payment orders; their codes are not given in the code
        ClipReestr = -26640,
        ClipPlatPor = -26641,
        /// <summary>
        /// Наследодатель с Завещанием
        /// </summary>
        TESTAMENT_PAYOFFSOURCE = 174,
        /// <summary>
        /// Наследник
        /// </summary>
        LEGACY_PAYOFF = 177,
        /// <summary>
        /// Карточка, по которой есть платеж
        /// </summary>
        CARDFILE_PAYMENT = 179,
        /// <summary>
        /// Standard link codes that are checked against the stored link IDs.
        /// </summary>
        ANALYTICALSIGN_OBJECT = 180,
        /// <summary>
        /// A standard link code. Its value is a database key.
        /// </summary>
        KIND_OF_PAYMENT_TREE_FOR_EXTERNAL_SYSTEM = 181,
        /// <summary>
        /// A standard link code. Its value is a database key.
        /// </summary>
        MAINTENANCE_OF_ACCOUNTS_OF_LEGAL_ENTITIES = 182,
        /// <summary>
        /// A standard link code. Its value is a database key.
        /// </summary>
        REPORT_DESCRIPTION_CONTENT = 183,
        /// <summary>
        /// A standard link code. Its value is a database key.
        /// </summary>
        LEGAL_SIGN_DOCUMENT_BINDING = 186,
        /// <summary>
        /// На производство по счетам юридических лиц и прочих документов по  круглосуточным операциям (подлежащим обработке в режиме реального времени) доверенным работникам банка – юристам юридического департамента банка
        /// </summary>
        TRUST_FOR_ACCOUNTS_OPERATIONS_LEGAL_OFFICERS = 187,
        /// <summary>
        /// Standard link codes. Their values are database keys.
        /// </summary>
        FROZEN_AGREEMENT = 190,
        /// <summary>
        /// A standard link code. Its value is a database key.
        /// </summary>
        RESPONSIBLE_OFFICER_OF_CREDIT_INSTITUTE = 192,
        /// <summary>
        /// A standard link code. Its value is a database key.
        /// </summary>
        ACCEPT_TREE_FOR_AGREE= 193,
        /// <summary>
        /// A standard link code. Its value is a database key.
        /// </summary>
        ACCEPT_PAY_DOCUMENT_LINK = 196,
        /// <summary>
        /// A standard link code. Its value is a database key.
        /// </summary>
        LEGAL_CAPITAL_MEMBER = 199,
        /// <summary>
        /// Codes for links on nominal accounts. Their values are database keys.
        /// </summary>
        NOMINAL_ACCOUNT_AGREE = 200,
        /// <summary>
        /// A standard link code. Its value is a database key.
        /// </summary>
        NOMINAL_ACCOUNT_BENEFICIARY = 201,
        /// <summary>
        /// Правила работы по распорядительному счету фонда прямых контактов- типовая связь с данным типом для выгрузки всех рекомендателей волонтера, а так же
        /// кодами доверенных лиц
        /// </summary>
        ASSOCIATED_GROUP_POWERS = 204,
        /// <summary>
        /// A standard link code. Its value is a database key.
        /// </summary>
        TRUST_GROUP_POWERS = 205,
        /// <summary>
        /// A standard link code. Its value is a database key.
        /// </summary>
        DEALER_OBJECT = 207,
        /// <summary>
        /// Связь с залоговым обязательством.
        /// </summary>
        PLEDGE = 209,
        /// <summary>
        /// Standard link codes. Their values are database keys.
        /// </summary>
        FBS_ORDER = 215,
        /// <summary>
        /// A standard link code. Its value is a database key.
        /// </summary>
        LIBERATION_FOR_RESTRICTIONS = 216,
        TypicalLink_RestrictionForOperations2 = LIBERATION_FOR_RESTRICTIONS,

        // Other name of the same link, as the file collections use it
        AttachedFiles = FILE_OBJECT,
        // Link between a typical activity and the typical operations generated from its state diagram
        TypicalStateDiagram = AUTO_TYPICALOPERATION,
        TypicalPaymentDocumentBeneficiary = NOMINAL_ACCOUNT_BENEFICIARY,
        // The link of the client identity document types: base documents and the slave ones that follow them
        BaseDocumentsForSlaveLinks = BASE_CLIENT_IDENTDOC_TYPE,
        // The link of an account with its responsible officers; its database key is not given in the code
        Account_Officer = -1,
        // Link between a card range and its departments. Its database code is not given here:
        // -2 matches no stored link, so a range lists no departments until the code is set.
        QUARATORCardsRange = -2,
    }

    /// <summary>
    /// Описывает возможность использования объекта-источника для операционного документа
    /// </summary>
    public enum RRoutingDocumentSource
    {
        /// <summary>
        /// Основной объект в операционном документе
        /// </summary>
        [DisplayString("Основной объект в операционном документе")]
        PrimaryObject = 1,

        /// <summary>
        /// Дополнительный объект в операционном документе
        /// </summary>
        [DisplayString("Дополнительный объект в операционном документе")]
        SecondaryObject = 2,

        /// <summary>
        /// Исходный документ в операционном документе
        /// </summary>
        [DisplayString("Исходный документ в операционном документе")]
        SourceObject = 3,
        // No source set
        None = 0,
        // A document named by a property, and one returned by the execution; their database ids are not in the code
        DocumentProperty = 101,
        ExecutionResult = 102
    }
}
