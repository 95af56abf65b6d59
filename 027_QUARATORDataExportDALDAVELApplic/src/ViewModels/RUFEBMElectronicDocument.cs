/*
 * Defines stored payment-document records and the parameterized collections and service adapters
 * around them, all bound to procedures of the UFEBM_DATA_EXCHANGE package through attributes.
 * RUFEBMElectronicDocument holds the stored fields and lazily resolves its payment document
 * through the factory and its pocket by trying the outgoing kind first and the incoming kind
 * second. It also resolves the export result text through an adapter, and it finds related
 * messages by reading pockets keyed on its operating day and composed EPD number. Collections take
 * their query inputs from their properties. Adapters are used by setting inputs, usually through
 * the constructor, then calling Execute and reading the output properties.
 */
using System;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Repository;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Core.Cloning.Serialization;
using QUARATOR.Controls.Business.Interfaces;


namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Load, save and delete each go through one named procedure, with the ID bound as an in-out
    /// decimal parameter on both load and save.
    /// </summary>
    [RSavedClassProperty("p_U98SEID", "p_nSEID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_nNew", "New")]
    [RDeleteProcedure("UFEBM_DATA_EXCHANGE.C_DeleteEPD", ThisOnly = true)]
    [RSavedProcedure("UFEBM_DATA_EXCHANGE.C_SaveEPD", ThisOnly = true)]
    [RLoadProcedure("UFEBM_DATA_EXCHANGE.C_GetEPD", ThisOnly = true)]
    public class RUFEBMElectronicDocument : RObject, IUFEBMEPD
    {
        private decimal m_PayDocumentID;
        private long m_PayDocumentTypeID;
        private decimal m_PocketUFEBMElectronicDocumentID;
        private decimal m_ReisID;
        private decimal m_NumberInReis;
        private decimal m_Status;
        /// <summary>
        /// Lazily resolved objects: the payment document and the pocket are built on first read,
        /// and the description adapter keeps the last export result lookup.
        /// </summary>
        private RBaseExternalPayment m_PayDocument;
        private string m_ExportStateCode;
        private RGetUFEBMExportResultDescriptionAdapter m_resDescAdapter;
        private DateTime m_OperDayDate;
        private EPDPocketESIDCollection m_EPDESIDPockets;
        private RBasePocketEPD m_EPDPocket;

        public RUFEBMElectronicDocument()
        {
            m_OperDayDate = new DateTime();
            m_ExportStateCode = string.Empty;
        }
        
        public RUFEBMElectronicDocument(decimal id): base(id) 
        {
            m_OperDayDate = new DateTime();
            m_ExportStateCode = string.Empty;
        }

        /// <summary>
        /// Presets the operating day in addition to the ID; the other constructors leave it at the
        /// default DateTime.
        /// </summary>
        public RUFEBMElectronicDocument(decimal id, DateTime operDayDate)
            : base(id)
        {
            m_OperDayDate = operDayDate;
            m_ExportStateCode = string.Empty;
        }
        [RSavedProperty("U98SEID", "")]
        public decimal PayDocumentID
        {
            get
            {
                CheckLoad();
                return m_PayDocumentID;
            }
            set { m_PayDocumentID = value; }
        }

        [RSavedProperty("U98DTID", "p_nDTID")]
        public long PayDocumentTypeID
        {
            get
            {
                CheckLoad();
                return m_PayDocumentTypeID;
            }
            set { m_PayDocumentTypeID = value; }
        }

        [RSavedProperty("U98FSID", "p_nFSID")]
        public decimal PocketUFEBMElectronicDocumentID
        {
            get
            {
                CheckLoad();
                return m_PocketUFEBMElectronicDocumentID;
            }
            set { m_PocketUFEBMElectronicDocumentID = value; }
        }

        [RSavedProperty("U98REIS", "p_nREIS")]
        public decimal ReisID
        {
            get
            {
                CheckLoad();
                return m_ReisID;
            }
            set { m_ReisID = value; }
        }
        
        [RSavedProperty("U98REID", "p_nREID")]
        public decimal NumberInReis
        {
            get
            {
                CheckLoad();
                return m_NumberInReis;
            }
            set { m_NumberInReis = value; }
        }
        
        [RSavedProperty("U98STAT", "p_nSTAT")]
        public decimal Status
        {
            get
            {
                CheckLoad();
                return m_Status;
            }
            set { m_Status = value; }
        }
        
        [RSavedProperty("U98MCOD", "p_nMCOD")]
        public string ExportStateCode 
        { 
            get
            {
                CheckLoad();
                return m_ExportStateCode;
            }
            set { m_ExportStateCode = value; }
        }

        [RSavedProperty("U98OPDT", "p_nOPDT")]
        public DateTime OperDayDate
        {
             get
            {
                CheckLoad();
                return m_OperDayDate;
            }
            set { m_OperDayDate = value; }
        }

        public string ExportResultDescription
        {
            get
            {
                // The lookup is repeated whenever no adapter is cached or the cached description
                // is empty. With a non-empty ExportStateCode, the adapter is executed against the
                // stored procedure. With a null or empty code, a blank adapter is stored without
                // calling Execute, so the result is an empty string and the next read checks
                // again.
                if (m_resDescAdapter == null || m_resDescAdapter.Description == string.Empty)
                {
                    if (ExportStateCode != null && ExportStateCode != string.Empty)
                    {
                        m_resDescAdapter = new RGetUFEBMExportResultDescriptionAdapter(ExportStateCode);
                        m_resDescAdapter.Execute();
                    }
                    else
                        m_resDescAdapter = new RGetUFEBMExportResultDescriptionAdapter();
                }          
                return m_resDescAdapter.Description;
            }

        }

        public EPDStatuses EPDStatus
        {
            // Converts the stored decimal status to and from the enum; a stored value with no
            // matching enum member still casts without error.
            get { return (EPDStatuses)Status; }
            set { Status = (decimal)value; }
        }

        public RBaseExternalPayment PayDocument
        {
            get
            {
                // Built through the factory from PayDocumentID and PayDocumentTypeID. If the
                // result is not an RBaseExternalPayment it is null and is fetched again on the
                // next read.
                if (m_PayDocument == null)
                {
                   m_PayDocument = RBusinessObjectFactory.Current.GetObject(PayDocumentID, PayDocumentTypeID) as RBaseExternalPayment;
                }
                return m_PayDocument;
            }
            set
            {
                // Keeps the stored ID and type ID in step with the assigned object; assigning null
                // resets them to 0 and 605.
                if (value != null)
                {
                    PayDocumentID = value.ID;
                    PayDocumentTypeID = value.TypeID;
                }
                else
                {
                    PayDocumentID = 0;
                    PayDocumentTypeID = 605;
                }
                m_PayDocument = value;
            }
        }

        public string EPDNumber
        {
            get
            {
                // Composes the number from the run ID padded to two digits and the position padded
                // to four, so ReisID 3 and NumberInReis 17 give "030017". PadLeft never truncates,
                // so a ReisID of 123 stays "123" and the result grows to seven characters.
                decimal reisId = ReisID;
                return (reisId.ToString().PadLeft(2, '0') +
                        (NumberInReis.ToString().PadLeft(4, '0')));
            }
        }

        /// <summary>
        /// These attributes pair this document's OperDayDate and EPDNumber with the same-named
        /// query properties of EPDPocketESIDCollection.
        /// </summary>
        [RLinkCollectionProperty("OperDayDate", "OperDayDate")]
        [RLinkCollectionProperty("EPDNumber", "EPDNumber")]
        public EPDPocketESIDCollection EPDESIDPockets
        {
            get
            {
                if (m_EPDESIDPockets == null)
                {
                    CheckLoad();
                    m_EPDESIDPockets = (ID > 0) ? (EPDPocketESIDCollection)StdGet(m_EPDESIDPockets, "EPDESIDPockets") : new EPDPocketESIDCollection();
                }
                return m_EPDESIDPockets;

            }
            set { m_EPDESIDPockets = value; }
        }

        public ChildrenESIDsCollection ESIDs
        {
            get
            {
                // Not cached, so it is rebuilt on every read. Each pocket is cast to
                // RBasePocketED, and each message in it is kept when its AdditionalInfoString
                // contains EPDNumber as a substring, for example "030017" inside "030016,030017".
                // A kept message is added together with all of its descendant messages from
                // AllESIDs. No duplicate check is made here, so a message reached through two
                // pockets appears twice.
                var result = new ChildrenESIDsCollection();
                foreach (RBasePocketED pocket in EPDESIDPockets)
                foreach (RBaseED esid in pocket.ESIDs)
                {
                    if (esid.AdditionalInfoString.Contains(EPDNumber))
                    {
                        result.Add(esid);
                        result.AddRange(esid.AllESIDs);
                    }
                }
                return result;
            }
        }

        public RBasePocketEPD EPDPocket
        {
            get
            {
                if (m_EPDPocket == null)
                {
                    // The pocket kind is not stored, so the outgoing kind is tried first and its
                    // ClobId is read to force a load. Any exception during construction or that
                    // read makes the getter fall back to an incoming pocket with the same ID. The
                    // fallback's own failures are not caught.
                    try
                    {
                        m_EPDPocket = new OutcomingEPDPocket(PocketUFEBMElectronicDocumentID);
                        var cl1 = m_EPDPocket.ClobId;
                    }
                    catch(Exception)
                    {
                        m_EPDPocket = new IncomingEPDPocket(PocketUFEBMElectronicDocumentID);
                    }
                }
                return m_EPDPocket;
            }
            set 
            { 
                // The setter replaces the cached pocket and raises a change notification for
                // bindings.
                m_EPDPocket = value;
                RaisePropertyChanged(() => EPDPocket);
            }
        }
    }

    [RLoadProcedure("UFEBM_DATA_EXCHANGE.C_GetIncomingEPD", ThisOnly = true)]
    [RSavedClassProperty("p_nID", "p_nID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    public class RIncomingUFEBMEPD : RBaseED
    {
        protected decimal m_PayDocumentID;
        protected long m_PayDocumentTypeID;
        private decimal m_Status;
        private RBaseExternalPayment m_PayDocument;
        protected decimal m_EDNumber;
        protected decimal m_ClobId;
        protected DateTime m_CreateDate;
        protected decimal m_ParentESIDId;

        public RIncomingUFEBMEPD()
        {
            m_CreateDate = new DateTime();
        }
        
        public RIncomingUFEBMEPD(decimal id): base(id) 
        {
            m_CreateDate = new DateTime();
        }

        public RIncomingUFEBMEPD(decimal id, DateTime createDate)
            : base(id)
        {
            m_CreateDate = createDate;
        }
        
        [RSavedProperty("DocID", "p_nDocID")]
        public decimal PayDocumentID
        {
            get
            {
                CheckLoad();
                return m_PayDocumentID;
            }
            set { m_PayDocumentID = value; }
        }

        [RSavedProperty("DocTypeID", "p_nDocType")]
        public long PayDocumentTypeID
        {
            get
            {
                CheckLoad();
                return m_PayDocumentTypeID;
            }
            set { m_PayDocumentTypeID = value; }
        }

        /// <summary>
        /// Same lazy factory lookup and ID sync as in RUFEBMElectronicDocument: null resets the
        /// stored IDs to 0 and 605, and a failed cast is retried on the next read.
        /// </summary>
        public RBaseExternalPayment PayDocument
        {
            get
            {
                if (m_PayDocument == null)
                {
                    m_PayDocument = RBusinessObjectFactory.Current.GetObject(PayDocumentID, PayDocumentTypeID) as RBaseExternalPayment;
                }
                return m_PayDocument;
            }
            set
            {
                if (value != null)
                {
                    PayDocumentID = value.ID;
                    PayDocumentTypeID = value.TypeID;
                }
                else
                {
                    PayDocumentID = 0;
                    PayDocumentTypeID = 605;
                }
                m_PayDocument = value;
            }
        }
    }
    
    [RReadCollection("UFEBM_DATA_EXCHANGE.C_GetESIDIncomingEPDCollection", ColID = "B98FRID", ThisOnly = true)]
    public class RESIDUFEBMIncomingEPDCollection : RObjectCollection<RIncomingUFEBMEPD>
    {
        protected decimal m_ESIDID;
        
        public  RESIDUFEBMIncomingEPDCollection()
        {
            m_ESIDID = 0;
        }

        public RESIDUFEBMIncomingEPDCollection(decimal esidid)
        {
            m_ESIDID = esidid;
        }
        
        [RServiceProperty("p_nFRID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal ESIDID
        {
            get
            {
                return m_ESIDID;
            }
            set
            {
                m_ESIDID = value;
            }
        }
    }

    [RReadCollection("UFEBM_DATA_EXCHANGE.C_GetEPDsForCorrAcc", ColID = "U98SEID", ThisOnly = true)]
    public class RUFEBMElectronicDocumentCollection : RObjectCollection<RUFEBMElectronicDocument>, IParameterizedCollection
    {
        protected decimal m_CorrespondentAccountId;
        protected DateTime m_OperDayDate;

        public RUFEBMElectronicDocumentCollection()
        {
            m_CorrespondentAccountId = 0;
            m_OperDayDate = new DateTime();
        }

        public RUFEBMElectronicDocumentCollection(decimal correspondentAccountId, DateTime operDate)
            : this()
        {
            m_CorrespondentAccountId = correspondentAccountId;
            m_OperDayDate = operDate;
        }

        public RUFEBMElectronicDocumentCollection(DateTime operDate)
        {
            // The date-only form sets the account ID to -1 and skips the parameterless
            // constructor; that does not change the result, because both fields are assigned here.
            m_CorrespondentAccountId = -1;
            m_OperDayDate = operDate;
        }

        public RUFEBMElectronicDocumentCollection(decimal correspondentAccountId, DateTime operDayDate, IReport rep)
            : base(rep)
        {
            m_CorrespondentAccountId = correspondentAccountId;
            m_OperDayDate = operDayDate;
        }

        [RServiceProperty("p_CorrespondentAccountID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal CorrespondentAccountId
        {
            get { return m_CorrespondentAccountId; }
            set { m_CorrespondentAccountId = value; }
        }

        [RServiceProperty("p_OperDayDate", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Date)]
        public DateTime OperDayDate
        {
            get { return m_OperDayDate; }
            set { m_OperDayDate = value; }
        }
    }

    [RServiceName("UFEBM_DATA_EXCHANGE.C_GetReisAndNumberInReis", AutoAddErrorParam = true)]
    public class GetReisAndNumberInReisAdapter: RExecServiceAdapter
    {
        decimal m_EPDID;
        decimal m_ReisID;
        decimal m_IDInReis;

        public GetReisAndNumberInReisAdapter(decimal EPDId)
        {
            m_EPDID = EPDId;
        }

        [RServiceProperty("p_u98seid", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        public decimal EPDID
        {
            get
            {
                return m_EPDID;
            }
            set
            {
                m_EPDID = value;
            }
        }

        [RServiceProperty("p_u98reis", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        public decimal ReisID
        {
            get
            {
                return m_ReisID;
            }
            set
            {
                m_ReisID = value;
            }
        }

        [RServiceProperty("p_u98reid", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        public decimal IDInReis
        {
            get
            {
                return m_IDInReis;
            }
            set
            {
                m_IDInReis = value;
            }
        }
    }

    [RServiceName("UFEBM_DATA_EXCHANGE.C_MakeEPDUnready", AutoAddErrorParam = true)]
    //Перевод ЭПДа в статус "не готов"
    public class MakeEPDUnreadyAdapter : RExecServiceAdapter
    {
        decimal m_EPDID;

        public MakeEPDUnreadyAdapter(decimal EPDId)
        {
            m_EPDID = EPDId;
        }

        [RServiceProperty("p_u98seid", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        public decimal EPDID
        {
            get
            {
                return m_EPDID;
            }
            set
            {
                m_EPDID = value;
            }
        }
    }

    [RServiceName("UFEBM_DATA_EXCHANGE.C_GetDescriptionExportResult", AutoAddErrorParam = true)]
    //Получить описание результата экспорта сообщения
    public class RGetUFEBMExportResultDescriptionAdapter : RExecServiceAdapter
    {
        string m_Description;
        string m_Code;

        public RGetUFEBMExportResultDescriptionAdapter()
        {
            m_Description = string.Empty;
            m_Code = string.Empty;
        }

        public RGetUFEBMExportResultDescriptionAdapter(string code)
        {
            m_Description = string.Empty;
            m_Code = code;
        }

        [RServiceProperty("p_Code", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string Code
        {
            get 
            { 
                return m_Code; 
            }
            set
            { 
                m_Code = value;
            }
        }

        [RServiceProperty("p_Description", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string Description
        {
            get 
            { 
                return m_Description; 
            }
            set
            { 
                m_Description = value;
            }
        }
    }

    /// <summary>
    /// The query takes an EPD number and an operating day as inputs, and each row supplies an ID
    /// column and a type ID column. Items are held as IUFEBMED, so RUFEBMElectronicDocument.ESIDs
    /// casts them to RBasePocketED.
    /// </summary>
    [RReadCollection("UFEBM_DATA_EXCHANGE.C_GetEPDPocketESIDs", ColID = "p_ID", ColTypeID = "p_TypeID", ThisOnly = true)]
    public class EPDPocketESIDCollection : RObjectCollection<IUFEBMED>
    {
        string m_EPDNumber;
        DateTime m_OperDayDate;

        public EPDPocketESIDCollection()
        {
            m_EPDNumber = string.Empty;
            m_OperDayDate = new DateTime();
        }

        public EPDPocketESIDCollection(string epdnumber, DateTime operDate)
            : this()
        {
			m_EPDNumber = epdnumber;
            m_OperDayDate = operDate;
        }

        [RServiceProperty("p_EPDNumber", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Varchar2, Size = 36000)]
        public string EPDNumber
        {
            get
            {
                return m_EPDNumber;
            }
            set
            {
                m_EPDNumber = value;
            }
        }

        [RServiceProperty("p_OperDayDate", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Date)]
        public DateTime OperDayDate
        {
            get
            {
                return m_OperDayDate;
            }
            set
            {
                m_OperDayDate = value;
            }
        }
    }

    [RServiceName("UFEBM_DATA_EXCHANGE.C_GetLastIncomingEPDPocketDate", AutoAddErrorParam = true)]
    //Обновить дату последнего принятого пакета
    public class RGetUFEBMLastIncomingEPDPocketDateAdapter : RExecServiceAdapter
    {
        decimal m_CorrespondentAccountID;
        DateTime m_OpLastMesDate;

        public RGetUFEBMLastIncomingEPDPocketDateAdapter()
        {
            m_CorrespondentAccountID = 0;
            m_OpLastMesDate = new DateTime();
        }

        public RGetUFEBMLastIncomingEPDPocketDateAdapter(decimal correspondentAccountId, DateTime operDate)
        {
            m_CorrespondentAccountID = correspondentAccountId;
            m_OpLastMesDate = operDate;
        }

        [RServiceProperty("p_CorrespondentAccountID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal CorrespondentAccountID
        {
            get
            {
                return m_CorrespondentAccountID;
            }
            set
            {
                m_CorrespondentAccountID = value;
            }
        }
        [RServiceProperty("p_OpLastMesDate", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Date)]
        public DateTime OpLastMesDate
        {
            get
            {
                return m_OpLastMesDate;
            }
            set
            {
                m_OpLastMesDate = value;
            }
        }
    }
}
