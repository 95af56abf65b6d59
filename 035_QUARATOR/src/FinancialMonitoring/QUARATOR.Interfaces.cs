/*
 * Declares the interfaces and enums shared by stoplist screening, suspect-operation reporting,
 * freeze and refusal reasons, metrics and analytical features, payment limits, protocol logging,
 * report export, serialization, test cases and context menus. None of its members has a body, so
 * it only fixes signatures and numeric constants for the code that implements or stores them. Most
 * business interfaces repeat one long base chain from IObject to IName;
 * ISuspectOperationRefCodeBase, IAnaliticalFeature and ITypicalAnaliticalFeature start that chain
 * at IBaseObject instead. Several enums reuse each other's numbers, so a cast between them keeps
 * the members whose values match and yields unnamed values for the rest.
 */
namespace QUARATOR.FinancialMonitoring {
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;
    using QUARATOR.ViewModel.Core;
    
    
    /// <summary>
    /// Exposes a search mask both as one flags value and as separate booleans; every member is
    /// get-only, so nothing on this interface can change the mask.
    /// </summary>
    public interface IStoplistSearchMaskForRegisteredClient : IStoplistSearchMask, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName {
        
        /// <summary>
        /// Holds a bitwise OR of StoplistSearchMaskForRegisteredCientFlags values: a mask of
        /// Surname, Name and BirthDate reads 1 + 2 + 32 = 35, and a test such as (MaskFlags &amp;
        /// StoplistSearchMaskForRegisteredCientFlags.BirthDate) != 0 isolates one bit.
        /// </summary>
        StoplistSearchMaskForRegisteredCientFlags MaskFlags {
            get;
        }
        
        /// <summary>
        /// The interface declares no link between these booleans and MaskFlags, and flags such as
        /// AutoActualization, INN and ConcatSeriesNumber have no boolean here, so code that needs
        /// them must read MaskFlags.
        /// </summary>
        bool IsSurname {
            get;
        }
        
        bool IsName {
            get;
        }
        
        bool IsMiddleName {
            get;
        }
        
        bool IsBirthDate {
            get;
        }
        
        bool IsDocumentSeries {
            get;
        }
        
        bool IsDocumentNumber {
            get;
        }
        
        bool IsDocumentType {
            get;
        }
        
        bool IsDocumentActive {
            get;
        }
        
        bool IsIncompleteAccordance {
            get;
        }
        
        bool IsFuzzyMatch {
            get;
        }
        
        bool IsTransliteration {
            get;
        }
    }
    
    /// <summary>
    /// Date and StartDate are nullable, so reading .Value without checking HasValue throws
    /// InvalidOperationException when a date is absent.
    /// </summary>
    public interface IStoplistVersion {
        
        System.Nullable<System.DateTime> Date {
            get;
        }
        
        string Version {
            get;
        }
        
        System.Nullable<System.DateTime> StartDate {
            get;
        }
    }
    
    /// <summary>
    /// The base list repeats interfaces that IList&lt;IStoplistVersion&gt; already brings; the
    /// added members are a lookup by date and the start of the history.
    /// </summary>
    public interface IStoplistVersionCollection : System.Collections.Generic.IList<IStoplistVersion>, System.Collections.Generic.ICollection<IStoplistVersion>, System.Collections.Generic.IEnumerable<IStoplistVersion>, System.Collections.IEnumerable {
        
        /// <summary>
        /// The default of DateTime? is null, so GetVersion() with no argument passes null; the
        /// optional default is compiled into each call site, so changing it only reaches callers
        /// that are rebuilt.
        /// </summary>
        IStoplistVersion GetVersion(System.Nullable<System.DateTime> date = default(System.Nullable<System.DateTime>));
        
        /// <summary>
        /// Nullable like the version dates, so a collection can report no history start at all.
        /// </summary>
        System.Nullable<System.DateTime> HistoryStartDate {
            get;
        }
    }
    
    /// <summary>
    /// No member has the value 0, so default(OSPDictionaryTypes), which is what an unset field of
    /// this type holds, matches no name and Enum.IsDefined returns false for it.
    /// </summary>
    public enum OSPDictionaryTypes {
        
        Loaded = 1,
        
        Input = 2,
    }
    
    /// <summary>
    /// The values match StoplistSubjectType for the same kinds: a cast turns JuridicalPerson (1)
    /// into LegalPerson and PhysicalPerson (3) into PhysicalPerson, while LegalPersonBranch (2) has
    /// no member here and there is no zero member either.
    /// </summary>
    public enum StoplistEntryAddressMemberType {
        
        PhysicalPerson = 3,
        
        JuridicalPerson = 1,
    }
    
    /// <summary>
    /// aka has the value 0, so an unset field of this type reads as aka.
    /// </summary>
    public enum StoplistEntryAlternativeNameType {
        
        aka = 0,
        
        fka = 1,
        
        nka = 2,
    }
    
    /// <summary>
    /// Each member carries its caption in a DisplayString attribute; SeriesRange is 0 and so is the
    /// value of an unset field.
    /// </summary>
    public enum StoplistEntryIdentDocRangeType {
        
        [QUARATOR.ViewModel.Core.DisplayString("Диапазон серий")]
        SeriesRange = 0,
        
        [QUARATOR.ViewModel.Core.DisplayString("Диапазон номеров")]
        NumberRange = 1,
    }
    
    /// <summary>
    /// Has no zero member, so an unset field holds 0, which is neither Main nor Alternative.
    /// </summary>
    public enum StoplistEntryNameType {
        
        Main = 1,
        
        Alternative = 2,
    }
    
    /// <summary>
    /// UnApproved is 0 and is the value an unset status holds; the values are plain codes, not
    /// flags, and cannot be combined.
    /// </summary>
    public enum StoplistMatchStatus {
        
        UnApproved = 0,
        
        Approved = 1,
        
        Excluded = 2,
        
        RestFromOldStoplist = 3,
    }
    
    /// <summary>
    /// Transliteration (128), FuzzyMatch (256) and IncompleteAccordance (2048) have the same values
    /// as in the registered-client flags, but INN is 2 here and 4096 there; casting a legal mask of
    /// Name | INN = 3 to the other enum reads as Surname | Name.
    /// </summary>
    [System.FlagsAttribute()]
    public enum StoplistSearchMaskForLegalCientFlags {
        
        EmptyMask = 0,
        
        Name = 1,
        
        INN = 2,
        
        Transliteration = 128,
        
        FuzzyMatch = 256,
        
        IncompleteAccordance = 2048,
    }
    
    /// <summary>
    /// Every non-zero member is its own power of two from 1 to 8192, so the fourteen bits never
    /// overlap and all of them together give 16383; HasFlag(EmptyMask) returns true for any mask
    /// because its value is 0.
    /// </summary>
    [System.FlagsAttribute()]
    public enum StoplistSearchMaskForRegisteredCientFlags {
        
        EmptyMask = 0,
        
        Surname = 1,
        
        Name = 2,
        
        MiddleName = 4,
        
        DocumentSeries = 8,
        
        DocumentNumber = 16,
        
        BirthDate = 32,
        
        DocumentType = 64,
        
        Transliteration = 128,
        
        FuzzyMatch = 256,
        
        ActualDocument = 512,
        
        AutoActualization = 1024,
        
        IncompleteAccordance = 2048,
        
        INN = 4096,
        
        ConcatSeriesNumber = 8192,
    }
    
    /// <summary>
    /// Female is 0, so an unset gender field reads as Female; Undefined is 2 and must be assigned
    /// explicitly.
    /// </summary>
    public enum StoplistSubjectGender {
        
        [QUARATOR.ViewModel.Core.DisplayString("Женский")]
        Female = 0,
        
        [QUARATOR.ViewModel.Core.DisplayString("Мужской")]
        Male = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Не указан")]
        Undefined = 2,
    }
    
    /// <summary>
    /// Actual is 0 and so is the value an unset state holds; UserDefined is -1, below every other
    /// state.
    /// </summary>
    public enum StoplistSubjectState {
        
        UserDefined = -1,
        
        Actual = 0,
        
        Invalid = 1,
        
        Loading = 2,
    }
    
    /// <summary>
    /// The values 1 to 3 have no zero member, so an unset subject type matches no name; LegalPerson
    /// and PhysicalPerson share their numbers with StoplistEntryAddressMemberType.
    /// </summary>
    public enum StoplistSubjectType {
        
        [QUARATOR.ViewModel.Core.DisplayString("Юридическое лицо")]
        LegalPerson = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Филиал юридического лица")]
        LegalPersonBranch = 2,
        
        [QUARATOR.ViewModel.Core.DisplayString("Физическое лицо")]
        PhysicalPerson = 3,
    }
}

namespace QUARATOR.FinancialMonitoring.Oes {
    using System;
    using QUARATOR.ViewModel.Core;
    
    
    /// <summary>
    /// Reads and writes tokens of an identification code held as a string, addressed by an integer
    /// position, and builds an initial code from a FreezeAssetsReason.
    /// </summary>
    public interface IFreezeAssetsStoplistSubjectCodeHelper {
        
        string GetIdCodeToken(string sIdCode, int nPosition);
        
        /// <summary>
        /// Strings are immutable, so this cannot change sIdCodeCurrent in place; the caller must
        /// keep the returned string, or the written token is lost.
        /// </summary>
        string SetIdCodeToken(string sIdCodeCurrent, object tokenValue, int nPosition);
        
        /// <summary>
        /// The out parameter must be assigned on every normal return, so sIdCode always holds a
        /// value afterwards; FreezeAssetsReason.NotSet (0) is a legal argument as far as the
        /// signature goes.
        /// </summary>
        void InitIdCode(FreezeAssetsReason reason, out string sIdCode);
    }
    
    /// <summary>
    /// Client here returns ILegal and hides IOesMemberBase.Client, which returns IClient; which one
    /// a call reaches depends on the static type of the variable, and an implementing class needs
    /// an explicit implementation for at least one of the two.
    /// </summary>
    public interface IOesLegalMember : IOesMemberBase, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName {
        
        QUARATOR.Business.Legal.ILegal Client {
            get;
        }
    }
    
    /// <summary>
    /// Every member is get-only; a member links back to its report through Oes, while OesType and
    /// the two Is flags are separate properties the interface does not tie together.
    /// </summary>
    public interface IOesMemberBase : QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName {
        
        IOesBase Oes {
            get;
        }
        
        /// <summary>
        /// Nullable, so null means no side is set and differs from every OesOperationMemberSide
        /// value, including the negative ones.
        /// </summary>
        System.Nullable<OesOperationMemberSide> OperationSide {
            get;
        }
        
        QUARATOR.Business.Client.IClient Client {
            get;
        }
        
        bool IsNaturalMember {
            get;
        }
        
        bool IsLegalMember {
            get;
        }
        
        OesMemberType OesType {
            get;
        }
    }
    
    /// <summary>
    /// Client is narrowed here to INatural and hides the base IClient property in the same way as
    /// on IOesLegalMember.
    /// </summary>
    public interface IOesNaturalMember : IOesMemberBase, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName {
        
        QUARATOR.Business.Client.INatural Client {
            get;
        }
    }
    
    /// <summary>
    /// A getter-only IList property stops callers replacing a list, but the interface does not stop
    /// them changing its items through IList's Add and Remove.
    /// </summary>
    public interface ISuspectOperationCodesManager {
        
        System.Collections.Generic.IList<ISuspectOperationRefCode> SuspectOperationCodes {
            get;
        }
        
        System.Collections.Generic.IList<IUnusualOperationRefCode> UnusualOperationCodes {
            get;
        }
        
        System.Collections.Generic.IList<ISuspectOperationRefBankCriteria> SuspectOperationBankCriterias {
            get;
        }
        
        ISuspectOperationRefCode Code_4007 {
            get;
        }
        
        ISuspectOperationRefCode Code_5003 {
            get;
        }
        
        ISuspectOperationRefCode Code_5007 {
            get;
        }
        
        ISuspectOperationRefCode Code_6001 {
            get;
        }
        
        ISuspectOperationRefCode Code_7001 {
            get;
        }
        
        ISuspectOperationRefCode Code_8001 {
            get;
        }
        
        ISuspectOperationRefCode Code_9001 {
            get;
        }
    }
    
    /// <summary>
    /// Every method takes the IScriptState and an IRSaveProvider and returns an IErrorCollection
    /// instead of a plain success flag.
    /// </summary>
    public interface ISuspectOperationController {
        
        QUARATOR.Core.IErrorCollection CheckSingleOperationDocumentAndWriteOES(QUARATOR.Core.OperationEngine.IScriptState scriptState, QUARATOR.Common.IRSaveProvider provider);
        
        /// <summary>
        /// Overloads differ only in how the operation document is given: an int argument converts
        /// implicitly to decimal and picks the decimal overload, while a null literal converts to
        /// both IOperationDocument and string and fails to compile as ambiguous.
        /// </summary>
        QUARATOR.Core.IErrorCollection CheckOperationDocumentAndWriteOES(QUARATOR.Core.OperationEngine.IScriptState scriptState, QUARATOR.Business.BankOperation.IOperationDocument operdoc, QUARATOR.Common.IRSaveProvider provider);
        
        QUARATOR.Core.IErrorCollection CheckOperationDocumentAndWriteOES(QUARATOR.Core.OperationEngine.IScriptState scriptState, decimal nOperdocID, QUARATOR.Common.IRSaveProvider provider);
        
        QUARATOR.Core.IErrorCollection CheckOperationDocumentAndWriteOES(QUARATOR.Core.OperationEngine.IScriptState scriptState, string sOperdocID, QUARATOR.Common.IRSaveProvider provider);
        
        /// <summary>
        /// nOesID must be assigned on every normal return, so it holds some value even when errors
        /// come back; the interface does not say which value that is, so callers should check the
        /// returned errors before using it.
        /// </summary>
        QUARATOR.Core.IErrorCollection CreateOES(QUARATOR.Core.OperationEngine.IScriptState scriptState, decimal nOperdocID, bool bNeedToEvalDecision, out decimal nOesID, QUARATOR.Common.IRSaveProvider provider);
        
        QUARATOR.Core.IErrorCollection CreateOES(QUARATOR.Core.OperationEngine.IScriptState scriptState, string sOperdocID, bool bNeedToEvalDecision, out decimal nOesID, QUARATOR.Common.IRSaveProvider provider);
    }
    
    /// <summary>
    /// Extends IH09Table along with the usual business-object chain and adds get-only fields that
    /// identify the operation in its transaction system.
    /// </summary>
    public interface ISuspectOperationInfo : IH09Table, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName {
        
        /// <summary>
        /// SuspectOperationTransactSystem has the single member Retail (1), so any other value read
        /// here matches no name.
        /// </summary>
        SuspectOperationTransactSystem TransactionSystem {
            get;
        }
        
        string OperationID {
            get;
        }
        
        System.Nullable<System.DateTime> OperationDate {
            get;
        }
    }
    
    /// <summary>
    /// Unlike most interfaces here it has no IObject, IObjectReference or IName in its base list;
    /// the numeric CodeID and the text Code are separate properties.
    /// </summary>
    public interface ISuspectOperationRefCodeBase : QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze {
        
        /// <summary>
        /// SuspectOperationCodeType.All (0) is also what an unset field holds, so a code whose type
        /// was never assigned reads as All.
        /// </summary>
        SuspectOperationCodeType CodeType {
            get;
        }
        
        decimal CodeID {
            get;
        }
        
        string Code {
            get;
        }
        
        string Description {
            get;
        }
        
        bool IsChapter {
            get;
        }
    }
    
    /// <summary>
    /// NotSet is 0, so an unset reason reads as NotSet rather than as either published reason.
    /// </summary>
    public enum FreezeAssetsReason {
        
        [QUARATOR.ViewModel.Core.DisplayString("<Не задано>")]
        NotSet = 0,
        
        [QUARATOR.ViewModel.Core.DisplayString("Размещение в сети Интернет на официальном сайте уполномоченного органа информаци" +
            "и о включении организации или физического лица в Перечень организаций и физически" +
            "х лиц, в отношении которых имеются сведения об их причастности к экстремистской д" +
            "еятельности или терроризму")]
        Reason1 = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Размещение в сети Интернет на официальном сайте уполномоченного органа решения о " +
            "применении мер по замораживанию (блокированию) денежных средств или иного имущест" +
            "ва, принадлежащих организации или физическому лицу, в отношении которых имеются " +
            "достаточные основания подозревать их причастность к террористической деятельности" +
            " (в том числе к финансированию терроризма)")]
        Reason2 = 2,
    }
    
    /// <summary>
    /// NotSet is 0 and Other is 7; the values are single choices, not flags, and cannot be
    /// combined.
    /// </summary>
    public enum FrozenAssetsType {
        
        [QUARATOR.ViewModel.Core.DisplayString("<Не задан>")]
        NotSet = 0,
        
        [QUARATOR.ViewModel.Core.DisplayString("Безналичные денежные средства")]
        Cashless = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Наличные денежные средства")]
        Cash = 2,
        
        [QUARATOR.ViewModel.Core.DisplayString("Электронные денежные средства")]
        ElectronicAssets = 3,
        
        [QUARATOR.ViewModel.Core.DisplayString("Ценные бумаги")]
        Stocks = 4,
        
        [QUARATOR.ViewModel.Core.DisplayString("Драгоценные металлы")]
        PreciousMetals = 5,
        
        [QUARATOR.ViewModel.Core.DisplayString("Имущество, хранящееся в индивидуальном банковском сейфе")]
        SafeCell = 6,
        
        [QUARATOR.ViewModel.Core.DisplayString("Иное")]
        Other = 7,
    }
    
    /// <summary>
    /// NotSet (0) is what an unset field holds; only Documentary (1) and NonDocumentary (2) name a
    /// real kind.
    /// </summary>
    public enum FrozenStocksType {
        
        [QUARATOR.ViewModel.Core.DisplayString("<Не задана>")]
        NotSet = 0,
        
        [QUARATOR.ViewModel.Core.DisplayString("Документарные")]
        Documentary = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Недокументарные")]
        NonDocumentary = 2,
    }
    
    /// <summary>
    /// Has no zero member, so an unset action holds 0, which matches none of Add, Edit,
    /// ReplaceRequest or DeleteRequest.
    /// </summary>
    public enum OesKfmAction {
        
        [QUARATOR.ViewModel.Core.DisplayString("Добавление новой записи")]
        Add = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Исправление записи")]
        Edit = 2,
        
        [QUARATOR.ViewModel.Core.DisplayString("Запрос замены записи")]
        ReplaceRequest = 3,
        
        [QUARATOR.ViewModel.Core.DisplayString("Запрос удаления записи")]
        DeleteRequest = 4,
    }
    
    /// <summary>
    /// Values 0 to 4 match OesSuspectOperationMemberType one for one, only the name of 4 differs,
    /// so a cast keeps those members; the negative members have no counterpart there.
    /// </summary>
    public enum OesMemberType {
        
        [QUARATOR.ViewModel.Core.DisplayString("<Не задан>")]
        NotSet = 0,
        
        [QUARATOR.ViewModel.Core.DisplayString("Юридическое лицо")]
        Legal = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Физическое лицо")]
        Natural = 2,
        
        [QUARATOR.ViewModel.Core.DisplayString("Индивидуальный предприниматель")]
        NaturalEntrepreneur = 3,
        
        [QUARATOR.ViewModel.Core.DisplayString("Невозможно установить тип участника")]
        UnknownTypeMember = 4,
        
        // The sources of a member's data that the suspect operation's member editor sets when a
        // client is chosen; their database keys are not given in the code, and no list offers them
        [QUARATOR.ViewModel.Core.NoDisplay]
        NaturalClientFromSchema = -23601,
        
        [QUARATOR.ViewModel.Core.NoDisplay]
        LegalClientFromSchema = -23602,
        
        [QUARATOR.ViewModel.Core.NoDisplay]
        LegalClientFromOss = -23603,
        
        [QUARATOR.ViewModel.Core.NoDisplay]
        LegalClientFromClientIndividualPart = -23604,
    }
    
    /// <summary>
    /// Other is declared last but has the value 0, so an unset sign reads as Other.
    /// </summary>
    public enum OesOperationBeneficiarySign {
        
        [QUARATOR.ViewModel.Core.DisplayString("По операции есть выгодоприобретатель и идентификация его завершена")]
        IdentificationComplete = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("По операции есть выгодоприобретатель и идентификация его на дату направления соо" +
            "бщения не завершена")]
        IdentificationInComplete = 2,
        
        [QUARATOR.ViewModel.Core.DisplayString("Иной случай")]
        Other = 0,
    }
    
    /// <summary>
    /// Here NoCard is 0 and Other is 3, unlike the other sign enums in this namespace where Other
    /// is 0; an unset card sign reads as NoCard.
    /// </summary>
    public enum OesOperationMemberCardSign {
        
        [QUARATOR.ViewModel.Core.DisplayString("Операция проводится без использования банковской карты")]
        NoCard = 0,
        
        [QUARATOR.ViewModel.Core.DisplayString("Владелец банковской карты - клиент кредитной организации, предствляющей сведения " +
            "и являющейся эмитентом банковской карты")]
        OwnerClient = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Владелец банковской карты - не клиент кредитной организации, представляющей сведе" +
            "ния и являющейся эмитентом банковской карты")]
        OwnerSideClient = 2,
        
        [QUARATOR.ViewModel.Core.DisplayString("Иной случай")]
        Other = 3,
    }
    
    /// <summary>
    /// Values 1 to 5 match SuspectOperationMemberType by name and number, so a cast keeps them;
    /// Beneficiary and Id have no counterpart there, and no member here is 0.
    /// </summary>
    public enum OesOperationMemberSide {
        
        Payer = 1,
        
        PayerRepresentative = 2,
        
        ReceiverRepresentative = 3,
        
        Receiver = 4,
        
        ChargePerson = 5,
        
        // The beneficiary's and the id's sides, which the suspect operation's member editor shows
        // the card sign for; their database keys are not given in the code
        Beneficiary = -23605,
        
        Id = -23606,
    }
    
    /// <summary>
    /// Dependent is 0, so an unset sign reads as Dependent.
    /// </summary>
    public enum OesProvisionIndependenceSign {
        
        Dependent = 0,
        
        Independent = 1,
    }
    
    /// <summary>
    /// No member is 0, so an unset state matches no name; UserDefined is -1 and the rest run from 1
    /// to 6.
    /// </summary>
    public enum OesState {
        
        UserDefined = -1,
        
        OnCheck = 1,
        
        OnSend = 2,
        
        Sent = 3,
        
        Confirmed = 4,
        
        Rejected = 5,
        
        ProcessingFinished = 6,
    }
    
    /// <summary>
    /// Mirrors OesMemberType for the values 0 to 4 but has none of its negative members.
    /// </summary>
    public enum OesSuspectOperationMemberType {
        
        [QUARATOR.ViewModel.Core.DisplayString("<Не задан>")]
        NotSet = 0,
        
        [QUARATOR.ViewModel.Core.DisplayString("Юридическое лицо")]
        Legal = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Физическое лицо")]
        Natural = 2,
        
        [QUARATOR.ViewModel.Core.DisplayString("Индивидуальный предприниматель")]
        NaturalEntrepreneur = 3,
        
        [QUARATOR.ViewModel.Core.DisplayString("Тип не установлен")]
        UnknownType = 4,
    }
    
    /// <summary>
    /// Values run 1 to 5 and NotSet is 0; they are single choices, not flags.
    /// </summary>
    public enum RejectMakeAgreementReason {
        
        [QUARATOR.ViewModel.Core.DisplayString("<Не задано>")]
        NotSet = 0,
        
        [QUARATOR.ViewModel.Core.DisplayString("Отказ от заключения договора банку-нерезиденту, не имеющему на территории госуда" +
            "рства, в котором он зарегистрирован, постоянно действующих органов управления")]
        Reason1 = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Отказ от заключения договора банку-нерезиденту, в отношении которого имеется инфо" +
            "рмация, что его счета используются банками, не имеющими на территориях государст" +
            "в, в которых они зарегистрированы, постоянно действующих органов управления")]
        Reason2 = 2,
        
        [QUARATOR.ViewModel.Core.DisplayString("Отказ от заключения договора в соответствии с правилами внутреннего контроля кредитной организации в случае наличия подозрений о том, что целью заключения такого договора является " +
            "совершение операций в целях легализации (отмывания) доходов, полученных преступным путем, или финансир" +
            "ования терроризма")]
        Reason3 = 3,
        
        [QUARATOR.ViewModel.Core.DisplayString("Отказ от заключения договора в соответствии с правилами внутреннего контроля кредитной организации в случае наличия подозрений о том, что целью заключения такого договора является " +
            "совершение операций в целях легализации (отмывания) доходов, полученных преступным путем, или финансир" +
            "ования терроризма")]
        Reason4 = 4,
        
        [QUARATOR.ViewModel.Core.DisplayString("Отказ от заключения договора в соответствии с правилами внутреннего контроля кредитной организации в случае наличия подозрений о том, что целью заключения такого договора является " +
            "совершение операций в целях легализации (отмывания) доходов, полученных преступным путем, или финансир" +
            "ования терроризма")]
        Reason5 = 5,
    }
    
    /// <summary>
    /// Reason1 and Reason2 are 7 and 8, not 1 and 2, so a stored 1 or 2 cast into this enum matches
    /// no name.
    /// </summary>
    public enum RejectPerformOperationReason {
        
        [QUARATOR.ViewModel.Core.DisplayString("<Не задано>")]
        NotSet = 0,
        
        [QUARATOR.ViewModel.Core.DisplayString("По операции не представлены документы, необходимые для фиксирования информации " +
            "в соответствии с положениями Федерального закона")]
        Reason1 = 7,
        
        [QUARATOR.ViewModel.Core.DisplayString("В результате реализации правил внутреннего контроля в целях противодействия лег" +
            "ализации (отмыванию) доходов, полученных преступным путем, и финансированию терроризма у работников к" +
            "редитной организации возникли подозрения, что операция совершается в целях легали" +
            "зации (отмывания) доходов, полученных преступным путем, или финансирования террор" +
            "изма")]
        Reason2 = 8,
    }
    
    /// <summary>
    /// CashOperation is 0, so an unset field reads as a cash operation.
    /// </summary>
    public enum SuspectOperationCashSign {
        
        CashOperation = 0,
        
        OtherOperation = 1,
    }
    
    /// <summary>
    /// Not a flags enum: 131 | 132 | 280 is not 0, so All is a separate value and cannot be built
    /// by combining the other members.
    /// </summary>
    public enum SuspectOperationCodeType {
        // No type chosen: codes of every type are shown.
        All = 0,

        
        SuspectCode = 131,
        
        UnusualCode = 132,
        
        BankCriteria = 280,
    }
    
    /// <summary>
    /// No member is 0, so an unset decision matches none of Allow, Suspend or Deny.
    /// </summary>
    public enum SuspectOperationDecision {
        
        [QUARATOR.ViewModel.Core.DisplayString("Разрешить операцию")]
        Allow = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Приостановить операцию")]
        Suspend = 2,
        
        [QUARATOR.ViewModel.Core.DisplayString("Запретить операцию")]
        Deny = 3,
    }
    
    /// <summary>
    /// Members combine by OR: MandatoryControl | HandMade gives 1 + 4 = 5; HasFlag(NotSet) returns
    /// true for any value because NotSet is 0.
    /// </summary>
    [System.FlagsAttribute()]
    public enum SuspectOperationInfoFlags {
        
        NotSet = 0,
        
        MandatoryControl = 1,
        
        UnusualOperation = 2,
        
        HandMade = 4,
    }
    
    /// <summary>
    /// Both provider flags together give 1 + 2 = 3.
    /// </summary>
    [System.FlagsAttribute()]
    public enum SuspectOperationMemberFlag {
        
        EmptyMask = 0,
        
        ServiceBankOesProvider = 1,
        
        IntermediateBankOesProvider = 2,
    }
    
    /// <summary>
    /// No member is 0, so an unset member type matches no name.
    /// </summary>
    public enum SuspectOperationMemberType {
        
        Payer = 1,
        
        PayerRepresentative = 2,
        
        ReceiverRepresentative = 3,
        
        Receiver = 4,
        
        ChargePerson = 5,
    }
    
    /// <summary>
    /// Other is 0, so an unset sign reads as Other even though it is declared last.
    /// </summary>
    public enum SuspectOperationMemebrBankSign {
        
        [QUARATOR.ViewModel.Core.DisplayString("Участник - клиент кредитной организации, передающей сведения")]
        ServicingMember = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Участник - кредитная организация, передающая сведения")]
        CreditOrganizationSelf = 2,
        
        [QUARATOR.ViewModel.Core.DisplayString("Иной случай")]
        Other = 0,
    }
    
    /// <summary>
    /// Values run from 16 to 22 and none is 0, so an unset state matches no name; Creating has the
    /// largest value.
    /// </summary>
    public enum SuspectOperationState {
        
        OnCheck = 16,
        
        Allowed = 17,
        
        Suspended = 18,
        
        RepeatedlySuspended = 19,
        
        Denied = 20,
        
        ProcessingFinished = 21,
        
        Creating = 22,
    }
    
    /// <summary>
    /// Other is 0, so an unset field reads as Other.
    /// </summary>
    public enum SuspectOperationTerrorismFinancing {
        
        [QUARATOR.ViewModel.Core.DisplayString("Операция приостановлена")]
        OperationSuspended = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Операция завершена")]
        OperationComplete = 2,
        
        [QUARATOR.ViewModel.Core.DisplayString("Иное")]
        Other = 0,
    }
    
    /// <summary>
    /// Other is 0, so an unset field reads as Other.
    /// </summary>
    public enum SuspectOperationThirdPartySign {
        
        [QUARATOR.ViewModel.Core.DisplayString("Операция соверш. плательщиком от имени 3-го лица, не являющегося плательщиком и" +
            "ли получателем")]
        PayerTrustee = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Операция соверш. получателем от имени 3-го лица, не являющегося плательщиком ил" +
            "и получателем")]
        ReceiverTrustee = 2,
        
        [QUARATOR.ViewModel.Core.DisplayString("Иной случай")]
        Other = 0,
    }
    
    public enum SuspectOperationTransactSystem {
        
        Retail = 1,
    }
    
    /// <summary>
    /// The only reason has the value 9, which continues after RejectPerformOperationReason's 7 and
    /// 8; a stored 1 matches no name here.
    /// </summary>
    public enum TerminateAgreementReason {
        
        [QUARATOR.ViewModel.Core.DisplayString("<Не задано>")]
        NotSet = 0,
        
        [QUARATOR.ViewModel.Core.DisplayString("Расторжение договора банковского счета (вклада) с клиентом в случае принятия в т" +
            "ечение календарного года двух и более решений об отказе в выполнении распоряжен" +
            "ия клиента о совершении операции")]
        Reason1 = 9,
    }
}

namespace QUARATOR.FinancialMonitoring.DALDAVEL {
    using System.ComponentModel;
    using QUARATOR.Activity.Core;
    
    
    /// <summary>
    /// An activity that also exposes INotifyPropertyChanged, so a view can track IsContinueSave as
    /// it changes.
    /// </summary>
    public interface IClientStoplistChangesActivity : IActivity, INotifyPropertyChanged {
        
        bool IsContinueSave {
            get;
        }
        
        /// <summary>
        /// The manager is handed in through a method, not a property, so the interface offers no
        /// way to read it back.
        /// </summary>
        void SetClientStoplistInfoManager(IClientStoplistInfoManager clientStoplistInfoManager);
    }
}

namespace QUARATOR.Interfaces {
    using QUARATOR.Core;
    using QUARATOR.Activity.Core;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;
    using System.ComponentModel;
    
    
    /// <summary>
    /// Name and Query can be set, but PossibleValues is get-only, so callers change the collection
    /// it returns rather than replace it.
    /// </summary>
    public interface IAnaliticalFeature : IBaseObject, IComparableObject, System.ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze {
        
        string Name {
            get;
            set;
        }
        
        string Query {
            get;
            set;
        }
        
        INamedValueCollection PossibleValues {
            get;
        }
    }
    
    /// <summary>
    /// MetricFlags is a string, not a flags enum, so no bitwise test applies to it; the query
    /// properties are settable text as well.
    /// </summary>
    public interface IMetric : IObject, IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, System.ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName {
        
        string Description {
            get;
            set;
        }
        
        string MetricFlags {
            get;
            set;
        }
        
        bool IsOpenCloseMetric {
            get;
            set;
        }
        
        string Value {
            get;
            set;
        }
        
        string CheckQuery {
            get;
            set;
        }
        
        string AvailableResultsQuery {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Only the decimal id of the metric to view is exposed, and it can be set.
    /// </summary>
    public interface IMetricViewActivity : IActivity, INotifyPropertyChanged {
        
        decimal IdViewMetric {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Nearly every member can be set; AnaliticalFeature is the only get-only one.
    /// </summary>
    public interface ITypicalAnaliticalFeature : IBaseObject, IComparableObject, System.ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze {
        
        decimal FHTP {
            get;
            set;
        }
        
        decimal Type {
            get;
            set;
        }
        
        string Code {
            get;
            set;
        }
        
        string Name {
            get;
            set;
        }
        
        decimal Sort {
            get;
            set;
        }
        
        decimal IdList {
            get;
            set;
        }
        
        IAnaliticalFeature AnaliticalFeature {
            get;
        }
        
        /// <summary>
        /// ArchDate is a decimal, not a DateTime, so any conversion to a date happens in the code
        /// that reads it.
        /// </summary>
        decimal ArchDate {
            get;
            set;
        }
        
        string FieldName {
            get;
            set;
        }
        
        string ListForFrom {
            get;
            set;
        }
        
        string ListForWhere {
            get;
            set;
        }
        
        /// <summary>
        /// These booleans are separate settable properties; the interface places no rule on how
        /// many of them may be true at once.
        /// </summary>
        bool IsAPUsedInComissionRates {
            get;
            set;
        }
        
        bool IsUsedInDecompositionScheme {
            get;
            set;
        }
        
        bool IsMainOperationSum {
            get;
            set;
        }
        
        bool IsCommisionForTranslation {
            get;
            set;
        }
        
        bool IsAdditionalSumForTranslation {
            get;
            set;
        }
        
        bool IsConvertionPart {
            get;
            set;
        }
        
        bool IsCommisionForReciver {
            get;
            set;
        }
        
        bool IsPercentegSumForCredit {
            get;
            set;
        }
        
        bool IsOthers {
            get;
            set;
        }
        
        bool IsUsedInChoiseAgreeTreeWithPC {
            get;
            set;
        }
        
        bool IsUsedInChoiseAgreeTreeWithTCP {
            get;
            set;
        }
        
        bool IsUsedInTarifsCliring {
            get;
            set;
        }
    }
}

namespace QUARATOR.Payment {
    using System;
    using QUARATOR.Business.Money;
    using System.Xml.Linq;
    
    
    /// <summary>
    /// Limit operations keyed by decimal identifiers, with the current OBID kept as settable state
    /// on the manager.
    /// </summary>
    public interface IMigomLimitManager {
        
        XDocument RequestParticipantLimits(decimal nOWID, decimal nEMID);
        
        /// <summary>
        /// All three out values must be assigned on every normal return; the two limits are
        /// nullable, so a caller must check HasValue before reading either.
        /// </summary>
        void GetCurrentLimits(decimal ltype, decimal owid, out ICurrency currency, out Nullable<decimal> fixedLimit, out Nullable<decimal> unusedLimit);
        
        /// <summary>
        /// Most parameters are plain decimals, so swapping two positional arguments still compiles;
        /// named arguments guard against this.
        /// </summary>
        void SetLimit(decimal opid, decimal phid, decimal emid, Nullable<decimal> seid, decimal obid, System.DateTime date, Nullable<decimal> newSum, Nullable<decimal> newCnt);
        
        /// <summary>
        /// Takes the same first five identifiers as SetLimit but no date, sum or count.
        /// </summary>
        void BackSetLimit(decimal opid, decimal phid, decimal emid, Nullable<decimal> seid, decimal obid);
        
        /// <summary>
        /// Returns a decimal, the only value a caller gets back from creating a limit.
        /// </summary>
        decimal CreateLimit(decimal opid, decimal phid, decimal emid, Nullable<decimal> seid, decimal owid, decimal ltype, decimal curc, System.DateTime date);
        
        Nullable<decimal> OBID {
            get;
            set;
        }
    }
}

namespace QUARATOR.Protocol.Core {
    using System;
    using System.IO;
    
    
    /// <summary>
    /// Adds a session-level debug mode and a switch for it on top of IProtocol's DebugMode.
    /// </summary>
    public interface IApplicationProtocol : IProtocol {
        
        bool SessionDebugMode {
            get;
        }
        
        bool CanChangeDebugMode {
            get;
        }
        
        /// <summary>
        /// Returns a bool; callers should check CanChangeDebugMode, since the signature alone does
        /// not say when a switch is allowed.
        /// </summary>
        bool ExchangeDebugMode();
    }
    
    /// <summary>
    /// Each message kind comes in two forms, with and without a context object, so callers can
    /// attach the object a message is about.
    /// </summary>
    public interface IProtocol {
        
        bool DebugMode {
            get;
        }
        
        void PutMessage(RProtocolMessageTypes messageType, string message);
        
        void PutMessage(RProtocolMessageTypes messageType, string message, object context);
        
        void PutDebugMessage(string message);
        
        void PutDebugMessage(string message, object context);
        
        void PutExceptionMessage(Exception ex);
        
        void PutExceptionMessage(Exception ex, object context);
        
        /// <summary>
        /// A null argument still compiles here, as this is the only one-argument PutMessage.
        /// </summary>
        void PutMessage(IProtocolMessage mess);
    }
    
    /// <summary>
    /// All members are get-only, so a message cannot be changed after it is built.
    /// </summary>
    public interface IProtocolMessage {
        
        string Message {
            get;
        }
        
        string FormatedMessage {
            get;
        }
        
        DateTime DateAndTime {
            get;
        }
        
        RProtocolMessageTypes MessageType {
            get;
        }
        
        string MessageTypeName {
            get;
        }
        
        string MessageTypeShortName {
            get;
        }
        
        object Context {
            get;
        }
        
        /// <summary>
        /// Writes to any TextWriter the caller supplies, such as a file stream or a StringWriter.
        /// </summary>
        void WriteTo(TextWriter writer);
    }
    
    /// <summary>
    /// Numeric order runs from Fatal 0 to Trace 6, so a filter such as type &lt;= Warning passes
    /// Fatal, Error and Warning together with every alias of them.
    /// </summary>
    public enum RProtocolMessageTypes {
        
        Fatal = 0,
        
        Error = 1,
        
        Warning = 2,
        
        Information = 3,
        
        Debug = 4,
        
        Splash = 5,
        
        Trace = 6,

        // Other names of the same levels, as the callers use them
        mtError = Error,
        /// <summary>
        /// Aliases share their values, so a switch cannot have cases for both Error and ERROR,
        /// ToString on 1 may return any of Error's names, and Enum.GetValues returns one entry per
        /// name, so a loop meets each level several times.
        /// </summary>
        Exception = Error,
        TechError = Error,
        TechWarning = Warning,
        info = Information,
        InformationMessage = Information,
        TechInformation = Information,
        General = Information,
        Message = Information,
        DEBUG = Debug,
        ERROR = Error,
        ErrorMessage = Error,
        Errors = Error,
        FATAL = Fatal,
        WARNING = Warning,
        WARN = Warning,
        DataProtocol = Information,
        INFORMATION = Information,
        INFO = Information,
        Info = Information,
        TypeWarning = Warning,
        /// <summary>
        /// Trace has only this one other name, while Splash has none.
        /// </summary>
        VerboseSystemOnly = Trace,
        SQL = Debug,
        Service = Debug,
        Prompt = Information,
    }
    
    /// <summary>
    /// Receives each message as an IProtocolMessage, so a handler can read its type, text, time and
    /// context.
    /// </summary>
    public delegate void NewMessageHandler(IProtocolMessage mess);
}

namespace QUARATOR.Reports {
    using QUARATOR.ViewModel.Core;
    
    
    /// <summary>
    /// No is 0 and is what an unset format holds; the values are single choices, not flags.
    /// </summary>
    public enum RAvailableExportFormats {
        
        [QUARATOR.ViewModel.Core.DisplayString("<нет>")]
        No = 0,
        
        [QUARATOR.ViewModel.Core.DisplayString("Текстовый документ(Windows)")]
        TxtWindows = 1,
        
        [QUARATOR.ViewModel.Core.DisplayString("Текстовый документ(DOS)")]
        TxtDOS = 2,
        
        [QUARATOR.ViewModel.Core.DisplayString("Текст в формате RTF")]
        Rtf = 3,
        
        [QUARATOR.ViewModel.Core.DisplayString("Microcoft Word")]
        Doc = 4,
        
        [QUARATOR.ViewModel.Core.DisplayString("Web страница")]
        Html = 5,
        
        [QUARATOR.ViewModel.Core.DisplayString("Microcoft Excel")]
        Xls = 6,
        
        [QUARATOR.ViewModel.Core.DisplayString("PDF документ")]
        Pdf = 7,
        
        [QUARATOR.ViewModel.Core.DisplayString("Microcoft Excel csv")]
        Csv = 8,
        
        [QUARATOR.ViewModel.Core.DisplayString("Microcoft Excel csv(DOS)")]
        CsvDoc = 9,
        
        [QUARATOR.ViewModel.Core.DisplayString("DataBaseFormat II")]
        Dbf2 = 10,
        
        [QUARATOR.ViewModel.Core.DisplayString("DataBaseFormat III")]
        Dbf3 = 11,
        
        [QUARATOR.ViewModel.Core.DisplayString("DataBaseFormat IV")]
        Dbf4 = 12,
        
        [QUARATOR.ViewModel.Core.DisplayString("XML документ")]
        Xml = 13,
        
        [QUARATOR.ViewModel.Core.DisplayString("CrystalReport")]
        Rpt = 14,
        
        [QUARATOR.ViewModel.Core.DisplayString("XPS format")]
        Xps = 15,
        
        [QUARATOR.ViewModel.Core.DisplayString("Microcoft Excel csv(data only)")]
        CsvData = 16,
        
        [QUARATOR.ViewModel.Core.DisplayString("OpenOffice")]
        OpenOffice = 17,
        
        [QUARATOR.ViewModel.Core.DisplayString("Microcoft Excel 7")]
        Xlsx = 18,
        // Formats of the template reports; their codes are not given in the code
        Docx = 19,
        XlsData = 20,
        PackageComplete = 21,
        PackageCompleteEditable = 22,
        DocPackageByTemplate = 23,
        DocxPackageByTemplate = 24,
        // The export formats of a Crystal report, under the names the report's export dialog offers; their codes are not given in the code
        PlainText = -27601,
        TabSeparatedText = -27602,
        CrystalReport = -27603,
        PortableDocFormat = -27604,
        CharSeparatedValues = -27605,
        Excel = -27606,
        ExcelRecord = -27607,
        WordForWindows = -27608,
        RichText = -27609,
        /// <summary>
        /// C# names are case-sensitive, so XML (-27610) and Xml (13) are distinct members; a
        /// case-insensitive Enum.Parse of "xml" matches both, so it cannot be relied on to pick one
        /// of them.
        /// </summary>
        XML = -27610,
        HTML32 = -27611,
    }
}

namespace QUARATOR.Serialization {
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Business.Core;
    
    
    /// <summary>
    /// Generic over T, so callers pass the object's static type; the string result is the only
    /// output.
    /// </summary>
    public interface IObjectSerializer {
        
        string SerializeObject<T>(T obj);
    }
    
    /// <summary>
    /// The serializer is held through SetSerializer rather than passed to each call; save takes a
    /// whole IBusinessObject while delete takes only an IObjectReference.
    /// </summary>
    public interface IXmlSaveMediator {
        
        void SetSerializer(IObjectSerializer serializer);
        
        string getSaveEnvelope(IScriptState scriptState, IBusinessObject objectToSave);
        
        /// <summary>
        /// Works from a reference alone, so no full business object has to be loaded to build a
        /// delete envelope.
        /// </summary>
        string getDeleteEnvelope(IScriptState scriptState, IObjectReference objectToSave);
    }
}

namespace QUARATOR.Test {
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;
    
    
    /// <summary>
    /// Adds only a get-only Description to the usual business-object chain.
    /// </summary>
    public interface ITestCase : IObject, IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, IXmlSerialaze, IName {
        
        string Description {
            get;
        }
    }
}

namespace QUARATOR.TypeManager {
    using System.Collections.Generic;
    using System.Windows.Controls;
    using QUARATOR.Business.Core;
    
    
    /// <summary>
    /// Fills a WPF ContextMenu for either a set of selected objects or a single object identified
    /// by id and type.
    /// </summary>
    public interface IDynamicMenuBuilder {
        
        void BuildMenu(IList<IBDObjectReference> selectedObjects);
        
        /// <summary>
        /// With int literals such as BuildMenu(5, 7), 5 converts to decimal and 7 to long; the
        /// other overload takes a list, so the call is not ambiguous.
        /// </summary>
        void BuildMenu(decimal objectID, long objectTypeID);
        
        void ExecuteTransition(string transitionName);
        
        /// <summary>
        /// Receives the System.Windows.Controls.ContextMenu to fill along with the form name and
        /// base type id; none of the builder's other methods takes the menu.
        /// </summary>
        void Init(string tableFormName, decimal baseTypeID, ContextMenu contextMenu);
    }
}
