/*
 * Holds one remittance document as a large set of private fields. Each field is exposed through a
 * property whose getter calls CheckLoad before returning it and whose setter stores the value and
 * calls NotifyPropertyChanged with the property's name. Attributes on the class name the
 * procedures used to load, save and delete the document, and attributes on the properties pair
 * each value with an N52 column and a p_ parameter. Values held as objects (countries, the typical
 * operation document, the linked remittance) also have decimal id properties that convert between
 * id and object through RBusinessObjectFactory.Current. The three enums have decimal twins, the
 * three amounts are created empty on first read, and GenerateNumber builds a number from a
 * template and the document date.
 */
using System;
using System.Data;

using QUARATOR.Business.Address;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Платежный документ (перевод): the common record of every remittance and payment order, one
    /// row of the N52 columns. The payer, recipient and bank columns are virtual, so a derived
    /// document can hold them in its own contractor objects and the saved columns follow those
    /// objects.
    /// </summary>
    [RLoadProcedure("REMITTANCE.GetRemittance", AutoAddErrorParam = false)]
    [RSavedProcedure("REMITTANCE.SaveRemittance", CallLoad = false)]
    [RDeleteProcedure("REMITTANCE.RemoveRemittance")]
    [RSavedClassProperty("", "bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
    [RSavedClassProperty("p_nSEID", "SEID", "ID", SavedOraType = DbParameterType.Number,
        SavedDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input)]
    [RSavedClassProperty("n52obtp", "p_nOBTP", "TypeID")]
    [RSavedClassProperty("n52stat", "p_nSTAT", "ApplicationStateID")]
    public class RBaseRemittance : RBusinessObject
    {
        #region Constructors

        /// <summary>
        /// Every constructor runs its base constructor first and then Initialize. The defaults for
        /// Date, CreateDate and RecipientType are therefore applied after the base has finished,
        /// whichever constructor the caller picks.
        /// </summary>
        public RBaseRemittance(decimal id, string name) : base(id, name)
        {
            Initialize();
        }

        /// <summary>
        /// The decimal id and long type go to the base unchanged, with String.Empty as the third
        /// base argument.
        /// </summary>
        public RBaseRemittance(decimal id, long type) : base(id, type, String.Empty)
        {
            Initialize();
        }

        /// <summary>
        /// Per the class attributes, ID travels as p_nSEID: InputOutput when saving and Input when
        /// loading. The save call can therefore hand an id back into the object while the load call
        /// only sends it.
        /// </summary>
        public RBaseRemittance(decimal id) : base(id)
        {
            Initialize();
        }

        /// <summary>
        /// The parameterless form passes false to the base, exactly like RBaseRemittance(false).
        /// Only RBaseRemittance(true) passes true.
        /// </summary>
        public RBaseRemittance() : base(false)
        {
            Initialize();
        }

        public RBaseRemittance(bool bNew) : base(bNew)
        {
            Initialize();
        }

        /// <summary>
        /// Writes the fields directly instead of going through the setters. No
        /// NotifyPropertyChanged call is made for these starting values, and CheckLoad is not
        /// involved.
        /// </summary>
        private void Initialize()
        {
            // DateTime.Today has no time part, while DateTime.Now does. An object built at 14:30
            // gets a Date of that day at 00:00 and a CreateDate of that same day at 14:30.
            m_Date = DateTime.Today;
            m_CreateDate = DateTime.Now;
            // RecipientType is the only enum given a starting value. Direction, TransferType and
            // SourceType keep the value 0 of their enum types, and DIRT, CANL and SOID then report
            // 0 for them.
            m_RecipientType = RemittanceRecipientType.NaturalPerson;
        }

        #endregion

        /// <summary>
        /// Backing fields for the three amounts. They stay null until the Sum, PayerFeeSum or
        /// RecipientFeeSum getter creates an empty RSum, or until a setter assigns one.
        /// </summary>
        private RSum m_Sum;
        private RSum m_PayerFeeSum;
        private RSum m_RecipientFeeSum;
        /// <summary>
        /// Object behind LinkedRemittance. RETP reads and writes this field directly, bypassing
        /// both the LinkedRemittance getter and its setter.
        /// </summary>
        private RBaseRemittance m_LinkedRemittance;
        /// <summary>
        /// m_Type and m_TypeDocumentID together describe the typical operation document: m_Type
        /// caches the resolved object and m_TypeDocumentID keeps its id so the object can be
        /// fetched later. The Type setter updates both, while the FHTP setter stores only the id
        /// and clears the cache.
        /// </summary>
        private ITypicalOperationDocument m_Type;
        private decimal? m_TypeDocumentID;
        /// <summary>
        /// m_Date is also the date that GenerateNumber hands to the number template, so it affects
        /// generated numbers as well as the N52DODT column.
        /// </summary>
        private DateTime m_Date;
        private DateTime m_CreateDate;
        private string m_Number;
        private string m_Description;
        private string m_ErrorMessage;
        private string m_Comment;
        private string m_AdditionalInfo;
        private DateTime? m_AccountingTransactionDate;
        private decimal? m_SettlmentID;
        private decimal? m_PhaseID;
        /// <summary>
        /// Fields with short uppercase names mirror the N52 columns with the same suffix, as the
        /// attributes on their properties show. The class stores and returns them unchanged and
        /// gives them no further meaning.
        /// </summary>
        private decimal? m_KNFC;
        private DateTime? m_EDDT;
        private decimal? m_EXIS;
        private decimal? m_Order;
        private decimal? m_FRID;
        private string m_IOOL;
        private string m_PC39;
        private string m_SORT;
        private decimal? m_FileID;
        private string m_ADPR;
        private DateTime? m_RETD;
        private string m_PSPO;
        private decimal? m_VOPC;
        private string m_DCFC;
        private string m_NTOC;
        private string m_PayerDocument;
        /// <summary>
        /// The three enum fields have no column attribute of their own. DIRT, CANL and SOID convert
        /// them to and from decimals for the N52DIRT, N52CANL and N52SOID columns.
        /// </summary>
        private RemittanceDirection m_Direction;
        private RemittanceTransferType m_TransferType;
        private AppearanceSourceType m_SourceType;
        private string m_ExternalId;
        private string m_ExternalNumber;
        private decimal? m_BankCorrespondentAgreeID;
        private decimal? m_CreatorID;
        private decimal? m_InspectorID;
        /// <summary>
        /// m_DepartmentID is the only non-nullable decimal among the id fields. A document that was
        /// never given a department therefore reports 0 rather than null.
        /// </summary>
        private decimal m_DepartmentID;
        private decimal? m_LegalPaymentID;
        /// <summary>
        /// Payer (debit) block: account id and number, client type, document, code, agreement, bank
        /// details and personal data. The recipient (credit) block starting at m_CACC mirrors it
        /// field for field.
        /// </summary>
        private decimal? m_DACC;
        private string m_DebitAccount;
        private long? m_DBST;
        private decimal? m_DHTD;
        private decimal? m_DCOD;
        private decimal? m_PayerAgreeID;
        private decimal? m_BankPayerID;
        private string m_BankPayerBIC;
        private string m_BankPayerLoroAccount;
        private string m_BankPayerSWIFT;
        private string m_BankPayerName;
        private string m_BankPayerAddress;
        private string m_PayerINN;
        private string m_PayerKPP;
        private string m_PayerFIO;
        private DateTime? m_PayerBithDate;
        private string m_PayerBithPlace;
        private string m_PayerAddress;
        private decimal? m_CACC;
        private string m_CreditAccount;
        private long? m_CBST;
        private decimal? m_CHTD;
        private decimal? m_CCOD;
        private decimal? m_RecipientAgreeID;
        private decimal? m_BankRecipientID;
        private string m_BankRecipientBIC;
        private string m_BankRecipientLoroAccount;
        private string m_BankRecipientSWIFT;
        private string m_BankRecipientName;
        private string m_BankRecipientAddress;
        private string m_RecipientINN;
        private string m_RecipientKPP;
        private string m_RecipientFIO;
        private string m_RecipientAddress;
        /// <summary>
        /// m_RecipientType has no decimal twin property in this class, unlike the three enums
        /// above.
        /// </summary>
        private RemittanceRecipientType m_RecipientType;
        /// <summary>
        /// Intermediary bank block: its SWIFT, name, address and id, and the recipient bank's loro
        /// account held at that intermediary. Its country is kept separately in
        /// m_BankIntermediaryCountry.
        /// </summary>
        private string m_BankIntermediarySWIFT;
        private string m_BankIntermediaryName;
        private string m_BankIntermediaryAddress;
        private decimal? m_BankIntermediaryID;
        private string m_BankRecipientLoroAccountInBankIntermediary;
        /// <summary>
        /// The three bank countries are typed RCountry, while the two personal countries are typed
        /// ICountry. DCNT, CCNT, PCNT, DCCN and CCCN convert each of them to and from a decimal id.
        /// </summary>
        private RCountry m_BankPayerCountry;
        private RCountry m_BankRecipientCountry;
        private RCountry m_BankIntermediaryCountry;
        private ICountry m_PayerCountry;
        private ICountry m_RecipientCountry;

        /// <summary>
        /// Дата документа
        /// </summary>
        [RSavedProperty("N52DODT", "p_dDODT", SavedOraType = DbParameterType.DateTime)]
        public DateTime Date
        {
            get
            {
                // Every getter in the class that returns a field calls CheckLoad first. Setters
                // skip CheckLoad and write the field at once, then pass NotifyPropertyChanged a
                // string equal to the property name. That string has to be changed by hand if the
                // property is renamed.
                CheckLoad();
                return m_Date;
            }
            set
            {
                // The value is stored as given, time part included. Only Initialize guarantees a
                // date without a time part, and only for a newly built object.
                m_Date = value;
                NotifyPropertyChanged("Date");
            }
        }

        /// <summary>
        /// Дата создания документа
        /// </summary>
        [RSavedProperty("N52CRDT", "p_dCRDT", SavedOraType = DbParameterType.DateTime)]
        public DateTime CreateDate
        {
            get
            {
                CheckLoad();
                return m_CreateDate;
            }
            set
            {
                // CreateDate (N52CRDT) and Date (N52DODT) are separate columns, so setting one
                // never changes the other.
                m_CreateDate = value;
                NotifyPropertyChanged("CreateDate");
            }
        }

        /// <summary>
        /// Номер документа
        /// </summary>
        [RSavedProperty("N52DNUM", "p_sDNUM")]
        public string Number
        {
            get
            {
                CheckLoad();
                return m_Number;
            }
            set
            {
                // GenerateNumber returns a number but never assigns it here. A caller that wants a
                // template-based number must put the result into this property itself.
                m_Number = value;
                NotifyPropertyChanged("Number");
            }
        }

        /// <summary>
        /// Назначение платежа
        /// </summary>
        [RSavedProperty("N52DESK", "p_sDESK")]
        public string Description
        {
            get
            {
                CheckLoad();
                return m_Description;
            }
            set
            {
                // Null and empty strings are both kept as given. Nothing in this class trims or
                // checks the purpose text.
                m_Description = value;
                NotifyPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Описание ошибки обработки
        /// </summary>
        [RSavedProperty("N52EDSC", "p_sEDSC")]
        public string ErrorMessage
        {
            get
            {
                CheckLoad();
                return m_ErrorMessage;
            }
            set
            {
                // ErrorMessage has a public setter and its own column (N52EDSC). A processing
                // error text can therefore be put onto the document and saved with it like any
                // other field.
                m_ErrorMessage = value;
                NotifyPropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// Комментарий
        /// </summary>
        [RSavedProperty("N52COMM", "p_sCOMM")]
        public string Comment
        {
            get
            {
                CheckLoad();
                return m_Comment;
            }
            set
            {
                // Comment, AdditionalInfo and Description are three independent strings with
                // separate columns. Writing one leaves the others as they are.
                m_Comment = value;
                NotifyPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Дополнительная информация
        /// </summary>
        [RSavedProperty("N52ADDI", "p_sADDI")]
        public string AdditionalInfo
        {
            get
            {
                CheckLoad();
                return m_AdditionalInfo;
            }
            set
            {
                m_AdditionalInfo = value;
                NotifyPropertyChanged("AdditionalInfo");
            }
        }

        /// <summary>
        /// Дата проводки
        /// </summary>
        [RSavedProperty("N52VALD", "p_dVALD", SavedOraType = DbParameterType.DateTime)]
        public DateTime? AccountingTransactionDate
        {
            get
            {
                CheckLoad();
                return m_AccountingTransactionDate;
            }
            set
            {
                // Unlike Date and CreateDate, this date is nullable, so a document without a
                // posting date holds null instead of a default DateTime.
                m_AccountingTransactionDate = value;
                NotifyPropertyChanged("AccountingTransactionDate");
            }
        }

        /// <summary>
        /// Расчет с провайдером
        /// </summary>
        [RSavedProperty("N52STID", "p_nSTID")]
        public decimal? SettlmentID
        {
            get
            {
                CheckLoad();
                return m_SettlmentID;
            }
            set
            {
                // SettlmentID and PhaseID are plain nullable ids. Nothing here turns them into
                // objects, unlike the country and linked-document ids further down.
                m_SettlmentID = value;
                NotifyPropertyChanged("SettlmentID");
            }
        }

        /// <summary>
        /// Фаза операции
        /// </summary>
        [RSavedProperty("N52PHID", "p_nPHID")]
        public decimal? PhaseID
        {
            get
            {
                CheckLoad();
                return m_PhaseID;
            }
            set
            {
                m_PhaseID = value;
                NotifyPropertyChanged("PhaseID");
            }
        }

        /// <summary>
        /// Column N52KNFC of the remittance record, kept as the virtual save passes it on.
        /// </summary>
        [RSavedProperty("N52KNFC", "p_nKNFC")]
        public decimal? KNFC
        {
            get
            {
                CheckLoad();
                return m_KNFC;
            }
            set
            {
                // KNFC, EXIS and FRID are nullable decimals, and IOOL, PC39, SORT, ADPR, PSPO,
                // DCFC and NTOC are strings. All of them follow the same get-with-CheckLoad and
                // set-with-notify pattern, with no checks on the value.
                m_KNFC = value;
                NotifyPropertyChanged("KNFC");
            }
        }

        /// <summary>
        /// Column N52EDDT of the remittance record, kept as the virtual save passes it on.
        /// </summary>
        [RSavedProperty("N52EDDT", "p_dEDDT", SavedOraType = DbParameterType.DateTime)]
        public DateTime? EDDT
        {
            get
            {
                CheckLoad();
                return m_EDDT;
            }
            set
            {
                // EDDT and RETD are the only dates among the short-named columns. Their attributes
                // set SavedOraType to DateTime, just as Date and CreateDate do.
                m_EDDT = value;
                NotifyPropertyChanged("EDDT");
            }
        }

        /// <summary>
        /// Column N52EXIS of the remittance record, kept as the virtual save passes it on.
        /// </summary>
        [RSavedProperty("N52EXIS", "p_nEXIS")]
        public decimal? EXIS
        {
            get
            {
                CheckLoad();
                return m_EXIS;
            }
            set
            {
                m_EXIS = value;
                NotifyPropertyChanged("EXIS");
            }
        }

        /// <summary>
        /// Очередность платежа
        /// </summary>
        [RSavedProperty("N52EXPR", "p_nEXPR")]
        public decimal? Order
        {
            get
            {
                CheckLoad();
                return m_Order;
            }
            set
            {
                // Order is nullable, so a document with no payment order keeps null rather than 0.
                m_Order = value;
                NotifyPropertyChanged("Order");
            }
        }

        /// <summary>
        /// Column N52FRID of the remittance record, kept as the virtual save passes it on.
        /// </summary>
        [RSavedProperty("N52FRID", "p_nFRID")]
        public decimal? FRID
        {
            get
            {
                CheckLoad();
                return m_FRID;
            }
            set
            {
                m_FRID = value;
                NotifyPropertyChanged("FRID");
            }
        }

        /// <summary>
        /// Column N52IOOL of the remittance record, kept as the virtual save passes it on.
        /// </summary>
        [RSavedProperty("N52IOOL", "p_sIOOL")]
        public string IOOL
        {
            get
            {
                CheckLoad();
                return m_IOOL;
            }
            set
            {
                m_IOOL = value;
                NotifyPropertyChanged("IOOL");
            }
        }

        /// <summary>
        /// Column N52PC39 of the remittance record, kept as the virtual save passes it on.
        /// </summary>
        [RSavedProperty("N52PC39", "p_sPC39")]
        public string PC39
        {
            get
            {
                CheckLoad();
                return m_PC39;
            }
            set
            {
                m_PC39 = value;
                NotifyPropertyChanged("PC39");
            }
        }

        /// <summary>
        /// Column N52SORT of the remittance record, kept as the virtual save passes it on.
        /// </summary>
        [RSavedProperty("N52SORT", "p_sSORT")]
        public string SORT
        {
            get
            {
                CheckLoad();
                return m_SORT;
            }
            set
            {
                m_SORT = value;
                NotifyPropertyChanged("SORT");
            }
        }

        /// <summary>
        /// Файл обмена
        /// </summary>
        [RSavedProperty("N52FSID", "p_nFSID")]
        public decimal? FileID
        {
            get
            {
                CheckLoad();
                return m_FileID;
            }
            set
            {
                // FileID links the document to an exchange file by id only. No file object is
                // fetched here, unlike the id properties that go through the factory.
                m_FileID = value;
                NotifyPropertyChanged("FileID");
            }
        }

        /// <summary>
        /// Column N52ADPR of the remittance record, kept as the virtual save passes it on.
        /// </summary>
        [RSavedProperty("N52ADPR", "p_sADPR")]
        public string ADPR
        {
            get
            {
                CheckLoad();
                return m_ADPR;
            }
            set
            {
                m_ADPR = value;
                NotifyPropertyChanged("ADPR");
            }
        }

        /// <summary>
        /// Column N52RETD of the remittance record, kept as the virtual save passes it on.
        /// </summary>
        [RSavedProperty("N52RETD", "p_dRETD", SavedOraType = DbParameterType.DateTime)]
        public DateTime? RETD
        {
            get
            {
                CheckLoad();
                return m_RETD;
            }
            set
            {
                m_RETD = value;
                NotifyPropertyChanged("RETD");
            }
        }

        /// <summary>
        /// Column N52PSPO of the remittance record, kept as the virtual save passes it on.
        /// </summary>
        [RSavedProperty("N52PSPO", "p_sPSPO")]
        public string PSPO
        {
            get
            {
                CheckLoad();
                return m_PSPO;
            }
            set
            {
                m_PSPO = value;
                NotifyPropertyChanged("PSPO");
            }
        }

        /// <summary>
        /// Код вида валютной операции
        /// </summary>
        [RSavedProperty("N52VOPC", "p_nVOPC")]
        public decimal? VOPC
        {
            get
            {
                CheckLoad();
                return m_VOPC;
            }
            set
            {
                // The parameter names follow the value types throughout: p_n for decimals and
                // longs (p_nVOPC), p_s for strings (p_sDCFC, p_sNTOC) and p_d for dates. A new
                // property should keep that prefix in step with its type.
                m_VOPC = value;
                NotifyPropertyChanged("VOPC");
            }
        }

        /// <summary>
        /// Column N52DCFC of the remittance record, kept as the virtual save passes it on.
        /// </summary>
        [RSavedProperty("N52DCFC", "p_sDCFC")]
        public string DCFC
        {
            get
            {
                CheckLoad();
                return m_DCFC;
            }
            set
            {
                m_DCFC = value;
                NotifyPropertyChanged("DCFC");
            }
        }

        /// <summary>
        /// Column N52NTOC of the remittance record, kept as the virtual save passes it on.
        /// </summary>
        [RSavedProperty("N52NTOC", "p_sNTOC")]
        public string NTOC
        {
            get
            {
                CheckLoad();
                return m_NTOC;
            }
            set
            {
                m_NTOC = value;
                NotifyPropertyChanged("NTOC");
            }
        }

        /// <summary>
        /// Документ плательщика
        /// </summary>
        [RSavedProperty("N52DDOC", "p_sDDOC")]
        public string PayerDocument
        {
            get
            {
                CheckLoad();
                return m_PayerDocument;
            }
            set
            {
                // PayerDocument (string, N52DDOC) and DHTD (decimal, N52DHTD) share the summary
                // text Документ плательщика, but they are different columns with different types.
                m_PayerDocument = value;
                NotifyPropertyChanged("PayerDocument");
            }
        }

        /// <summary>
        /// Направление платежа
        /// </summary>
        public RemittanceDirection Direction
        {
            get
            {
                CheckLoad();
                return m_Direction;
            }
            set
            {
                // DIRT reads this property to produce the number for N52DIRT. Any value stored
                // here, including an enum value with no named member, is what DIRT returns.
                m_Direction = value;
                NotifyPropertyChanged("Direction");
            }
        }

        /// <summary>
        /// Вид перевода
        /// </summary>
        public RemittanceTransferType TransferType
        {
            get
            {
                CheckLoad();
                return m_TransferType;
            }
            set
            {
                // CANL reads this property and casts it to decimal for N52CANL.
                m_TransferType = value;
                NotifyPropertyChanged("TransferType");
            }
        }

        /// <summary>
        /// Источник появления документа
        /// </summary>
        public AppearanceSourceType SourceType
        {
            get
            {
                CheckLoad();
                return m_SourceType;
            }
            set
            {
                // SOID reads this property and casts it to decimal for N52SOID.
                m_SourceType = value;
                NotifyPropertyChanged("SourceType");
            }
        }

        /// <summary>
        /// Идентификатор перевода во внешней системе
        /// </summary>
        [RSavedProperty("N52EXID", "p_sEXID")]
        public string ExternalId
        {
            get
            {
                CheckLoad();
                return m_ExternalId;
            }
            set
            {
                // ExternalId and ExternalNumber are separate strings with their own columns.
                // Nothing here links one to the other or checks that either is set.
                m_ExternalId = value;
                NotifyPropertyChanged("ExternalId");
            }
        }

        /// <summary>
        /// Номер перевода во внешней системе
        /// </summary>
        [RSavedProperty("N52EXNM", "p_sEXNM")]
        public string ExternalNumber
        {
            get
            {
                CheckLoad();
                return m_ExternalNumber;
            }
            set
            {
                m_ExternalNumber = value;
                NotifyPropertyChanged("ExternalNumber");
            }
        }

        /// <summary>
        /// Договор корреспондентских отношений банка
        /// </summary>
        [RSavedProperty("N52BCID", "p_nBCID")]
        public decimal? BankCorrespondentAgreeID
        {
            get
            {
                CheckLoad();
                return m_BankCorrespondentAgreeID;
            }
            set
            {
                // This agreement id is public, while the payer and recipient agreement ids below
                // are protected virtual.
                m_BankCorrespondentAgreeID = value;
                NotifyPropertyChanged("BankCorrespondentAgreeID");
            }
        }

        /// <summary>
        /// Исполнитель
        /// </summary>
        [RSavedProperty("N52USR0", "p_nUSR0")]
        protected virtual decimal? CreatorID
        {
            get
            {
                CheckLoad();
                return m_CreatorID;
            }
            set
            {
                // CreatorID, InspectorID and DepartmentID are protected, so only this class and
                // derived classes can set the executor, controller and department.
                m_CreatorID = value;
                NotifyPropertyChanged("CreatorID");
            }
        }

        /// <summary>
        /// Контролер
        /// </summary>
        [RSavedProperty("N52USR1", "p_nUSR1")]
        protected virtual decimal? InspectorID
        {
            get
            {
                CheckLoad();
                return m_InspectorID;
            }
            set
            {
                m_InspectorID = value;
                NotifyPropertyChanged("InspectorID");
            }
        }

        /// <summary>
        /// Подразделение исполнения документа
        /// </summary>
        [RSavedProperty("N52OWID", "p_nOWID")]
        protected virtual decimal DepartmentID
        {
            get
            {
                CheckLoad();
                return m_DepartmentID;
            }
            set
            {
                m_DepartmentID = value;
                NotifyPropertyChanged("DepartmentID");
            }
        }

        /// <summary>
        /// Платеж юридическому лицу
        /// </summary>
        protected virtual decimal? LegalPaymentID
        {
            get
            {
                CheckLoad();
                return m_LegalPaymentID;
            }
            set
            {
                // LegalPaymentID carries no RSavedProperty attribute. Unlike its neighbours, this
                // class does not tie it to any N52 column.
                m_LegalPaymentID = value;
                NotifyPropertyChanged("LegalPaymentID");
            }
        }

        /// <summary>
        /// Счет плательщика
        /// </summary>
        [RSavedProperty("N52DACC", "p_nDACC")]
        protected virtual decimal? DACC
        {
            get
            {
                CheckLoad();
                return m_DACC;
            }
            set
            {
                // DACC holds the payer account's id, while DebitAccount holds its number as text
                // in column N52DACN. Nothing here keeps the two consistent.
                m_DACC = value;
                NotifyPropertyChanged("DACC");
            }
        }

        /// <summary>
        /// Номер счета плательщика
        /// </summary>
        [RSavedProperty("N52DACN", "p_sDACN")]
        protected virtual string DebitAccount
        {
            get
            {
                CheckLoad();
                return m_DebitAccount;
            }
            set
            {
                m_DebitAccount = value;
                NotifyPropertyChanged("DebitAccount");
            }
        }

        /// <summary>
        /// Тип клиента плательщика
        /// </summary>
        [RSavedProperty("N52DBST", "p_nDBST")]
        protected virtual long? DBST
        {
            get
            {
                CheckLoad();
                return m_DBST;
            }
            set
            {
                // DBST and CBST are long? while the other ids are decimal?. Their setters accept
                // any long, null included.
                m_DBST = value;
                NotifyPropertyChanged("DBST");
            }
        }

        /// <summary>
        /// Документ плательщика
        /// </summary>
        [RSavedProperty("N52DHTD", "p_nDHTD")]
        protected virtual decimal? DHTD
        {
            get
            {
                CheckLoad();
                return m_DHTD;
            }
            set
            {
                m_DHTD = value;
                NotifyPropertyChanged("DHTD");
            }
        }

        /// <summary>
        /// Код плательщика
        /// </summary>
        [RSavedProperty("N52DCOD", "p_nDCOD")]
        protected virtual decimal? DCOD
        {
            get
            {
                CheckLoad();
                return m_DCOD;
            }
            set
            {
                m_DCOD = value;
                NotifyPropertyChanged("DCOD");
            }
        }

        /// <summary>
        /// Договор плательщика
        /// </summary>
        [RSavedProperty("N52DAID", "p_nDAID")]
        protected virtual decimal? PayerAgreeID
        {
            get
            {
                CheckLoad();
                return m_PayerAgreeID;
            }
            set
            {
                // PayerAgreeID (N52DAID) and RecipientAgreeID (N52CAID) are independent of
                // BankCorrespondentAgreeID.
                m_PayerAgreeID = value;
                NotifyPropertyChanged("PayerAgreeID");
            }
        }

        /// <summary>
        /// Банк плательщика
        /// </summary>
        [RSavedProperty("N52DBID", "p_nDBID")]
        protected virtual decimal? BankPayerID
        {
            get
            {
                CheckLoad();
                return m_BankPayerID;
            }
            set
            {
                // Setting the bank id does not refill the BIC, loro account, SWIFT, name or
                // address that follow. A caller that changes the payer's bank must set each of
                // those fields itself.
                m_BankPayerID = value;
                NotifyPropertyChanged("BankPayerID");
            }
        }

        /// <summary>
        /// БИК банка плательщика
        /// </summary>
        [RSavedProperty("N52DBIK", "p_sDBIK")]
        protected virtual string BankPayerBIC
        {
            get
            {
                CheckLoad();
                return m_BankPayerBIC;
            }
            set
            {
                m_BankPayerBIC = value;
                NotifyPropertyChanged("BankPayerBIC");
            }
        }

        /// <summary>
        /// Корсчет банка плательщика
        /// </summary>
        [RSavedProperty("N52DBKA", "p_sDBKA")]
        protected virtual string BankPayerLoroAccount
        {
            get
            {
                CheckLoad();
                return m_BankPayerLoroAccount;
            }
            set
            {
                m_BankPayerLoroAccount = value;
                NotifyPropertyChanged("BankPayerLoroAccount");
            }
        }

        /// <summary>
        /// SWIFT банка плательщика
        /// </summary>
        [RSavedProperty("N52DSWT", "p_sDSWT")]
        protected virtual string BankPayerSWIFT
        {
            get
            {
                CheckLoad();
                return m_BankPayerSWIFT;
            }
            set
            {
                m_BankPayerSWIFT = value;
                NotifyPropertyChanged("BankPayerSWIFT");
            }
        }

        /// <summary>
        /// Наименование банка плательщика
        /// </summary>
        [RSavedProperty("N52DBNK", "p_sDBNK")]
        protected virtual string BankPayerName
        {
            get
            {
                CheckLoad();
                return m_BankPayerName;
            }
            set
            {
                m_BankPayerName = value;
                NotifyPropertyChanged("BankPayerName");
            }
        }

        /// <summary>
        /// Адрес банка плательщика
        /// </summary>
        [RSavedProperty("N52DBAD", "p_sDBAD")]
        protected virtual string BankPayerAddress
        {
            get
            {
                CheckLoad();
                return m_BankPayerAddress;
            }
            set
            {
                m_BankPayerAddress = value;
                NotifyPropertyChanged("BankPayerAddress");
            }
        }

        /// <summary>
        /// ИНН плательщика
        /// </summary>
        [RSavedProperty("N52DINN", "p_sDINN")]
        public virtual string PayerINN
        {
            get
            {
                CheckLoad();
                return m_PayerINN;
            }
            set
            {
                // PayerINN, PayerKPP and PayerFIO are public virtual, unlike the rest of the payer
                // block. Outside code can read and write them, and a derived class can still
                // override them.
                m_PayerINN = value;
                NotifyPropertyChanged("PayerINN");
            }
        }

        /// <summary>
        /// КПП плательщика
        /// </summary>
        [RSavedProperty("N52DKPP", "p_sDKPP")]
        public virtual string PayerKPP
        {
            get
            {
                CheckLoad();
                return m_PayerKPP;
            }
            set
            {
                m_PayerKPP = value;
                NotifyPropertyChanged("PayerKPP");
            }
        }

        /// <summary>
        /// Наименование плательщика
        /// </summary>
        [RSavedProperty("N52DNAM", "p_sDNAM")]
        public virtual string PayerFIO
        {
            get
            {
                CheckLoad();
                return m_PayerFIO;
            }
            set
            {
                m_PayerFIO = value;
                NotifyPropertyChanged("PayerFIO");
            }
        }

        /// <summary>
        /// Дата рождения плательщика
        /// </summary>
        [RSavedProperty("N52DDBI", "p_dDDBI", SavedOraType = DbParameterType.DateTime)]
        protected virtual DateTime? PayerBithDate
        {
            get
            {
                CheckLoad();
                return m_PayerBithDate;
            }
            set
            {
                // A null birth date means none is held. The attribute saves it with SavedOraType
                // DateTime, like the other dates.
                m_PayerBithDate = value;
                NotifyPropertyChanged("PayerBithDate");
            }
        }

        /// <summary>
        /// Место рождения плательщика
        /// </summary>
        [RSavedProperty("N52DLBI", "p_sDLBI")]
        protected virtual string PayerBithPlace
        {
            get
            {
                CheckLoad();
                return m_PayerBithPlace;
            }
            set
            {
                m_PayerBithPlace = value;
                NotifyPropertyChanged("PayerBithPlace");
            }
        }

        /// <summary>
        /// Адрес плательщика
        /// </summary>
        [RSavedProperty("N52DADR", "p_sDADR")]
        protected virtual string PayerAddress
        {
            get
            {
                CheckLoad();
                return m_PayerAddress;
            }
            set
            {
                // The payer address is a single free-text string. The payer's citizenship is held
                // separately as an ICountry in PayerCountry.
                m_PayerAddress = value;
                NotifyPropertyChanged("PayerAddress");
            }
        }

        /// <summary>
        /// Счет получателя
        /// </summary>
        [RSavedProperty("N52CACC", "p_nCACC")]
        protected virtual decimal? CACC
        {
            get
            {
                CheckLoad();
                return m_CACC;
            }
            set
            {
                // Recipient counterpart of DACC: CACC holds the account id and CreditAccount holds
                // the account number in N52CACN.
                m_CACC = value;
                NotifyPropertyChanged("CACC");
            }
        }

        /// <summary>
        /// Номер счета получателя
        /// </summary>
        [RSavedProperty("N52CACN", "p_sCACN")]
        protected virtual string CreditAccount
        {
            get
            {
                CheckLoad();
                return m_CreditAccount;
            }
            set
            {
                m_CreditAccount = value;
                NotifyPropertyChanged("CreditAccount");
            }
        }

        /// <summary>
        /// Тип клиента получателя
        /// </summary>
        [RSavedProperty("N52CBST", "p_nCBST")]
        protected virtual long? CBST
        {
            get
            {
                CheckLoad();
                return m_CBST;
            }
            set
            {
                m_CBST = value;
                NotifyPropertyChanged("CBST");
            }
        }

        /// <summary>
        /// Документ получателя
        /// </summary>
        [RSavedProperty("N52CHTD", "p_nCHTD")]
        protected virtual decimal? CHTD
        {
            get
            {
                CheckLoad();
                return m_CHTD;
            }
            set
            {
                m_CHTD = value;
                NotifyPropertyChanged("CHTD");
            }
        }

        /// <summary>
        /// Код получателя
        /// </summary>
        [RSavedProperty("N52CCOD", "p_nCCOD")]
        protected virtual decimal? CCOD
        {
            get
            {
                CheckLoad();
                return m_CCOD;
            }
            set
            {
                m_CCOD = value;
                NotifyPropertyChanged("CCOD");
            }
        }

        /// <summary>
        /// Договор получателя
        /// </summary>
        [RSavedProperty("N52CAID", "p_nCAID")]
        protected virtual decimal? RecipientAgreeID
        {
            get
            {
                CheckLoad();
                return m_RecipientAgreeID;
            }
            set
            {
                m_RecipientAgreeID = value;
                NotifyPropertyChanged("RecipientAgreeID");
            }
        }

        /// <summary>
        /// Банк получателя
        /// </summary>
        [RSavedProperty("N52CBID", "p_nCBID")]
        protected virtual decimal? BankRecipientID
        {
            get
            {
                CheckLoad();
                return m_BankRecipientID;
            }
            set
            {
                // Like the payer bank, setting the recipient bank's id leaves its BIC, loro
                // account, SWIFT, name and address unchanged.
                m_BankRecipientID = value;
                NotifyPropertyChanged("BankRecipientID");
            }
        }

        /// <summary>
        /// БИК банка получателя
        /// </summary>
        [RSavedProperty("N52CBIK", "p_sCBIK")]
        protected virtual string BankRecipientBIC
        {
            get
            {
                CheckLoad();
                return m_BankRecipientBIC;
            }
            set
            {
                m_BankRecipientBIC = value;
                NotifyPropertyChanged("BankRecipientBIC");
            }
        }

        /// <summary>
        /// Корсчет банка получателя
        /// </summary>
        [RSavedProperty("N52CBKA", "p_sCBKA")]
        protected virtual string BankRecipientLoroAccount
        {
            get
            {
                CheckLoad();
                return m_BankRecipientLoroAccount;
            }
            set
            {
                m_BankRecipientLoroAccount = value;
                NotifyPropertyChanged("BankRecipientLoroAccount");
            }
        }

        /// <summary>
        /// SWIFT банка получателя
        /// </summary>
        [RSavedProperty("N52CSWT", "p_sCSWT")]
        protected virtual string BankRecipientSWIFT
        {
            get
            {
                CheckLoad();
                return m_BankRecipientSWIFT;
            }
            set
            {
                m_BankRecipientSWIFT = value;
                NotifyPropertyChanged("BankRecipientSWIFT");
            }
        }

        /// <summary>
        /// Наименование банка получателя
        /// </summary>
        [RSavedProperty("N52CBNK", "p_sCBNK")]
        protected virtual string BankRecipientName
        {
            get
            {
                CheckLoad();
                return m_BankRecipientName;
            }
            set
            {
                m_BankRecipientName = value;
                NotifyPropertyChanged("BankRecipientName");
            }
        }

        /// <summary>
        /// Адрес банка получателя
        /// </summary>
        [RSavedProperty("N52CBAD", "p_sCBAD")]
        protected virtual string BankRecipientAddress
        {
            get
            {
                CheckLoad();
                return m_BankRecipientAddress;
            }
            set
            {
                m_BankRecipientAddress = value;
                NotifyPropertyChanged("BankRecipientAddress");
            }
        }

        /// <summary>
        /// ИНН получателя
        /// </summary>
        [RSavedProperty("N52CINN", "p_sCINN")]
        public virtual string RecipientINN
        {
            get
            {
                CheckLoad();
                return m_RecipientINN;
            }
            set
            {
                // RecipientINN, RecipientKPP and RecipientFIO are public virtual, mirroring the
                // three payer properties of the same kind.
                m_RecipientINN = value;
                NotifyPropertyChanged("RecipientINN");
            }
        }

        /// <summary>
        /// КПП получателя
        /// </summary>
        [RSavedProperty("N52CKPP", "p_sCKPP")]
        public virtual string RecipientKPP
        {
            get
            {
                CheckLoad();
                return m_RecipientKPP;
            }
            set
            {
                m_RecipientKPP = value;
                NotifyPropertyChanged("RecipientKPP");
            }
        }

        /// <summary>
        /// Наименование получателя
        /// </summary>
        [RSavedProperty("N52CNAM", "p_sCNAM")]
        public virtual string RecipientFIO
        {
            get
            {
                CheckLoad();
                return m_RecipientFIO;
            }
            set
            {
                m_RecipientFIO = value;
                NotifyPropertyChanged("RecipientFIO");
            }
        }

        /// <summary>
        /// Адрес получателя
        /// </summary>
        [RSavedProperty("N52CADR", "p_sCADR")]
        protected virtual string RecipientAddress
        {
            get
            {
                CheckLoad();
                return m_RecipientAddress;
            }
            set
            {
                // RecipientAddress is protected, while the recipient's INN, KPP and name are
                // public.
                m_RecipientAddress = value;
                NotifyPropertyChanged("RecipientAddress");
            }
        }

        /// <summary>
        /// Тип получателя
        /// </summary>
        protected virtual RemittanceRecipientType RecipientType
        {
            get
            {
                CheckLoad();
                return m_RecipientType;
            }
            set
            {
                // Initialize sets m_RecipientType to NaturalPerson, so a new object reports that
                // value until it is changed here.
                m_RecipientType = value;
                NotifyPropertyChanged("RecipientType");
            }
        }

        /// <summary>
        /// SWIFT банка-посредника
        /// </summary>
        [RSavedProperty("N52PSWT", "p_sPSWT")]
        protected virtual string BankIntermediarySWIFT
        {
            get
            {
                CheckLoad();
                return m_BankIntermediarySWIFT;
            }
            set
            {
                // The intermediary's SWIFT, name and address are only set by their setters. They
                // are independent strings and are not derived from BankIntermediaryID.
                m_BankIntermediarySWIFT = value;
                NotifyPropertyChanged("BankIntermediarySWIFT");
            }
        }

        /// <summary>
        /// Наименование банка-посредника
        /// </summary>
        [RSavedProperty("N52PBNK", "p_sPBNK")]
        protected virtual string BankIntermediaryName
        {
            get
            {
                CheckLoad();
                return m_BankIntermediaryName;
            }
            set
            {
                m_BankIntermediaryName = value;
                NotifyPropertyChanged("BankIntermediaryName");
            }
        }

        /// <summary>
        /// Адрес банка-посредника
        /// </summary>
        [RSavedProperty("N52PBAD", "p_sPBAD")]
        protected virtual string BankIntermediaryAddress
        {
            get
            {
                CheckLoad();
                return m_BankIntermediaryAddress;
            }
            set
            {
                m_BankIntermediaryAddress = value;
                NotifyPropertyChanged("BankIntermediaryAddress");
            }
        }

        /// <summary>
        /// Bank of the intermediary (its id), stored beside the intermediary's SWIFT, name and address
        /// </summary>
        [RSavedProperty("N52PBID", "p_nPBID")]
        protected virtual decimal? BankIntermediaryID
        {
            get
            {
                CheckLoad();
                return m_BankIntermediaryID;
            }
            set
            {
                // Setting the intermediary bank id leaves BankIntermediaryCountry, and so PCNT,
                // unchanged.
                m_BankIntermediaryID = value;
                NotifyPropertyChanged("BankIntermediaryID");
            }
        }

        /// <summary>
        /// Loro account of the recipient's bank in the intermediary bank
        /// </summary>
        [RSavedProperty("N52PACC", "p_sPACC")]
        protected virtual string BankRecipientLoroAccountInBankIntermediary
        {
            get
            {
                CheckLoad();
                return m_BankRecipientLoroAccountInBankIntermediary;
            }
            set
            {
                // Holds the account number as text in N52PACC. It belongs to the intermediary
                // block even though its name starts with BankRecipient.
                m_BankRecipientLoroAccountInBankIntermediary = value;
                NotifyPropertyChanged("BankRecipientLoroAccountInBankIntermediary");
            }
        }

        /// <summary>
        /// Страна банка плательщика
        /// </summary>
        protected virtual RCountry BankPayerCountry
        {
            get
            {
                CheckLoad();
                return m_BankPayerCountry;
            }
            set
            {
                // DCNT's setter assigns through here. A factory lookup that comes back null still
                // clears the country and raises the BankPayerCountry notification.
                m_BankPayerCountry = value;
                NotifyPropertyChanged("BankPayerCountry");
            }
        }

        /// <summary>
        /// Идентификатор: страна банка плательщика. Reads and sets the country through BankPayerCountry, so an
        /// override of BankPayerCountry is what is saved.
        /// </summary>
        [RSavedProperty("N52DCNT", "p_nDCNT")]
        protected decimal? DCNT
        {
            get
            {
                // Reads the virtual BankPayerCountry twice, so an override runs twice and, in the
                // version shown, so does CheckLoad. With a country whose ID is 12 this returns 12;
                // with no country it returns null.
                return BankPayerCountry == null ? (decimal?)null : BankPayerCountry.ID;
            }
            set
            {
                // A null id clears the country. Otherwise the factory is asked for an RCountry
                // with that id and the result is cast with as, so anything that is not an RCountry
                // also becomes null. DCNT raises no notification of its own beyond the
                // BankPayerCountry setter's.
                BankPayerCountry = value == null ? null : RBusinessObjectFactory.Current.GetObject(value.Value, typeof(RCountry)) as RCountry;
            }
        }

        /// <summary>
        /// Страна банка получателя
        /// </summary>
        protected virtual RCountry BankRecipientCountry
        {
            get
            {
                CheckLoad();
                return m_BankRecipientCountry;
            }
            set
            {
                m_BankRecipientCountry = value;
                NotifyPropertyChanged("BankRecipientCountry");
            }
        }

        /// <summary>
        /// Идентификатор: страна банка получателя. Reads and sets the country through BankRecipientCountry, so an
        /// override of BankRecipientCountry is what is saved.
        /// </summary>
        [RSavedProperty("N52CCNT", "p_nCCNT")]
        protected decimal? CCNT
        {
            get
            {
                // Same two reads as DCNT, applied to the recipient bank's country.
                return BankRecipientCountry == null ? (decimal?)null : BankRecipientCountry.ID;
            }
            set
            {
                // Same conversion as DCNT: a null id or a non-RCountry lookup result leaves
                // BankRecipientCountry null.
                BankRecipientCountry = value == null ? null : RBusinessObjectFactory.Current.GetObject(value.Value, typeof(RCountry)) as RCountry;
            }
        }

        /// <summary>
        /// Страна банка-посредника
        /// </summary>
        protected virtual RCountry BankIntermediaryCountry
        {
            get
            {
                CheckLoad();
                return m_BankIntermediaryCountry;
            }
            set
            {
                m_BankIntermediaryCountry = value;
                NotifyPropertyChanged("BankIntermediaryCountry");
            }
        }

        /// <summary>
        /// Идентификатор: страна банка-посредника. Reads and sets the country through BankIntermediaryCountry, so an
        /// override of BankIntermediaryCountry is what is saved.
        /// </summary>
        [RSavedProperty("N52PCNT", "p_nPCNT")]
        protected decimal? PCNT
        {
            get
            {
                // Returns the intermediary country's ID, or null when no country is held.
                return BankIntermediaryCountry == null ? (decimal?)null : BankIntermediaryCountry.ID;
            }
            set
            {
                // Same factory lookup and as cast as the other country ids, assigned through the
                // virtual BankIntermediaryCountry.
                BankIntermediaryCountry = value == null ? null : RBusinessObjectFactory.Current.GetObject(value.Value, typeof(RCountry)) as RCountry;
            }
        }

        /// <summary>
        /// Страна гражданства плательщика
        /// </summary>
        protected virtual ICountry PayerCountry
        {
            get
            {
                CheckLoad();
                return m_PayerCountry;
            }
            set
            {
                m_PayerCountry = value;
                NotifyPropertyChanged("PayerCountry");
            }
        }

        /// <summary>
        /// Идентификатор: страна гражданства плательщика. Reads and sets the country through PayerCountry, so an
        /// override of PayerCountry is what is saved.
        /// </summary>
        [RSavedProperty("N52DCCN", "p_nDCCN")]
        protected decimal? DCCN
        {
            get
            {
                // PayerCountry is typed ICountry, so the id comes from ICountry.ID, and an
                // override may return any ICountry implementation.
                return PayerCountry == null ? (decimal?)null : PayerCountry.ID;
            }
            set
            {
                // Only RCountry results are kept, although PayerCountry accepts any ICountry. An
                // object of another ICountry type from the factory becomes null after the as cast.
                PayerCountry = value == null ? null : RBusinessObjectFactory.Current.GetObject(value.Value, typeof(RCountry)) as RCountry;
            }
        }

        /// <summary>
        /// Страна гражданства получателя
        /// </summary>
        protected virtual ICountry RecipientCountry
        {
            get
            {
                CheckLoad();
                return m_RecipientCountry;
            }
            set
            {
                m_RecipientCountry = value;
                NotifyPropertyChanged("RecipientCountry");
            }
        }

        /// <summary>
        /// Идентификатор: страна гражданства получателя. Reads and sets the country through RecipientCountry, so an
        /// override of RecipientCountry is what is saved.
        /// </summary>
        [RSavedProperty("N52CCCN", "p_nCCCN")]
        protected decimal? CCCN
        {
            get
            {
                // Reads RecipientCountry twice, just as DCCN reads PayerCountry.
                return RecipientCountry == null ? (decimal?)null : RecipientCountry.ID;
            }
            set
            {
                // Same RCountry-only lookup as DCCN, assigned through the virtual RecipientCountry
                // setter.
                RecipientCountry = value == null ? null : RBusinessObjectFactory.Current.GetObject(value.Value, typeof(RCountry)) as RCountry;
            }
        }
        /// <summary>
        /// Направление платежа, сохраняемое числом
        /// </summary>
        [RSavedProperty("N52DIRT", "p_nDIRT")]
        protected decimal DIRT
        {
            // Casts the enum straight to decimal, so a Direction whose underlying value is 1
            // becomes 1m. Any CheckLoad call happens inside the Direction getter.
            get { return (decimal)Direction; }
            // Converts the decimal to int first, which drops any fraction (2.9m gives 2) and
            // throws OverflowException outside the int range. The int is then cast to the enum
            // without checking for a defined member, so 7m yields a RemittanceDirection of 7 even
            // if no member has that value.
            set { Direction = (RemittanceDirection)(int)value; }
        }

        /// <summary>
        /// Вид перевода, сохраняемый числом
        /// </summary>
        [RSavedProperty("N52CANL", "p_nCANL")]
        protected decimal CANL
        {
            // Same cast as DIRT, applied to TransferType.
            get { return (decimal)TransferType; }
            // Same truncating decimal-to-int step and unchecked enum cast as DIRT's setter.
            set { TransferType = (RemittanceTransferType)(int)value; }
        }

        /// <summary>
        /// Источник появления документа, сохраняемый числом
        /// </summary>
        [RSavedProperty("N52SOID", "p_nSOID")]
        protected decimal SOID
        {
            // Same cast as DIRT, applied to SourceType.
            get { return (decimal)SourceType; }
            // Same truncating, unchecked conversion as DIRT and CANL, stored through the
            // SourceType setter.
            set { SourceType = (AppearanceSourceType)(int)value; }
        }

        /// <summary>
        /// Типовой документ операции, по которому создан перевод
        /// </summary>
        public ITypicalOperationDocument Type
        {
            get
            {
                CheckLoad();
                // Fetches lazily: the factory is asked only when no object is cached and an id is
                // known. If GetObject returns something that is not an ITypicalOperationDocument,
                // m_Type stays null and the next read asks the factory again.
                if (m_Type == null && m_TypeDocumentID.HasValue)
                {
                    // The lookup requests type RTypicalOperationDocument, while the property
                    // itself accepts any ITypicalOperationDocument.
                    m_Type = RBusinessObjectFactory.Current.GetObject(m_TypeDocumentID.Value, typeof(RTypicalOperationDocument)) as ITypicalOperationDocument;
                }
                return m_Type;
            }
            set
            {
                m_Type = value;
                // Keeps the id in step with the object, so FHTP and later Type reads agree.
                // Assigning null clears both.
                m_TypeDocumentID = value == null ? (decimal?)null : value.ID;
                NotifyPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Numeric form of Type for column N52FHTP. Its getter reads the fields directly without
        /// CheckLoad, preferring m_Type.ID and falling back to m_TypeDocumentID. A value just
        /// written to FHTP is therefore returned as given until Type resolves it.
        /// </summary>
        [RSavedProperty("N52FHTP", "p_nFHTP")]
        protected decimal? FHTP
        {
            get { return m_Type != null ? m_Type.ID : m_TypeDocumentID; }
            set
            {
                // Stores only the id and drops any cached object, so the next Type read fetches
                // the document through the factory. No change notification is raised. After
                // setting 40 here, reading Type asks the factory for id 40.
                m_TypeDocumentID = value;
                m_Type = null;
            }
        }

        /// <summary>
        /// Сумма документа
        /// </summary>
        [RSavedProperty("N52SUMM", "p_nSUMM", "AmountInMinimalUnit")]
        [RSavedProperty("N52CURC", "p_nCURC", "Currency.ID")]
        public RSum Sum
        {
            get
            {
                CheckLoad();
                // Creates an empty RSum on first read, so this getter never returns null.
                // Assigning null through the setter lasts only until the next read, which creates
                // a fresh empty RSum. The two attributes take AmountInMinimalUnit and Currency.ID
                // from this object for N52SUMM and N52CURC.
                if (m_Sum == null)
                {
                    m_Sum = new RSum();
                }
                return m_Sum;
            }
            set
            {
                m_Sum = value;
                NotifyPropertyChanged("Sum");
            }
        }

        /// <summary>
        /// Комиссия с плательщика; its currency is the fee currency of the document.
        /// </summary>
        [RSavedProperty("N52FEES", "p_nFEES", "AmountInMinimalUnit")]
        [RSavedProperty("N52CURF", "p_nCURF", "Currency.ID")]
        public RSum PayerFeeSum
        {
            get
            {
                CheckLoad();
                if (m_PayerFeeSum == null)
                {
                    // Same lazy creation as Sum. Both fee properties name column N52CURF for their
                    // Currency.ID, but only this one names a parameter (p_nCURF); the recipient
                    // fee's entry leaves the parameter empty.
                    m_PayerFeeSum = new RSum();
                }
                return m_PayerFeeSum;
            }
            set
            {
                m_PayerFeeSum = value;
                NotifyPropertyChanged("PayerFeeSum");
            }
        }

        /// <summary>
        /// Комиссия агента (получателя), in the fee currency of the document.
        /// </summary>
        [RSavedProperty("N52FEED", "p_nFEED", "AmountInMinimalUnit")]
        [RSavedProperty("N52CURF", "", "Currency.ID")]
        public RSum RecipientFeeSum
        {
            get
            {
                CheckLoad();
                if (m_RecipientFeeSum == null)
                {
                    // Same lazy creation as Sum, so an unset recipient fee reads as an empty RSum
                    // rather than null.
                    m_RecipientFeeSum = new RSum();
                }
                return m_RecipientFeeSum;
            }
            set
            {
                m_RecipientFeeSum = value;
                NotifyPropertyChanged("RecipientFeeSum");
            }
        }

        /// <summary>
        /// Связанный документ (возврат или исправление)
        /// </summary>
        public RBaseRemittance LinkedRemittance
        {
            get
            {
                CheckLoad();
                return m_LinkedRemittance;
            }
            set
            {
                // RETP reads this same field, so setting a linked document here also changes the
                // id RETP reports.
                m_LinkedRemittance = value;
                NotifyPropertyChanged("LinkedRemittance");
            }
        }

        /// <summary>
        /// Идентификатор связанного документа
        /// </summary>
        [RSavedProperty("N52RETP", "p_nRETP")]
        protected decimal? RETP
        {
            get
            {
                // Reads m_LinkedRemittance directly, without CheckLoad. It returns the linked
                // document's ID, or null when no document is linked.
                return m_LinkedRemittance == null ? (decimal?)null : m_LinkedRemittance.ID;
            }
            set
            {
                // A null id clears the link. Otherwise the factory is asked for an
                // RBaseRemittance, and the as cast yields null for anything else. The field is
                // assigned directly, so no LinkedRemittance notification is raised.
                m_LinkedRemittance = value == null ? null : RBusinessObjectFactory.Current.GetObject(value.Value, typeof(RBaseRemittance)) as RBaseRemittance;
            }
        }

        /// <summary>
        /// Column N52TREC of the remittance record: the recipient's source document of a retail
        /// remittance, the dual-currency mark (1) of an online one.
        /// </summary>
        [RSavedProperty("N52TREC", "p_nTREC")]
        protected decimal? TREC { get; set; }

        /// <summary>
        /// The remittance number from the typical document's number template, interpreted on the
        /// remittance date; empty when the document has no template.
        /// </summary>
        protected string GenerateNumber(ITypicalOperationDocument p_objTypicalOperDoc)
        {
            // A null document and a document without a template both give string.Empty rather than
            // an exception.
            if (p_objTypicalOperDoc == null || p_objTypicalOperDoc.NumberTemplate == null)
            {
                return string.Empty;
            }
            // Reads Date through the property, so CheckLoad runs, and a new object uses the date
            // set by Initialize unless it was changed. A new, empty dictionary is passed on every
            // call. The Value of the interpreted result is returned, and Number is left untouched.
            return p_objTypicalOperDoc.NumberTemplate.Interpret(Date, new System.Collections.Generic.Dictionary<string, string>()).Value;
        }
    }
}
