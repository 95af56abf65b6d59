/*
 * Models a client's source document for a payment operation as a persisted business object: the
 * client, the client's identity document, amounts, state, classification codes and links to
 * related objects. Nearly all getters call CheckLoad before returning their backing field, and
 * setters store the value and raise a change notification. Lookup properties such as
 * CurrencySource, Source, RejectReason and VOPCCode have no storage of their own; they turn a
 * stored code into a directory item and back. Client, TempClientInfo, PrimaryObject and
 * SecondaryObject resolve objects from stored IDs through the business object factory and cache
 * them until those IDs change. VirtSave saves a client that needs saving and copies its derived
 * IDs and address back before the base save, and both VirtSave and VirtDelete collect warning-only
 * errors and throw them together at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.PaymentDirectories;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.BusinessFactory;
using QUARATOR.Core.OperationEngine.PhasePropertyDef;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// The class attributes name the load, save and delete procedures and map the inherited ID,
    /// Name, TypeID and New properties to procedure parameters. ID and TypeID are declared as Int64
    /// input parameters for loading. New has no load name and is sent only on save, as an Int64
    /// input. The save procedure is declared with CallLoad = false.
    /// </summary>
    [RSavedClassProperty("p_nSEID", "p_nSEID", "ID", LoadOraType = DbParameterType.rtInt64, LoadDirection = ParameterDirection.Input)]
    [RSavedProcedure("SourceDoc.SaveSourceDoc", CallLoad = false)]
    [RSavedClassProperty("n03dnum", "p_sDNUM", "Name")]
    [RLoadProcedure("SourceDoc.GetSourceDocCRS", AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nTPID", "p_nTPID", "TypeID", LoadOraType = DbParameterType.rtInt64, LoadDirection = ParameterDirection.Input)]
    [RSavedClassProperty("", "bNew", "New", SavedOraType = DbParameterType.rtInt64, SavedDirection = ParameterDirection.Input)]
    [RDeleteProcedure("SourceDoc.RemoveSourceDoc")]
    public class RBaseClientSourceDoc : RObject, IObject
    {
        #region Constructors
        /// <summary>
        /// Initialization clears Name to an empty string, so the name must be assigned after it;
        /// swapping these two lines would leave every object built this way with an empty Name.
        /// </summary>
        public RBaseClientSourceDoc(Decimal id, String name)
            : base(id, name)
        {
            Initialization();
            Name = name;
        }

        /// <summary>
        /// Passes an empty name to the base together with the type, so the object starts with a
        /// type but no name until one is set or loaded.
        /// </summary>
        public RBaseClientSourceDoc(Decimal id, Int64 type)
            : base(id, type, String.Empty)
        {
            Initialization();
        }

        /// <summary>
        /// Builds an object for an existing ID; the base constructor receives only the ID, and
        /// Initialization then sets the default identity document and flags.
        /// </summary>
        public RBaseClientSourceDoc(Decimal id)
            : base(id)
        {
            Initialization();
        }

        /// <summary>
        /// Passes false to the same base constructor that the Boolean overload uses, so this
        /// parameterless form behaves like new RBaseClientSourceDoc(false).
        /// </summary>
        public RBaseClientSourceDoc()
            : base(false)
        {
            Initialization();
        }

        /// <summary>
        /// Lets the caller choose the initial New flag; Initialization runs afterwards in every
        /// case, as it does in each constructor here.
        /// </summary>
        public RBaseClientSourceDoc(Boolean bNew)
            : base(bNew)
        {
            Initialization();
        }

        /// <summary>
        /// Shared setup for all five constructors. The identity document it creates gets the same
        /// two settings, DisableAutoLoad and IsActive set to true, that SelectedClientIdentDoc
        /// applies in its getter and setter, so every instance it exposes is configured the same
        /// way. IsCreateNewIfLoadFail starts false, so a failing load is rethrown unless a caller
        /// opts in.
        /// </summary>
        private void Initialization()
        {
            objClientIdentDoc = new RHistoricalClientIdentDoc();
            objClientIdentDoc.DisableAutoLoad = true;
            objClientIdentDoc.IsActive = true;
            Name = string.Empty;
            IsCreateNewIfLoadFail = false;
        }
        #endregion Constructors

        #region PrivateProperties

        /// <summary>
        /// Passes the new New flag on to the cached client. It reads the objClient field rather
        /// than the Client property, so a client that has not been resolved yet is not looked up or
        /// created just to receive the flag.
        /// </summary>
        protected override void OnNewChanged()
        {
            base.OnNewChanged();
            if (objClient != null)
            {
                ((RBaseObject)objClient).New = New;
            }
        }

        #endregion

        /// <summary>
        /// Получить режим работы кассы подразделения.
        /// </summary>
        public static decimal GetCashWorkMode(IDepartment objDepartment)
        {
            // Static helper that needs no document instance. It takes a provider from the
            // environment's pool inside a using block, so the provider is disposed when the method
            // returns or throws, runs the cash work mode service for the department on it and
            // returns the mode the service produced.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                Service.RGetCashWorkModService service = new Service.RGetCashWorkModService(objDepartment);
                service.Execute(provider);
                return service.CashWorkMode;
            }
        }

        #region Базовые свойства транзакции (обязательные для заполнения)

        /// <summary>
        /// Holds the client number. The protected setter is used by the Client setter, which copies
        /// objClient.ClientId here; derived classes may also assign it.
        /// </summary>
        private Decimal? _SourceDocClientId;

        /// <summary>
        /// Id клиента.
        /// </summary>
        /// <remarks>
        /// Номер клиента. Числовое значение. Ссылка на ID таблицы ACBSA.ARMCLIENTS.  
        /// </remarks>
        [RSavedProperty("n03clid", "p_nCLID")]
        public virtual Decimal? SourceDocClientId
        {
            get
            {
                CheckLoad();
                return _SourceDocClientId;
            }
            protected set
            {
                _SourceDocClientId = value;
            }
        }

        /// <summary>
        /// Holds the client type. Its setter is private and is only called from the Client setter,
        /// which takes the type from the operation client's underlying Client when one exists and
        /// otherwise from the operation client's own TypeID.
        /// </summary>
        private Decimal? _SourceDocClientMbst;
        /// <remarks>
        /// Признак типа клинта клиента. Числовое значение. Ссылка на ID таблицы ACBSA.MBS_TYPES. 
        /// </remarks>
        [RSavedProperty("n03mbst", "p_nMBST")]
        public Decimal? SourceDocClientMbst
        {
            get
            {
                CheckLoad();
                return _SourceDocClientMbst;
            }
            private set
            {
                _SourceDocClientMbst = value;
            }
        }

        /// <summary>
        /// Stored ID of the historical client version. VirtSave recomputes it from the client's
        /// last cut of history after saving the client.
        /// </summary>
        private Decimal? nHistoricalClientID = null;
        /// <remarks>
        /// Ссылка на версию справочника клиентов. Числовое значение. Ссылка на ID таблицы ACBSA.ARM_CLIENT_HIST. 
        /// </remarks>
        [RSavedProperty("n03clhd", "p_nHTID")]
        private Decimal? HistoricalClientID
        {
            get
            {
                CheckLoad();
                return nHistoricalClientID;
            }
            // Only a real change clears the cached TempClientInfo, so assigning the same ID twice
            // keeps the cached object. VirtSave writes the backing field directly, so this reset
            // does not run there.
            set
            {
                if (nHistoricalClientID != value)
                {
                    nHistoricalClientID = value;
                    _TempClientInfo = null;
                    NotifyPropertyChanged(() => TempClientInfo);
                }
            }
        }

        /// <summary>
        /// Cache for TempClientInfo; null means the next read resolves it again from
        /// nHistoricalClientID.
        /// </summary>
        private RHistoricalClient _TempClientInfo = null;
        public RHistoricalClient TempClientInfo
        {
            // When nothing is cached, a stored historical ID is fetched through the factory and
            // cast with as, which yields null if the returned object is not an RHistoricalClient.
            // With no stored ID a new RHistoricalClient is created and its Create method is
            // called, and that new object is cached until the ID changes.
            get
            {
                CheckLoad();
                if (_TempClientInfo == null)
                {
                    if (nHistoricalClientID != null)
                    {
                        _TempClientInfo = RBusinessObjectFactory.Current.GetObject(HistoricalClientID.Value, typeof(RHistoricalClient)) as RHistoricalClient;
                    }
                    else
                    {
                        _TempClientInfo = new RHistoricalClient();
                        _TempClientInfo.Create();
                    }
                }
                return _TempClientInfo;
            }
            // A non-null value copies its ID into the historical client ID field. Assigning null
            // clears only the cache and keeps the stored ID, so the next read fetches that same
            // client again through the factory.
            set
            {
                _TempClientInfo = value;
                if (_TempClientInfo != null)
                    nHistoricalClientID = _TempClientInfo.ID;

                NotifyPropertyChanged("TempClientInfo");
            }
        }

        /// <summary>
        /// Stored ID of the client record used for the operation; per the remark below, this can be
        /// a person other than the client.
        /// </summary>
        private Decimal? nClientOperationInfoID = null;
        /// <remarks>
        /// Ссылка на номер клиента для операции (когда выбирается другое лицо не клиент). Числовое значение. Ссылка на ID таблицы ACBSA.ARM_COPS. 
        /// </remarks>
        [RSavedProperty("n03copd", "p_nCOPD")]
        private Decimal? ClientOperationInfoID
        {
            get
            {
                CheckLoad();
                return nClientOperationInfoID;
            }
            // Always discards the cached client, even when the value is unchanged, so the next
            // Client read resolves it again from the IDs.
            set
            {
                nClientOperationInfoID = value;
                objClient = null;
                NotifyPropertyChanged(() => Client);
            }
        }

        /// <summary>
        /// Unlike most fields here, PhaseID is read without CheckLoad. VirtSave fills it from the
        /// script state's phase ID for new documents just before the base save.
        /// </summary>
        private Decimal? nPhaseID;
        [RSavedProperty("n03phid", "p_nPHID")]
        internal Decimal? PhaseID
        {
            get
            {
                return nPhaseID;
            }
            set
            {
                nPhaseID = value;
                NotifyPropertyChanged("PhaseID");
            }
        }

        /// <summary>
        /// Write-only mapping for the stored type column, which has no save parameter. The loaded
        /// type is applied only while TypeID is still 0, so a type given to the constructor is not
        /// overwritten by loading. Example: built with type 7, a loaded value of 9 is ignored;
        /// built with type 0, the 9 is taken.
        /// </summary>
        [RSavedProperty("n03tpid", "")]
        private Int64 loadTypeID
        {
            set
            {
                if (TypeID == 0) SetTypeID(value);
            }
            get { return TypeID; }
        }
                
        /// <summary>
        /// Cache for Client; the setter and ClientOperationInfoID keep it in step with the stored
        /// IDs.
        /// </summary>
        private RHistoricalClient objClient = null;
        /// <remarks>
        /// Содержит информацию о клиенте.
        /// </remarks>
        [RSavedProperty("", "p_nCLCN", "Citizenship.ID")]
        [RSavedProperty("", "p_sCINN", "INN")]
        [RSavedProperty("", "p_nISRS", "Resident")]
        [RSavedProperty("", "p_sNAMF", "NAMF")]
        [RSavedProperty("", "p_sNAMI", "NAMI")]
        [RSavedProperty("", "p_sNAMO", "NAMO")]
        public RHistoricalClient Client
        {
            // Resolution order when nothing is cached: the operation client ID wins, then the
            // historical client ID, and only when both are null is a new client created. Example:
            // with an operation ID of 15 and a historical ID of 40, the client is fetched with 15
            // and the historical ID is not used here. A factory result of another type becomes
            // null through the as cast.
            get
            {
                CheckLoad();
                if (objClient == null)
                {

                    if (ClientOperationInfoID != null)
                    {
                        objClient = RBusinessObjectFactory.Current.GetObject(ClientOperationInfoID, typeof(RHistoricalClient)) as RHistoricalClient;
                    }
                    else if (objClient == null && HistoricalClientID != null)
                    {
                        objClient = RBusinessObjectFactory.Current.GetObject(HistoricalClientID.Value, typeof(RHistoricalClient)) as RHistoricalClient;
                    }
                    else
                    {
                        objClient = new RHistoricalClient();
                        objClient.Create();
                    }
                }
                // Only turns the client's flag on; a client that already has it set keeps it even
                // after this document's flag is switched off.
                if (IsCreateNewIfLoadFail)
                {
                    objClient.IsCreateNewIfLoadFail = true;
                }
                return objClient;
            }
            // A non-null client writes its ID into the backing field rather than through
            // ClientOperationInfoID, because that setter would discard the client just assigned.
            // The historical client ID is left as it was; VirtSave recomputes it. Null goes
            // through both property setters, clearing both IDs, so the next read creates a new
            // empty client.
            set
            {
                objClient = value;
                if (objClient != null)
                {
                    nClientOperationInfoID = objClient.ID;
                    SourceDocClientId = objClient.ClientId;
                    if (objClient.Client == null)
                    {
                        SourceDocClientMbst = objClient.TypeID;
                    }
                    else
                    {
                        SourceDocClientMbst = objClient.Client.TypeID;
                    }
                }
                else
                {
                    ClientOperationInfoID = null;
                    HistoricalClientID = null;
                }
                NotifyPropertyChanged("Client");
            }
        }

        /// <summary>
        /// Identity document shown for the client; Initialization creates a default one, so it is
        /// not null after construction.
        /// </summary>
        private RHistoricalClientIdentDoc objClientIdentDoc;
        /// <remarks>
        /// Данные о документе.
        /// </remarks>
        [RSavedProperty("n03depc", "p_sDEPC", "OrganizationCode")]
        [RSavedProperty("n03pser", "p_sPSER", "Series")]
        [RSavedProperty("n03dctp", "p_nDCTP", "Type.ID")]
        [RSavedProperty("n03pnum", "p_sPNUM", "Number")]
        [RSavedProperty("n03pdat", "p_dtPDAT", "EmissionDate")]
        [RSavedProperty("n03porg", "p_sPORG", "Organization")]
        public RHistoricalClientIdentDoc SelectedClientIdentDoc
        {
            // A missing document is replaced with a new one configured like the one made in
            // Initialization, so this getter does not return null.
            get
            {
                CheckLoad();
                if (objClientIdentDoc == null)
                {
                    objClientIdentDoc = new RHistoricalClientIdentDoc();
                    objClientIdentDoc.DisableAutoLoad = true;
                    objClientIdentDoc.IsActive = true;
                }
                return objClientIdentDoc;
            }
            // Null is accepted and stored, but the next read replaces it with a fresh default
            // document. A non-null document has DisableAutoLoad and IsActive forced to true,
            // whatever they were before.
            set
            {
                objClientIdentDoc = value;
                if (objClientIdentDoc != null)
                {
                    objClientIdentDoc.DisableAutoLoad = true;
                    objClientIdentDoc.IsActive = true;
                }
                NotifyPropertyChanged("SelectedClientIdentDoc");
            }
        }

        /// <summary>
        /// Typical operation set for this document; the attribute stores only its ID.
        /// </summary>
        private ITypicalOperationDocument objTypicalOperationDocument;
        /// <remarks>
        /// Типовой комплект для документа-основания.
        /// </remarks>
        [RSavedProperty("n03fhtp", "p_nFHTP", "ID")]
        public ITypicalOperationDocument TypicalOperationDocument
        {
            get
            {
                CheckLoad();
                return objTypicalOperationDocument;
            }
            set
            {
                objTypicalOperationDocument = value;
                NotifyPropertyChanged("TypicalOperationDocument");
            }
        }

        /// <summary>
        /// Fee sum in the currency's minimal unit. A null cache is filled through StdGet with the
        /// property name; the attributes map its currency ID and minimal-unit amount.
        /// </summary>
        private RSum objOperationFeeSum = null;
        /// <remarks>
        /// Комиссия в минимальной единице валюты.
        /// </remarks>
        [RSavedProperty("n03fcur", "p_nFCUR", "Currency.ID")]
        [RSavedProperty("n03amnc", "p_nAMNC", "AmountInMinimalUnit")]
        public RSum OperationFeeSum
        {
            get
            {
                CheckLoad();
                if (objOperationFeeSum == null)
                    objOperationFeeSum = (RSum)StdGet(objOperationFeeSum, "OperationFeeSum");
                return objOperationFeeSum;
            }
            set
            {
                objOperationFeeSum = value;
                NotifyPropertyChanged("OperationFeeSum");
            }
        }

        /// <summary>
        /// Document amount in the currency's minimal unit, filled lazily through StdGet like
        /// OperationFeeSum and marked for validation.
        /// </summary>
        private RSum objSum = null;
        /// <remarks>
        /// Сумма по документу в минимальной единице валюты.
        /// </remarks>
        [RSavedProperty("n03curc", "p_nCURC", "Currency.ID")]
        [RSavedProperty("n03summ", "p_nSUMM", "AmountInMinimalUnit")]
        [RValidateProperty]
        public RSum Sum
        {
            get
            {
                CheckLoad();
                if (objSum == null)
                    objSum = (RSum)StdGet(objSum, "Sum");
                return objSum;
            }
            set
            {
                objSum = value;
                NotifyPropertyChanged("Sum");
            }
        }


        /// <summary>
        /// Stored sum type flag, returned without any conversion.
        /// </summary>
        private Decimal? nSMTP;
        /// <remarks>
        /// Признак суммы по сделке.
        /// </remarks>
        [RSavedProperty("n03smtp", "p_nSMTP")]
        public Decimal? SumType
        {
            get
            {
                CheckLoad();
                return nSMTP;
            }
            set
            {
                nSMTP = value;
                NotifyPropertyChanged("SumType");
            }
        }

        /// <summary>
        /// State code, listed in the remarks below. The setter accepts any value without a range
        /// check.
        /// </summary>
        private Decimal nSTATE;
        /// <remarks>
        /// Состояние документа по операционному дню:
        /// 0 - Черновик;
        /// 1 - К исполнению;
        /// 2 - Запрещен к исполнению;
        /// 3 - К уничтожению;
        /// 4 - Уничтожен;
        /// 5 - Удален;
        /// 100 - Исполнен.
        /// </remarks>
        [RSavedProperty("n03scde", "p_nSCDE")]
        public Decimal State
        {
            get
            {
                CheckLoad();
                return nSTATE;
            }
            set
            {
                nSTATE = value;
                NotifyPropertyChanged("State");
            }
        }

        /// <summary>
        /// Operating date of the document's postings; also marked for validation.
        /// </summary>
        private DateTime? dtVALD;
        /// <remarks>
        /// Дата опердня, с которой проведены все движения по документу.
        /// </remarks>
        [RSavedProperty("n03vald", "p_dtVALD")]
        [RValidateProperty]
        public DateTime? AccountingTransactionDate
        {
            get
            {
                CheckLoad();
                return dtVALD;
            }
            set
            {
                dtVALD = value;
                NotifyPropertyChanged("AccountingTransactionDate");
            }
        }

        /// <summary>
        /// Cash impact code, with the values listed in the remarks below; stored as is.
        /// </summary>
        private Decimal? nKNFC;
        /// <remarks>
        /// Признак влияния на кассу:
        /// //КАССУ2:
        /// 0 - Операция не влияет на кассу; 
        /// 1 - Операция влияет на кассу; 
        /// 2 - Операция носит чеканый характер. При формировании документа значение 2 используется для операций по обмену размененной монеты с банком на разменную монету рубль, 
        /// не относящихся к сдаче вырученной наличной иностранной валюты.
        /// </remarks>
        [RSavedProperty("n03knfc", "p_nKNFC")]
        public Decimal? KNFC
        {
            get
            {
                CheckLoad();
                return nKNFC;
            }
            set
            {
                nKNFC = value;
                NotifyPropertyChanged("KNFC");
            }
        }

        /// <summary>
        /// Financial risk class, stored without a lookup property.
        /// </summary>
        private Decimal? nFRID;
        /// <remarks>
        /// Класс финансового риска
        /// </remarks>
        [RSavedProperty("n03frid", "p_nFRID")]
        public virtual Decimal? FRID
        {
            get
            {
                CheckLoad();
                return nFRID;
            }
            set
            {
                nFRID = value;
                NotifyPropertyChanged("FRID");
            }
        }

        /// <summary>
        /// Raw funds source code behind CurrencySource.
        /// </summary>
        private Decimal? nSFFC;
        /// <remarks>
        /// Источник средств. 0 - средства клиента, 1 - средства банка.
        /// </remarks>
        [RSavedProperty("n03sffc", "p_nSFFC")]
        internal virtual Decimal? SFFC
        {
            get
            {
                CheckLoad();
                return nSFFC;
            }
            set
            {
                nSFFC = value;
                NotifyPropertyChanged("SFFC");
            }
        }

        /// <remarks>
        /// Источник средств. 0 - средства клиента, 1 - средства банка.
        /// </remarks>
        public RStandardCollectionItem CurrencySource
        {
            get
            {
                CheckLoad();
                if (SFFC == null || SFFC == 0)
                    return null;

                return RStandardCollectionPull.GetStandardCollection(
                    RStandardCollectionTypes.rctRefundTypes).FindByID(Convert.ToInt32(SFFC.Value));
            }
            // Clearing writes 0 rather than null, which the getter reads back as null.
            set
            {
                if (value != null)
                    SFFC = (decimal)value.ID;
                else
                    SFFC = 0;
                NotifyPropertyChanged("CurrencySource");
            }
        }

        /// <summary>
        /// The amount has a save parameter, but the currency ID has a load column only. That load
        /// column is also the currency column of ExchangeSum.
        /// </summary>
        private RSum objSmallCurrency = null;
        [RSavedProperty("n03amcv", "p_nAMCV", "AmountInMinimalUnit")]
        [RSavedProperty("n03scur", "", "Currency.ID")]
        public RSum SmallCurrency
        {
            get
            {
                CheckLoad();
                if (objSmallCurrency == null)
                    objSmallCurrency = (RSum)StdGet(objSmallCurrency, "SmallCurrency");
                return objSmallCurrency;
            }
            set
            {
                objSmallCurrency = value;
                NotifyPropertyChanged("SmallCurrency");
            }
        }

        /// <summary>
        /// ID of the accompanying document. EscortDocument writes it, and it can also be set
        /// directly.
        /// </summary>
        private Decimal? nDOID;
        [RSavedProperty("n03doid", "p_nDOID")]
        public Decimal? DocumentID
        {
            get
            {
                CheckLoad();
                return nDOID;
            }
            set
            {
                nDOID = value;
                NotifyPropertyChanged("DocumentID");
            }
        }

        private IDocument _EscortDocument;
        /// <summary>
        /// Setting a document copies its ID into DocumentID. Setting null leaves DocumentID
        /// unchanged.
        /// </summary>
        public IDocument EscortDocument
        {
            // Returns only what was assigned; it is not rebuilt from DocumentID after a load and
            // calls no CheckLoad.
            get { return _EscortDocument; }
            set
            {
                _EscortDocument = value;
                if (_EscortDocument != null)
                    DocumentID = _EscortDocument.ID;
                NotifyPropertyChanged("EscortDocument");
            }
        }
        private bool ed_read = false;

        #endregion

        #region Дополнительные свойства транзакции ( не обязательные для заполнения)
        /// <summary>
        /// Document account number as stored; it has no lookup or validation.
        /// </summary>
        private Decimal? nADAP;
        /// <remarks>
        /// Счет по документу.
        /// </remarks>
        [RSavedProperty("n03adap", "p_nADAP")]
        public virtual Decimal? ADAP
        {
            get
            {
                CheckLoad();
                return nADAP;
            }
            set
            {
                nADAP = value;
                NotifyPropertyChanged("ADAP");
            }
        }

        /// <summary>
        /// Consent flag. The getter, like the other string getters here, replaces a null field with
        /// an empty string and keeps it, so these properties never return null.
        /// </summary>
        private string sPC39;
        /// <remarks>
        /// Признак согласия (Признак согласия (39-й символ) для остальных документов (see Установка 39-го символа, OCBOperation.Function  setBSsign4 Doc, PC Dear ).
        /// </remarks>
        [RSavedProperty("n03pc39", "p_sPC39")]
        public string PC39
        {
            get
            {
                CheckLoad();
                if (sPC39 == null) sPC39 = string.Empty;

                return sPC39;
            }
            set
            {
                sPC39 = value;
                NotifyPropertyChanged("PC39");
            }
        }

        /// <summary>
        /// Purpose text of the source document, protected so derived document types can expose or
        /// fill it.
        /// </summary>
        private string sDesc;
        /// <remarks>
        /// Назначение документа-основания.
        /// </remarks>
        [RSavedProperty("n03desc", "p_sDESC")]
        protected virtual string Desc
        {
            get
            {
                CheckLoad();
                if (sDesc == null) sDesc = string.Empty;

                return sDesc;
            }
            set
            {
                sDesc = value;
                NotifyPropertyChanged("Desc");
            }
        }

        /// <summary>
        /// Operation account for the chosen purpose, returned as an empty string when not set.
        /// </summary>
        private string sAccount;
        /// <remarks>
        /// Счет по операции для указанного назначения операции.
        /// </remarks>
        [RSavedProperty("n03accn", "p_sACCN")]
        public virtual string Account
        {
            get
            {
                CheckLoad();
                if (sAccount == null) sAccount = string.Empty;

                return sAccount;
            }
            set
            {
                sAccount = value;
                NotifyPropertyChanged("Account");
            }
        }

        /// <summary>
        /// Payer address. VirtSave fills it from GetPayerAddress each time the client is saved.
        /// </summary>
        private string sPayerAddress;
        [RSavedProperty("n03dadr", "p_sDADR")]
        public string PayerAddress
        {
            get
            {
                CheckLoad();
                if (sPayerAddress == null) sPayerAddress = string.Empty;

                return sPayerAddress;
            }
            set
            {
                sPayerAddress = value;
                NotifyPropertyChanged("PayerAddress");
            }
        }
        /// <summary>
        /// Recipient type code, stored without conversion.
        /// </summary>
        private Decimal? nCTYP;
        /// <remarks>
        /// Тип получателя
        /// </remarks>
        [RSavedProperty("n03ctyp", "p_nCTYP")]
        public Decimal? RecipientType
        {
            get
            {
                CheckLoad();
                return nCTYP;
            }
            set
            {
                nCTYP = value;
                NotifyPropertyChanged("RecipientType");
            }
        }

        /// <summary>
        /// Raw source code behind Source; the remarks below list its values.
        /// </summary>
        private Decimal? nSOID;
        /// <remarks>
        /// Источник информации об операции: 0 - прямой ввод, 1 - загрузка из STB в ОПЕРУ.
        /// </remarks>
        [RSavedProperty("n03soid", "p_nSOID")]
        internal virtual Decimal? SourceID
        {
            get
            {
                CheckLoad();
                return nSOID;
            }
            set
            {
                nSOID = value;
                NotifyPropertyChanged("SourceID");
            }
        }

        /// <remarks>
        /// Истчник информации об операции:
        /// 0 - прямой ввод; 
        /// 1 - загрузка из STB в ОПЕРУ.
        /// </remarks>
        public RStandardCollectionItem Source
        {
            // Unlike CurrencySource, 0 is looked up as a real entry, and only null means no
            // selection.
            get
            {
                CheckLoad();
                if (SourceID == null)
                    return null;

                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.rctTransTableID).FindByID(Convert.ToInt32(SourceID.Value));
            }
            // Clearing writes null here, so the getter's null check and the setter agree.
            set
            {
                if (value != null)
                    SourceID = (decimal)value.ID;
                else
                    SourceID = null;
                NotifyPropertyChanged("Source");
            }
        }

        /// <summary>
        /// Raw number behind VOPCCode.
        /// </summary>
        private Decimal? nVOPC;
        /// <remarks>
        /// Номер по справочнику «Виды валютных операций <круглая печать>».
        /// </remarks>
        [RSavedProperty("n03vopc", "p_nVOPC")]
        protected virtual Decimal? VOPC
        {
            get
            {
                CheckLoad();
                return nVOPC;
            }
            set
            {
                nVOPC = value;
                NotifyPropertyChanged("VOPC");
            }
        }

        /// <summary>
        /// Number kept as text; empty when not set.
        /// </summary>
        private string sPSPO;
        /// <remarks>
        /// Номер ПС.
        /// </remarks>
        [RSavedProperty("n03pspo", "p_sPSPO")]
        public string PSPO
        {
            get
            {
                CheckLoad();
                if (sPSPO == null) sPSPO = string.Empty;

                return sPSPO;
            }
            set
            {
                sPSPO = value;
                NotifyPropertyChanged("PSPO");
            }
        }

        /// <summary>
        /// Exchange amount and its currency. This currency column is shared with SmallCurrency for
        /// loading, but only this property saves it.
        /// </summary>
        private RSum objExchangeSum = null;
        /// <remarks>
        /// Сумма обменного курса.
        /// </remarks>
        [RSavedProperty("n03scur", "p_nSCUR", "Currency.ID")]
        [RSavedProperty("n03sadd", "p_nSADD", "AmountInMinimalUnit")]
        public RSum ExchangeSum
        {
            get
            {
                CheckLoad();
                if (objExchangeSum == null)
                    objExchangeSum = (RSum)StdGet(objExchangeSum, "ExchangeSum");
                return objExchangeSum;
            }
            set
            {
                objExchangeSum = value;
                NotifyPropertyChanged("ExchangeSum");
            }
        }

        /// <summary>
        /// Raw code text behind OperationCode1481.
        /// </summary>
        private string sACOD;
        /// <remarks>
        /// Код операции из классификации операций по внешнеторговым договорам (контрактам, кредитным соглашениям).
        /// </remarks>
        [RSavedProperty("n03acod", "p_sACOD")]
        protected virtual string ACOD
        {
            get
            {
                CheckLoad();
                if (sACOD == null) sACOD = string.Empty;

                return sACOD;
            }
            set
            {
                sACOD = value;
                NotifyPropertyChanged("ACOD");
            }
        }

        /// <remarks>
        /// Код операции из классификации операций по внешнеторговым договорам (контрактам, кредитным соглашениям).
        /// </remarks>
        public RStandardCollectionItem OperationCode1481
        {
            // A code made only of spaces counts as empty, so the directory is searched only with
            // real text, by string ID and not by number.
            get
            {
                CheckLoad();
                if (ACOD == null || ACOD.Trim() == string.Empty) return null;

                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.OperationCodes1481).FindByID(ACOD);
            }
            // Clearing stores an empty string, which the getter treats as no selection.
            set
            {
                if (value != null)
                {
                    ACOD = value.StringID;
                }
                else
                {
                    ACOD = string.Empty;
                }

                NotifyPropertyChanged("OperationCode1481");
            }
        }

        private string sNTOC;
        /// <remarks>
        /// Код операции из справочника по нетарифным операциям.
        /// </remarks>
        [RSavedProperty("n03ntoc", "p_sNTOC")]
        protected virtual string NTOC
        {
            // The setter does not raise a change notification; NonTradeOperation raises one after
            // setting this.
            get
            {
                CheckLoad();
                if (sNTOC == null) sNTOC = string.Empty;

                return sNTOC;
            }
            set { sNTOC = value; }
        }

        /// <remarks>
        /// Код операции из справочника по нетарифным операциям.
        /// </remarks>
        public IStandardCollectionItem NonTradeOperation
        {
            // Looks the code up in a user collection rather than a standard collection. This
            // getter has no CheckLoad call of its own; reading NTOC triggers it.
            get
            {
                if (!string.IsNullOrWhiteSpace(NTOC))
                    return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NonTradeOperations).FindByID(NTOC);

                return null;
            }
            set
            {
                if (value != null)
                    NTOC = value.StringID;
                else
                    NTOC = string.Empty;
                NotifyPropertyChanged("NonTradeOperation");
            }
        }
        /// <remarks>
        /// Код операции из СПРАВОЧНИКА "Виды валютных операций <круглая печать>".
        /// </remarks>
        public RCurrencyTransactionDirectoryRecord VOPCCode
        {
            // Searches the currency transaction directory by the stored decimal number; null means
            // no selection.
            get
            {
                CheckLoad();
                if (VOPC == null)
                    return null;

                return RCurrencyTransactionDirectoryCollectionPull.GetDirectory.Find(VOPC.Value);
            }
            // Clearing writes null, so a cleared value reads back as null.
            set
            {
                if (value != null)
                    VOPC = (decimal)value.ID;
                else
                    VOPC = null;
                RaisePropertyChanged("VOPCCode");
            }
        }

        /// <summary>
        /// Token identifier, returned as an empty string when not set.
        /// </summary>
        private string sTokenNumber;
        /// <remarks>
        /// Уникальный идентификатор токена.
        /// </remarks>
        [RSavedProperty("n03pdco", "p_sPDCO")]
        public string TokenNumber
        {
            get
            {
                CheckLoad();
                if (sTokenNumber == null) sTokenNumber = string.Empty;

                return sTokenNumber;
            }
            set
            {
                sTokenNumber = value;
                NotifyPropertyChanged("TokenNumber");
            }
        }

        /// <summary>
        /// Raw code behind RejectReason.
        /// </summary>
        private Decimal? nRejectCode;
        /// <remarks>
        /// Код причины отказа.
        /// </remarks>
        [RSavedProperty("n03rejc", "p_nREJC")]
        protected virtual Decimal? RejectCode
        {
            get
            {
                CheckLoad();
                return nRejectCode;
            }
            set
            {
                nRejectCode = value;
                NotifyPropertyChanged("RejectCode");
            }
        }

        public RStandardCollectionItem RejectReason
        {
            // Converts the code with Convert.ToInt32 before the lookup; null means no reason.
            get
            {
                CheckLoad();
                if (RejectCode == null)
                    return null;

                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.rctRejectReasonType).FindByID(Convert.ToInt32(RejectCode.Value));
            }
            set
            {
                if (value != null)
                    RejectCode = (decimal)value.ID;
                else
                    RejectCode = null;
                NotifyPropertyChanged("RejectReason");
            }
        }

        /// <summary>
        /// Free-text reject reason, stored next to the coded reason.
        /// </summary>
        private string sRejectComment;
        /// <remarks>
        /// Поле для ввода причины отказа.
        /// </remarks>
        [RSavedProperty("n03reco", "p_sRECO")]
        public string RejectComment
        {
            get
            {
                CheckLoad();
                if (sRejectComment == null) sRejectComment = string.Empty;

                return sRejectComment;
            }
            set
            {
                sRejectComment = value;
                NotifyPropertyChanged("RejectComment");
            }
        }

        /// <summary>
        /// Date of the reverse operation that cancels the document; null while none has been done.
        /// </summary>
        private DateTime? dtREDT;
        /// <remarks>
        /// Дата проведения обратной операции по отмене проведенного документа.
        /// </remarks>
        [RSavedProperty("n03redt", "p_dtREDT")]
        public DateTime? CancellationDate
        {
            get
            {
                CheckLoad();
                return dtREDT;
            }
            set
            {
                dtREDT = value;
                NotifyPropertyChanged("CancellationDate");
            }
        }

        /// <summary>
        /// Stored symbol code, protected so derived classes decide how to expose it.
        /// </summary>
        private string sCSymbol;
        /// <remarks>
        /// КВОЙТУ.
        /// </remarks>
        [RSavedProperty("n03kssv", "p_sKSSV")]
        protected virtual string CSymbolCode
        {
            get
            {
                CheckLoad();
                if (sCSymbol == null) sCSymbol = string.Empty;

                return sCSymbol;
            }
            set
            {
                sCSymbol = value;
                NotifyPropertyChanged("CSymbolCode");
            }
        }

        /// <summary>
        /// Cash regime code; CashWorkingRegimeString turns it into a label.
        /// </summary>
        private Decimal? nCashWorkingRegime;
        /// <remarks>
        /// Признак кассового режима (дневной или послеоперационной кассы):
        /// 1 - Дневная касса;
        /// 2 - После операционная касса.
        /// </remarks>
        [RSavedProperty("n03kmod", "p_nKMOD")]
        public Decimal? CashWorkingRegime
        {
            get
            {
                CheckLoad();
                return nCashWorkingRegime;
            }
            set
            {
                nCashWorkingRegime = value;
                NotifyPropertyChanged("CashWorkingRegime");
            }
        }

        /// <remarks>
        /// Признак кассового режима (дневной или послеоперационной кассы):
        /// «Дневная касса»;
        /// «Послеоперационная касса».
        /// Для прочих значений - null. Свойство не хранится в БД, генерируется по значению CashWorkingRegime.
        /// </remarks>
        public string CashWorkingRegimeString
        {
            // Read-only and not persisted. Only 1 and 2 have labels; any other value, including 0,
            // and null give null.
            get
            {
                if (CashWorkingRegime == null)
                    return null;

                if (CashWorkingRegime == 1)
                    return "Дневная касса";
                else if (CashWorkingRegime == 2)
                    return "Послеоперационная касса";
                else
                    return null;
            }
        }

        private string sExternalNumber;
        /// <remarks>
        /// Внешний номер документа.
        /// </remarks>
        [RSavedProperty("n03enum", "p_sENUM")]
        public string ExternalNumber
        {
            get
            {
                CheckLoad();
                if (sExternalNumber == null) sExternalNumber = string.Empty;

                return sExternalNumber;
            }
            set
            {
                sExternalNumber = value;
                NotifyPropertyChanged("ExternalNumber");
            }
        }

        /// <summary>
        /// Flag string whose character positions carry the meanings listed in the remarks below;
        /// this class only stores it.
        /// </summary>
        private string sFLAG;
        /// <remarks>
        /// значимые позиции документа:
        /// 2  - по документу был получен отзыв авторизации в БЭСТРО.
        /// 3  - печать договора, карточки.
        /// 4  - причина проведения операции по счету доходов
        ///      '0' - Проведение операции по счету доходов банка не предопределено счетом;
        ///      '1' - Автоматическое проведение операции по счету доходов банка в связи с перечислением комиссионного вознаграждения за выполнение операций; 
        ///      '2' - Проведение операции по счету доходов банка в связи с поступлением денежных средств на счет обособленного подразделения банка, не являющегося храбительным, при отсутствии остатка по счету обособленного подразделения банка и невозможности их использования для погашения иных требований клиента;
        ///      '3' - Проведение операций по счету доходов банка, в назначении платежа которых указано на штраф, неустойку или компенсацию расходов, (в связи с принятием решения о выплате денежной компенсации в соответствии со статьей 13 Федерального закона от 30.12.2004 № 218-ФЗ «О кредитных историях») или утилизационный сбор, предусмотренный Федеральным законом от 24.10.2014 № 328-ФЗ «О внесении изменений в Федеральный закон «Об отходах производства и потребления» и отдельные законодательные акты Российской Федерации и признании утратившим силу подпункта 20 пункта 1 статьи 333.33 части второй Налогового кодекса Российской Федерации».
        ///      '4' - Проведение операций по счету доходов банка, в назначении платежа которых указано на: транзит, доход, сбор, ликвидационный фонд,  комиссионные отчисления, премия, выплаты в Пенсионный фонд, тенге, налог, пенсионные отчисления, выплаты в ФГИА, отчисления на обязательное медицинское страхование, в Национальный банк с активных операций, сверхлимитная сумма, валютная выручка, валютный транзит, комиссия, уплата вознаграждения, оплата вознаграждение, оплата услуг, вознаграждения, вознаграждение, услуг, дивиденд, доход агента, выплата дохода, оплата комиссии, перечисление комиссии, оплата коммиссии, списание комиссии, перечисление по агентскому договору, оплата по договору, перечисление комиссинного вознаграждения, выплата вознаграждения, источник выплаты дохода, прочий доход, прочие доходы, перечисление вознаграждения, оплата за услуги, агентское вознаграждение, оплата по агентскому договору, за методическое обеспечение программного комплекса, уплата НДФЛ, уплата страховых взносов, возмещение расходов, возмещение затрат, НДФЛ, страховые взносы, возмещение расходов по авторской программе., оплату авторской программы, возмещение расходов по доработке авторской программы, аудиторских услуг, обеспечению спонсорства.
        ///      '5' - Проведение операций со счета доходов банка на счет юридического лица - счета для расчетов и иных операций, отличных от поступлений на накопительные счета - с назначением: «…(в счет изменения) регистрина, от реяви…(с поступлениями)».
        ///
        /// значения: 
        ///           '1'  - документ  создан из БЭСТРО,
        ///           '2'  - в эл. документе есть НДС,
        ///           '3'  - документ уже был проведен,
        ///           '7'  - признак 2 м/олимпиаде,
        ///           '3'  - до обработки документа в ТВЭЯ были внесены изменения.
        /// </remarks>
        [RSavedProperty("n03flag", "p_sFLAG")]
        public virtual string FLAGS
        {
            // Returns an empty string instead of null, so code that reads positions must check the
            // length first.
            get
            {
                CheckLoad();
                if (sFLAG == null) sFLAG = string.Empty;

                return sFLAG;
            }
            set
            {
                sFLAG = value;
                NotifyPropertyChanged("FLAGS");
            }
        }

        /// <summary>
        /// Reference ID to another document record, internal to this assembly.
        /// </summary>
        private Decimal? nREID;
        /// <remarks>
        /// Ссылка на ID документа таблицы ACBSA.ARMDOCSH.
        /// </remarks>
        [RSavedProperty("n03reid", "p_nREID")]
        internal virtual Decimal? REID
        {
            get
            {
                CheckLoad();
                return nREID;
            }
            set
            {
                nREID = value;
                NotifyPropertyChanged("REID");
            }
        }
        #endregion Дополнительные свойства транзакции

        #region Связи
        /// <summary>
        /// Cache for PrimaryObject; the getter compares it with DCID and DTYP on every read.
        /// </summary>
        private RObject objPrimaryObject = null;
        /// <remarks>
        /// Объект, связанный с документом-основанием.
        /// </remarks>
        public RObject PrimaryObject
        {
            // Fetches again when nothing is cached or when the cached ID or type differs from DCID
            // and DTYP. Example: a cached object with ID 10 and type 5 is reused while DCID is 10
            // and DTYP is 5; once DCID becomes 11 it is fetched again. Any factory exception gives
            // null, and a null in either ID clears the cache.
            get
            {
                if (DCID != null && DTYP != null)
                {
                    if (objPrimaryObject == null ||
                        objPrimaryObject.ID != DCID ||
                        objPrimaryObject.TypeID != DTYP)
                    {
                        try
                        {
                            objPrimaryObject = RBusinessObjectFactory.Current.GetObject(DCID.Value, DTYP.Value) as RObject;
                        }
                        catch (Exception)
                        {
                            objPrimaryObject = null;
                        }
                    }
                }
                else objPrimaryObject = null;

                return objPrimaryObject;
            }
            // Assigning the same reference returns at once without notifying. Otherwise both IDs
            // are copied or cleared through their setters, each of which also raises
            // PrimaryObject.
            set
            {
                if (objPrimaryObject == value)
                    return;

                objPrimaryObject = value;
                if (objPrimaryObject != null)
                {
                    DCID = objPrimaryObject.ID;
                    DTYP = objPrimaryObject.TypeID;
                }
                else
                {
                    DCID = null;
                    DTYP = null;
                }
                NotifyPropertyChanged("PrimaryObject");
            }
        }

        /// <summary>
        /// Stored ID of the primary object; a change to it makes the next PrimaryObject read fetch
        /// a new object.
        /// </summary>
        private Decimal? _nDCID;
        [RSavedProperty("n03dcid", "p_nDCID")]
        protected virtual Decimal? DCID
        {
            get
            {
                CheckLoad();
                return _nDCID;
            }
            set
            {
                _nDCID = value;
                NotifyPropertyChanged("DCID");
                NotifyPropertyChanged("PrimaryObject");
            }
        }

        /// <summary>
        /// Stored type of the primary object, used with DCID when the factory is called.
        /// </summary>
        private long? _nDTYP;
        [RSavedProperty("n03dtyp", "p_nDTYP")]
        protected virtual Int64? DTYP
        {
            get
            {
                CheckLoad();
                return _nDTYP;
            }
            set
            {
                _nDTYP = value;
                NotifyPropertyChanged("DTYP");
                NotifyPropertyChanged("PrimaryObject");
            }
        }

        /// <summary>
        /// Cache for SecondaryObject, checked against SDID and STYP on every read just as
        /// PrimaryObject is checked.
        /// </summary>
        private RObject objSecondaryObject;
        /// <remarks>
        /// Объект, связанный с субсчетом-основанием.
        /// </remarks>
        public RObject SecondaryObject
        {
            // Same rule as PrimaryObject: fetch again when the cache is empty or stale, return
            // null on a factory exception or when either ID is null.
            get
            {
                if (SDID != null && STYP != null)
                {
                    if (objSecondaryObject == null ||
                        objSecondaryObject.ID != SDID ||
                        objSecondaryObject.TypeID != STYP)
                    {
                        try
                        {
                            objSecondaryObject = RBusinessObjectFactory.Current.GetObject(SDID.Value, STYP.Value) as RObject;
                        }
                        catch (Exception)
                        {
                            objSecondaryObject = null;
                        }
                    }
                }
                else objSecondaryObject = null;

                return objSecondaryObject;
            }
            // The same reference returns early; otherwise SDID and STYP are copied or cleared, and
            // their setters raise SecondaryObject.
            set
            {
                if (objSecondaryObject == value)
                    return;

                objSecondaryObject = value;
                if (objSecondaryObject != null)
                {
                    SDID = objSecondaryObject.ID;
                    STYP = objSecondaryObject.TypeID;
                }
                else
                {
                    SDID = null;
                    STYP = null;
                }
                NotifyPropertyChanged("PrimaryObject");
            }
        }

        /// <summary>
        /// Stored ID of the secondary object, read together with STYP.
        /// </summary>
        private Decimal? _nSDID;
        [RSavedProperty("n03sdid", "p_nSDID")]
        protected virtual Decimal? SDID
        {
            get
            {
                CheckLoad();
                return _nSDID;
            }
            set
            {
                _nSDID = value;
                NotifyPropertyChanged("SDID");
                NotifyPropertyChanged("SecondaryObject");
            }
        }

        /// <summary>
        /// Stored type of the secondary object.
        /// </summary>
        private Int64? _nSTYP;
        [RSavedProperty("n03styp", "p_nSTYP")]
        protected virtual Int64? STYP
        {
            get
            {
                CheckLoad();
                return _nSTYP;
            }
            set
            {
                _nSTYP = value;
                NotifyPropertyChanged("STYP");
                NotifyPropertyChanged("SecondaryObject");
            }
        }

        #endregion

        #region Дополнительные свойства
        private bool bCreateNewIfLoadFail;

        /// <summary>
        /// Read by VirtLoad to decide whether a failed load marks the document New, and by the
        /// Client getter, which copies a true value to the client.
        /// </summary>
        public bool IsCreateNewIfLoadFail
        { 
            get 
            {
                return bCreateNewIfLoadFail;
            }
            set 
            {
                bCreateNewIfLoadFail = value;
            }
        }
        #endregion
        #region Сраные перегрузки
        /// <summary>
        /// Loads the document first so the client IDs are known before Client is resolved. When
        /// both IDs are empty, Client creates a new client, and that new client is the one loaded.
        /// </summary>
        public virtual void LoadAll()
        {
            this.Load();
            this.Client.LoadAll();
        }

        /// <summary>
        /// Catches every exception from the base load, not only framework errors. With the flag
        /// set, the failure is dropped and the object is marked New so it can be saved as a new
        /// record; without it, throw rethrows the exception unchanged.
        /// </summary>
        protected override void VirtLoad(QUARATOR.Common.IRSaveProvider pConnection)
        {
            try
            {
                base.VirtLoad(pConnection);
            }
            catch
            {
                if (IsCreateNewIfLoadFail)
                {
                    New = true;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the ID of the last cut of history of the client's underlying Client record. Null
        /// comes back when the operation client has no underlying Client or when no cut of history
        /// is found.
        /// </summary>
        internal Decimal? CalculateHistoricalClientID()
        {
            Decimal? result = null;
            if (Client.Client != null)
            {
                RCutOfHistory cutOfHistory = Client.Client.GetLastCutOfHistory();
                result = cutOfHistory != null ? cutOfHistory.ID : result;
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Создать номер документа по формату
        /// </summary>
        public void CreateDocumentNumber(IScriptState scriptState, Money.ICurrency agreeCurrency)
        {
            Name = Service.AnyPaymentServices.CreateDocumentNumber(scriptState, null, agreeCurrency);
        }

        /// <summary>
        /// Picks one of the client's two address builders by ClientId. VirtSave calls this after
        /// saving the client, so the address matches the saved client.
        /// </summary>
        public string GetPayerAddress()
        {
            string sPayerAddress = string.Empty;

            if (Client.ClientId != 0)
            {
                // Если Client.ClientId = 0, значит документ по поручению клиента
                sPayerAddress = Client.GetRClientFullAddress();
            }
            else
            {
                sPayerAddress = Client.GetFullAddress();
            }
            return sPayerAddress;
        }

        /// <summary>
        /// Saves the client first, so its ID exists before it is copied into the document and
        /// written by the base save. The IDs are written to backing fields, so the
        /// ClientOperationInfoID setter does not discard the cached client. If the client save
        /// throws only warnings, the three assignments after it are skipped, but the document is
        /// still saved.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            RErrorCollection errorCollection = new RErrorCollection();

            if (Client.NeedToSave)
            {
                try
                {
                    Client.Save(pConnection);
                    nHistoricalClientID = CalculateHistoricalClientID();
                    nClientOperationInfoID = Client.ID;
                    PayerAddress = GetPayerAddress();
                }
                catch (RGeneralException gEx)
                {
                    if (gEx.ErrorCollection.ContainsOnlyWarnings)
                    {
                        errorCollection.AddRange(gEx.ErrorCollection);
                    }
                    else
                    {
                        throw gEx;
                    }
                }
            }

            try
            {
                // The phase is stamped only on a new document and before the base save, so it is
                // included in the first save and later saves keep it.
                if (New)
                {
                    PhaseID = pConnection.ScriptState.PHID;
                }
                base.VirtSave(pConnection);
            }
            catch (RGeneralException gEx)
            {
                if (gEx.ErrorCollection.ContainsOnlyWarnings)
                {
                    errorCollection.AddRange(gEx.ErrorCollection);
                }
                else
                {
                    throw gEx;
                }
            }

            // Both steps run before any warnings are reported: all warnings from the client save
            // and the document save are thrown together in one exception, while real errors are
            // rethrown as soon as they occur.
            if (errorCollection.Count > 0)
            {
                throw new RGeneralException(errorCollection);
            }
        }

        /// <summary>
        /// Deletes the client through the Client property first, which resolves it from the stored
        /// IDs or creates an empty one. The document itself is then deleted, and the warnings from
        /// both steps are thrown together at the end, as in VirtSave.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            RErrorCollection errorCollection = new RErrorCollection();

            try
            {
                Client.Delete(pConnection);
            }
            catch (RGeneralException gEx)
            {
                if (gEx.ErrorCollection.ContainsOnlyWarnings)
                {
                    errorCollection.AddRange(gEx.ErrorCollection);
                }
                else
                {
                    throw gEx;
                }
            }

            try
            {
                base.VirtDelete(pConnection);
            }
            catch (RGeneralException gEx)
            {
                if (gEx.ErrorCollection.ContainsOnlyWarnings)
                {
                    errorCollection.AddRange(gEx.ErrorCollection);
                }
                else
                {
                    throw gEx;
                }
            }
            if (errorCollection.Count > 0)
            {
                throw new RGeneralException(errorCollection);
            }
        }
        #endregion
    }
}
