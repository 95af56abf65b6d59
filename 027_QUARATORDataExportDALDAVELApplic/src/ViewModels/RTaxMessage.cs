/*
 * Models one message exchanged with the tax inspection, loaded and saved through the
 * TAX_DATA_EXCHANGE procedures named on the class. It also defines a collection that reads the
 * parts of a partial message by parent file id. Stored columns sit behind getters that call
 * CheckLoad first. Derived properties turn the one-letter FileType, the state code and the repeat
 * attempt number into a message kind, a numeric identifier, a query-kind string and a set of
 * flags. Related objects (text body, bank, account, parent message) are fetched on demand through
 * the object factory or a service adapter, some of them cached in fields. Saving is skipped unless
 * IsReadyToExport is set.
 */
#define DEBUG

using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Financial;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RLoadProcedure("TAX_DATA_EXCHANGE.GetMesRTExFTaxInspection", ThisOnly = true)]
    [RSavedProcedure("TAX_DATA_EXCHANGE.SaveMesRTExFTaxInspection", ThisOnly = true)]
    public class RTaxMessage : RBaseObject
    {
        #region constructors

        /// <summary>
        /// With these defaults FileType is empty, so Type is None and FNSQueryKindString returns an
        /// empty string. TransactionIDInDate starts at 0 and TransactionDate at the current local
        /// time.
        /// </summary>
        public RTaxMessage()
            : base()
        {
            m_TransactionDate = DateTime.Now;
            m_FileType = String.Empty;
            m_TransactionIDInDate = 0;
        }

        /// <summary>
        /// Runs the default constructor first, then overwrites all three defaults. ParentMessage
        /// uses this overload to build a light parent object of type P.
        /// </summary>
        public RTaxMessage(DateTime transactionDate, String fileType, Decimal transactionOnDateInFormatId)
            : this()
        {
            m_TransactionDate = transactionDate;
            m_FileType = fileType;
            m_TransactionIDInDate = transactionOnDateInFormatId;
        }
        #endregion

        #region properties

        protected DateTime m_TransactionDate;

        /// <summary>
        /// Together with TransactionIDInDate, this is the only property also handed to the load
        /// procedure, here as an input/output Date parameter.
        /// </summary>
        [RSavedProperty("B98P012", "")]
        [RSavedProperty("p_B98P012", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Date)]
        public DateTime TransactionDate
        {
            get
            {
                // Getters in this class call CheckLoad before returning their field; setters write
                // the field directly without it.
                CheckLoad();
                return m_TransactionDate;
            }
            set
            {
                m_TransactionDate = value;
            }
        }
        private DateTime? m_EventDate;
        [RSavedProperty("EventDate", "")]
        public DateTime? EventDate
        {
            get
            {
                CheckLoad();
                return m_EventDate;
            }
            set
            {
                m_EventDate = value;
            }
        }

        /// <summary>
        /// Stored as B98FLTP. It drives Type, both query-kind properties and every readiness flag
        /// below.
        /// </summary>
        protected String m_FileType;

        [RSavedProperty("B98FLTP", "")]
        public String FileType
        {
            get
            {
                CheckLoad();
                return m_FileType;
            }
            set
            {
                m_FileType = value;
            }
        }

        /// <summary>
        /// Compares FileType case-sensitively against the uppercase letters C through R, each
        /// mapped to one kind. Null, empty, lowercase or any other value leaves the result at
        /// TaxMessagesTypes.None.
        /// </summary>
        public TaxMessagesTypes Type
        {
            get
            {
                TaxMessagesTypes retVal = TaxMessagesTypes.None;
                switch (FileType)
                {
                    case "C":
                        retVal = TaxMessagesTypes.NewAccountOpened;
                        break;
                    case "D":
                        retVal = TaxMessagesTypes.AccountClosed;
                        break;
                    case "E":
                        retVal = TaxMessagesTypes.AccountChanged;
                        break;
                    case "F":
                        retVal = TaxMessagesTypes.NoticeForOpWithAccount;
                        break;
                    case "G":
                        retVal = TaxMessagesTypes.ReceiptForOpWithAccount;
                        break;
                    case "H":
                        retVal = TaxMessagesTypes.PauseOperationsForAccount;
                        break;
                    case "I":
                        retVal = TaxMessagesTypes.CancelPauseOperationForAccount;
                        break;
                    case "J":
                        retVal = TaxMessagesTypes.Transfer;
                        break;
                    case "K":
                        retVal = TaxMessagesTypes.AccountsInfoQuery;
                        break;
                    case "L":
                        retVal = TaxMessagesTypes.Requirement;
                        break;
                    case "M":
                        retVal = TaxMessagesTypes.BankGarantyRequirement;
                        break;
                    case "N":
                        retVal = TaxMessagesTypes.RestOnAccountInfo;
                        break;
                    case "O":
                        retVal = TaxMessagesTypes.AccountsExistsInfo;
                        break;
                    case "P":
                        retVal = TaxMessagesTypes.AccountOperationsInfo;
                        break;
                    case "Q":
                        retVal = TaxMessagesTypes.Notice365ForOpWithAccount;
                        break;
                    case "R":
                        retVal = TaxMessagesTypes.Receipt365ForOpWithAccount;
                        break;

                }
                return retVal;
            }
        }

        private decimal m_TransactionIDInDate = 0;
        /// <summary>
        /// The second attribute passes this value to the load procedure as an input/output Number,
        /// next to TransactionDate.
        /// </summary>
        [RSavedPropertyAttribute("B98P011", "")]
        [RSavedPropertyAttribute("p_B98P011", LoadDirection = ParameterDirection.InputOutput
                    , LoadOraType = DbParameterType.Number)]
        public decimal TransactionIDInDate
        {
            get
            {
                CheckLoad();
                return m_TransactionIDInDate;
            }
            set
            {
                m_TransactionIDInDate = value;
            }
        }

        /// <summary>
        /// The flag rules below treat the value 1 as the first attempt.
        /// </summary>
        private decimal m_RepeatAttemptNumber = 0;
        [RSavedProperty("B98RCD2", "")]
        public decimal RepeatAttemptNumber
        {
            get
            {
                CheckLoad();
                return m_RepeatAttemptNumber;
            }
            set
            {
                m_RepeatAttemptNumber = value;
            }
        }

        /// <summary>
        /// FileID and IncomingFileID are private and are read only by ID.
        /// </summary>
        private decimal m_FileID;
        [RSavedProperty("B98FSID", "")]
        private decimal FileID
        {
            get
            {
                CheckLoad();
                return m_FileID;
            }
            set
            {
                m_FileID = value;
            }
        }

        private decimal m_IncomingFileID;
        [RSavedProperty("B98FRID", "")]
        private decimal IncomingFileID
        {
            get
            {
                CheckLoad();
                return m_IncomingFileID;
            }
            set
            {
                m_IncomingFileID = value;
            }
        }

        /// <summary>
        /// Returns FileID if it is non-zero, else IncomingFileID if that is non-zero. Only when
        /// both are 0 does it build a number from TransactionIDInDate and TransactionDate.
        /// </summary>
        public Decimal ID
        {
            get
            {
                Decimal retVal = 0;
                if (FileID != 0)
                {
                    retVal = FileID;
                }
                else
                    if (IncomingFileID != 0)
                    {
                        retVal = IncomingFileID;
                    }
                    else
                    {
                        // Appends the two-digit day, the two-digit month and the year to the
                        // in-date id. Example: id 12, day 5 and month 3 give "12" + "05" + "03" +
                        // the four year digits, 10 characters in all.
                        String s = TransactionIDInDate.ToString() + TransactionDate.Day.ToString().PadLeft(2,'0') + TransactionDate.Month.ToString().PadLeft(2,'0') + TransactionDate.Year.ToString();
                        // Keeps at most the first 11 characters. With id 12 all 10 are kept; with
                        // id 1234 the string has 12 characters and the last year digit is cut.
                        // Longer ids lose more of the date.
                        s = s.Substring(0, Math.Min(11, s.Length));
                        retVal= Decimal.Parse(s);
                    }
                return retVal;
            }
        }

        private decimal m_ClobID = 0;
        [RSavedProperty("B98RND3", "")]
        public decimal ClobID
        {
            get
            {
                CheckLoad();
                return m_ClobID;
            }
            set
            {
                m_ClobID = value;
            }
        }
        /// <summary>
        /// The text body is fetched by ClobID on first access and then cached. A later change to
        /// ClobID does not fetch it again.
        /// </summary>
        private RLargeStringObject m_ClobObject;
        public RLargeStringObject ClobObject
        {
            get
            {
                if (m_ClobObject == null)
                {
                    m_ClobObject = RBusinessObjectFactory.Current.GetObject(ClobID, typeof(RLargeStringObject)) as RLargeStringObject;
                }
                return m_ClobObject;
            }
        }
        /// <summary>
        /// Each read scans the cached body text again.
        /// </summary>
        public Decimal IsComplexErrors
        {
            get
            {
                // Gives 1 when the text contains "<Ошибки", or when it has a КодРезПроверки
                // attribute and none with the value "01"; otherwise 0. Example: a body whose only
                // such attribute is "01" gives 0, and one whose only such attribute is "02" gives
                // 1. A body holding both "01" and "02" gives 0, and one with neither marker gives
                // 0.
                return (this.ClobObject.Value.Contains("<Ошибки") || (!this.ClobObject.Value.Contains("КодРезПроверки=\"01\"") && this.ClobObject.Value.Contains("КодРезПроверки=\""))) ? (Decimal)1 : (Decimal)0;
            }
        }
        public Decimal IsNotComplexErrors
        {
            get
            {
                // The exact 0/1 complement of IsComplexErrors.
                return (this.IsComplexErrors == 0) ? (Decimal)1 : (Decimal)0;
            }
        }


        private decimal m_PartNumber = 0;
        [RSavedProperty("B98P039", "")]
        public decimal PartNumber
        {
            get
            {
                CheckLoad();
                return m_PartNumber;
            }
            set
            {
                m_PartNumber = value;
            }
        }

        private decimal m_BankID = 0;
        [RSavedProperty("B98IIDC", "")]
        public decimal BankID
        {
            get
            {
                CheckLoad();
                return m_BankID;
            }
            set
            {
                m_BankID = value;
            }
        }
        /// <summary>
        /// A BankID above 0 loads that bank through RBank.GetBank. Otherwise each read returns a
        /// fresh RBank with New set, not a cached one.
        /// </summary>
        public IBank Bank
        {
            get
            {
                if (BankID > 0)
                {
                    return RBank.GetBank(BankID);
                }
                return new RBank() { New = true };
            }
        }

        private String m_MessageType;
        [RSavedProperty("B98RCID", "")]
        public String MessageType
        {
            get
            {
                CheckLoad();
                return m_MessageType;
            }
            set
            {
                m_MessageType = value;
            }
        }

        /// <summary>
        /// Types C, D, E, G, H, I, K, P and Q take the first character of MessageType, so for them
        /// MessageType must be non-empty or Substring throws. R asks the parent message, which is
        /// built with type P and so reads its own MessageType. Every other type gives an empty
        /// string.
        /// </summary>
        private String FNSQueryKindDec
        {
            get
            {
                String retVal = String.Empty;
                switch (this.FileType)
                {
                    case "C"://NewAccountOpened
                    case "D"://AccountClosed
                    case "E"://AccountChanged
                    case "G":
                    case "H":
                    case "I":
                    case "K":
                    case "P":
                    case "Q":
                        retVal = MessageType.Substring(0, 1);
                        break;
                    case "R":
                        retVal = ParentMessage.FNSQueryKindDec;
                        break;
                }
                return retVal;
            }
        }

        private decimal? m_ExcerptionPartInAccountFileNumber;
        [RSavedProperty("B98RNID", "")]
        public decimal? ExcerptionPartInAccountFileNumber
        {
            get
            {
                CheckLoad();
                return m_ExcerptionPartInAccountFileNumber;
            }
            set
            {
                m_ExcerptionPartInAccountFileNumber = value;
            }
        }

        private string m_AdditionalMessageInformation;
        [RSavedProperty("B98INFO", "")]
        public string AdditionalMessageInformation
        {
            get
            {
                CheckLoad();
                return m_AdditionalMessageInformation;
            }
            set
            {
                m_AdditionalMessageInformation = value;
            }
        }

        /// <summary>
        /// Returns prefix + extra + kind. Example: type P, MessageType starting with "1", no
        /// excerption part number and RepeatAttemptNumber 2 give "BVS2_ZSN". Type Q with
        /// AdditionalMessageInformation set and MessageType starting with "3" gives "PB2_ZSV".
        /// </summary>
        public String FNSQueryKindString
        {
            get
            {
                String retVal = String.Empty;
                // Query-kind digits 1, 3 and 2 map to ZSN, ZSV and ZSO. Any other value, including
                // the empty string from unsupported types, adds nothing.
                switch (this.FNSQueryKindDec)
                {
                    case "1":
                        retVal = "ZSN";
                        break;
                    case "3":
                        retVal = "ZSV";
                        break;
                    case "2":
                        retVal = "ZSO";
                        break;
                    default:
                        break;
                }
                String addInfo = String.Empty;
                switch (FileType)
                {
                    case "P":
                        // For P, BVS is chosen when the excerption part number is missing, zero or
                        // negative, and BVD otherwise. The repeat attempt number and an underscore
                        // are then appended.
                        if ((!ExcerptionPartInAccountFileNumber.HasValue) || (ExcerptionPartInAccountFileNumber <= 0))
                        {
                            addInfo = "BVS";
                        }
                        else
                        {
                            addInfo = "BVD";
                        }
                        addInfo += this.RepeatAttemptNumber + "_";
                        break;
                    case "Q":
                        if (String.IsNullOrEmpty(AdditionalMessageInformation))
                        {
                            addInfo = "PB1_";
                        }
                        else
                        {
                            addInfo = "PB2_";
                        }
                        break;
                    case "R":
                        // For R only the parent is consulted: BVD whenever the parent has any
                        // excerption part number, even 0, followed by the parent's repeat attempt
                        // number. Example: a parent with no part number and attempt 1 gives
                        // "KWTFCB_BVS1_" before the kind.
                        if (ParentMessage.ExcerptionPartInAccountFileNumber.HasValue)
                        {
                            addInfo = "BVD";
                        }
                        else
                        {
                            addInfo = "BVS";
                        }
                        addInfo += ParentMessage.RepeatAttemptNumber + "_";
                        break;

                }
                // The KWTFCB_ prefix is added for type R alone.
                String prefix = FileType == "R" ? "KWTFCB_" : String.Empty;
                return prefix + addInfo + retVal;
            }
        }


        private RTaxMessage m_ParentMessage;
        /// <summary>
        /// Built on first access by running RGetTransactionDateAndIDInDateForTaxMessageAdapter with
        /// ParentMessageID. The returned date and in-date id are wrapped in a new message of type
        /// P, which is cached, so a later change to ParentMessageID does not rebuild it. Only the
        /// query-kind properties use it, and only for type R.
        /// </summary>
        private RTaxMessage ParentMessage
        {
            get
            {
                if (m_ParentMessage == null)
                {
                    RGetTransactionDateAndIDInDateForTaxMessageAdapter adapter = new RGetTransactionDateAndIDInDateForTaxMessageAdapter(this.ParentMessageID);
                    adapter.Execute();
                    m_ParentMessage = new RTaxMessage(adapter.TransactionDate, "P", adapter.TransactionOnDateInFormatId);
                }
                return m_ParentMessage;
            }
        }

        #endregion

        #region new properties
        /// <summary>
        /// Read only by IsExistsAccountInAccountMessageType.
        /// </summary>
        private decimal m_AccountID;
        [RSavedProperty("ACNC", "")]
        private decimal AccountID
        {
            get
            {
                CheckLoad();
                return m_AccountID;
            }
            set { m_AccountID = value; }
        }

        private decimal m_ParentMessageID;
        [RSavedProperty("B98ROID", "")]
        public decimal ParentMessageID
        {
            get
            {
                CheckLoad();
                return m_ParentMessageID;
            }
            set { m_ParentMessageID = value; }
        }

        protected decimal m_MessageState;
        [RSavedProperty("B98SCDE", "")]
        public decimal MessageState
        {
            get
            {
                CheckLoad();
                return m_MessageState;
            }
            set { m_MessageState = value; }
        }

        public String m_FileName;
        [RSavedProperty("FileName", "")]
        public String FileName
        {
            get
            {
                CheckLoad();
                return m_FileName;
            }
            set { m_FileName = value; }
        }

        public TaxEventsStates MesState
        {
            get
            {
                // A typed view of MessageState; writing MesState goes through the MessageState
                // setter.
                return (TaxEventsStates)MessageState;
            }
            set { MessageState = (decimal)value; }
        }

        private decimal m_IntIsLastRedo;
        [RSavedProperty("IsLastRedo", "")]
        public decimal IntIsLastRedo
        {
            get
            {
                CheckLoad();
                return m_IntIsLastRedo;
            }
            set { m_IntIsLastRedo = value; }
        }

        private decimal m_IntIsReadyToExport;
        /// <summary>
        /// This value has no column name, only the save parameter p_IsReadyToExport, an
        /// input/output Number.
        /// </summary>
        [RSavedProperty("", "p_IsReadyToExport", SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number)]
        public decimal IntIsReadyToExport
        {
            get
            {
                CheckLoad();
                return m_IntIsReadyToExport;
            }
            set { m_IntIsReadyToExport = value; }
        }

        public Boolean IsLastRedo
        {
            // True only for the exact value 1.
            get { return IntIsLastRedo == 1; }
        }

        #region new funcs

        public Boolean IsReadyToCancel
        {
            get
            {
                // Narrows IsReadyToCancelOrResend by dropping N and O. Example: a first-attempt C
                // message in state Sended passes, but an O message in the same state does not.
                return IsReadyToCancelOrResend && FileType != "N" && FileType != "O";
            }
        }

        /// <summary>
        /// First-attempt messages of types C, D, E, N and O in a sent or answered state. N and O
        /// are not cancelled, but are resent on the same terms.
        /// </summary>
        private Boolean IsReadyToCancelOrResend
        {
            get
            {
                Boolean retVal = false;
                // The state must be one of these five, and the attempt must be the first.
                if (MesState == TaxEventsStates.Accepted
                    || MesState == TaxEventsStates.AcceptedFromCentralBank
                    || MesState == TaxEventsStates.PartiallyAcceptedFromFederalOrgans
                    || MesState == TaxEventsStates.NotAcceptedFromFederalOrgans
                    || MesState == TaxEventsStates.Sended)
                {
                    // The type test is an exclusion list, so any FileType not named here also
                    // passes, including empty or unknown codes.
                    if (FileType != "F"
                        && FileType != "G"
                        && FileType != "Q"
                        && FileType != "R"
                        && FileType != "M"
                        && FileType != "L"
                        && FileType != "K"
                        && FileType != "H"
                        && FileType != "I"
                        && FileType != "J"
                        && FileType != "P"
                        && RepeatAttemptNumber == 1)
                    {
                        retVal = true;
                    }
                }
                return retVal;
            }
        }

        private Boolean IsExistsAccountInAccountMessageType
        {
            get
            {
                // False when the factory returns no account, an account with ID 0 or below, or one
                // with an empty name. Any exception during the lookup is caught and also gives
                // false. Each read makes a new GetObject call.
                Boolean retVal = true;
                try
                {
                    RAccount account = RBusinessObjectFactory.Current.GetObject(AccountID, RObjectStandardTypes.AnalyticalAccount) as RAccount;
                    if ((account == null) || (account.ID <= 0) || String.IsNullOrEmpty(account.Name))
                    {
                        retVal = false;
                    }
                }
                catch (Exception)
                {
                    retVal = false;
                }
                return retVal;
            }
        }

        /// <summary>
        /// P messages are judged only by being the latest redo and not yet Accepted. C, D and E
        /// also need their account to still exist. All other types follow IsReadyToCancelOrResend.
        /// </summary>
        public Boolean IsReadyToResend
        {
            get
            {
                Boolean retVal = true;
                // addFlag starts true so types other than C, D and E are not blocked, and the
                // account lookup runs only for those three.
                bool addFlag = true;
                if (FileType == "C" || FileType == "D" || FileType == "E")
                {
                    addFlag = IsExistsAccountInAccountMessageType;
                }
                retVal = IsReadyToCancelOrResend
                        && addFlag;
                // This check runs last and replaces the earlier result outright. For P the state
                // list and attempt number used by IsReadyToCancelOrResend play no part.
                if (FileType == "P")
                {
                    retVal = IsLastRedo && (MesState != TaxEventsStates.Accepted);
                }
                return retVal;
            }
        }
        
        public bool IsReadyToDeleted
        {
            get
            {
                // Comparing MesState with the literal 0 uses the enum's implicit zero. Example: a
                // first-attempt message in state Accepted gives false, and any message past its
                // first attempt gives false.
                return (MesState == 0
                            || MesState == TaxEventsStates.ReadyToSend
                            || MesState == TaxEventsStates.Sended
                            || MesState == TaxEventsStates.NotAcceptedFromCentralBank
                        )
                       && RepeatAttemptNumber == 1;
            }
        }
        
        public bool IsReadyToErase
        {
            get
            {
                // Unlike IsReadyToDeleted, the attempt number is not checked here.
                return MesState == 0
                       && (FileType == "C" || FileType == "D" || FileType == "E");
            }
        }
        
        public bool IsReadyToUnDeleted
        {
            get
            {
                return MesState == TaxEventsStates.Deleted;
            }
        }
        public bool IsCanShowed
        {
            get
            {
                // Hidden for state 0 and ReadyToSend, and for every P message whatever its state.
                return MesState != 0
                       && MesState != TaxEventsStates.ReadyToSend
                       && FileType != "P";
            }
        }
        public bool IsReadyToExport
        {
            get { return IntIsReadyToExport == 1; }
            // Writes 1 or 0 into IntIsReadyToExport, then raises a change notification named
            // IsReadyToExport. This flag also decides whether VirtSave saves at all.
            set { IntIsReadyToExport = value ? 1M : 0M; RaisePropertyChanged("IsReadyToExport"); }
        }

        public Boolean IsReadyToSendNewAfterCancel
        {
            get
            {
                // For C, D and E the account must still exist. The lookup runs before the state
                // test, so it happens even when the state rules below fail.
                Boolean retVal = true;
                if (FileType == "C" || FileType == "D" || FileType == "E")
                {
                    retVal = IsExistsAccountInAccountMessageType;
                }
                // Every type must also be Cancelled, on its first attempt and the latest redo.
                if (MesState == TaxEventsStates.Cancelled
                    && RepeatAttemptNumber == 1
                    && IsLastRedo)
                {
                    return retVal;
                }
                return false;
            }
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            // When IsReadyToExport is false the save returns without saving and without an error.
            // Set the flag before saving any change.
            if (this.IsReadyToExport)
            {
                base.VirtSave(provider);
            }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Reads the messages returned by GetPPartMesFTaxInspection for one parent file id, passed as
    /// the input Number parameter p_B98FRID. The default constructor uses 0.
    /// </summary>
    [RReadCollection("TAX_DATA_EXCHANGE.GetPPartMesFTaxInspection", ThisOnly = true)]
    public class RPartsOfPartialMessageForTaxInspectionCollection : RBaseObjectCollection<RTaxMessage>
    {
        public RPartsOfPartialMessageForTaxInspectionCollection()
            : base()
        {
            m_parentFileId = 0;
        }

        public RPartsOfPartialMessageForTaxInspectionCollection(decimal parentFileId)
            : this()
        {
            m_parentFileId = parentFileId;
        }
        protected decimal m_parentFileId;
        [RServiceProperty("p_B98FRID", OutDbType = DbParameterType.Number, Direction = ParameterDirection.Input)]
        public decimal ParentFileId
        {
            get { return m_parentFileId; }
            set { m_parentFileId = value; }
        }

        public decimal RepeatAttemptNumber
        {
            // Uses the repeat attempt number of the first message read, or 0 when nothing was
            // read; later items are not consulted.
            get
            {
                if (Count > 0)
                    return this[0].RepeatAttemptNumber;
                return 0;
            }
        }
    }
}
