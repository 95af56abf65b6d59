/*
 * Models one counterparty row of an OES report, saved through OES.OesMember_Save and removed
 * through OES.OesMember_Delete. Its stored scalar properties (names, accounts, BIKs, country
 * codes, flags) each call CheckLoad before returning their backing field. The linked client is
 * tracked by two IDs, a history client ID and an operation client ID. IsInnerClient derives from
 * them which kind is linked, and the Client getter uses that flag plus TypeID to lazily create the
 * matching object. Assigning Client rewrites TypeID and the IDs; VirtSave saves the client first,
 * then copies its final ID into the right slot before the base save writes the row.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using QUARATOR.Business.Address;
using QUARATOR.Business.Client;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Legal;

namespace QUARATOR.FinancialMonitoring.Oes
{
    /// <summary>
    /// Типизированный контрагент операции
    /// </summary>
    [RSavedClassProperty("", "p_nNew", "New")]
    [RDeleteProcedure("OES.OesMember_Delete", AutoAddErrorParam = false)]
    [RSavedProcedure("OES.OesMember_Save", AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nMBID", "p_nMBID", "ID", LoadOraType = DbParameterType.Decimal, SavedOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("p_nMBST", "p_nMBST", "TypeID", LoadOraType = DbParameterType.Decimal, SavedOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, SavedDirection = ParameterDirection.Input)]
    public class ROesMemberBase : RObject, IOesMemberBase
    {
        /// <summary>
        /// Natural client stashed by SetClientType when switching to a legal client, so switching
        /// back restores it instead of creating a blank one.
        /// </summary>
        private INatural m_SaveNatural;
        /// <summary>
        /// Legal client stashed by SetClientType when switching to a natural client; it is reused
        /// on the next switch back to legal.
        /// </summary>
        private ILegal m_SaveLegal;
        /// <summary>
        /// Контрагент (клиент)
        /// </summary>
        protected IClient m_Client;
        /// <summary>
        /// ID отчетности ОЭС
        /// </summary>
        private decimal m_nOesID;
        /// <summary>
        /// Отчет ОЭС
        /// </summary>
        private IOesBase m_Oes;
        /// <summary>
        /// Тип контрагента в ОЭС
        /// </summary>
        private decimal m_nOesMemberTypeID;
        /// <summary>
        /// ID проверенного клиента
        /// </summary>
        private decimal? m_nClientHistoryID;
        /// <summary>
        /// ID операционного клиента
        /// </summary>
        private decimal? m_nClientOperationInfoID;

        /// <summary>
        /// Backing field for IsCanModifyClient; it is not loaded or saved with the row.
        /// </summary>
        private bool m_IsCanModifyClient;

        /// <summary>
        /// Внутренний клиент?
        /// </summary>
        private bool? m_bIsInnerClient;

        /// <summary>
        /// Конструктор сохраняемого объекта
        /// </summary>
        public ROesMemberBase() : base()
        {
        }

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        /// <param name="bNew">Создание нового объекта</param>
        public ROesMemberBase(bool bNew) : base(bNew)
        {
        }

        /// <summary>
        /// ID отчетности ОЭС
        /// </summary>
        [RSavedProperty("H11OEID", "p_nOEID")]
        private decimal OesID
        {
            // The getter loads the row through CheckLoad before reading the field. The setter
            // writes the field without loading. The other stored properties below follow the same
            // pattern.
            get
            {
                CheckLoad();
                return m_nOesID;
            }
            // Normally set only through the Oes setter. VirtSave refuses to save while this is 0
            // and Oes is null.
            set { m_nOesID = value; }
        }

        /// <summary>
        /// Отчет ОЭС
        /// </summary>
        public IOesBase Oes
        {
            get { return m_Oes; }
            set
            {
                m_Oes = value;
                // Assigning null clears only the reference. OesID keeps its last value, so a
                // member already bound to a report still passes the VirtSave check.
                if (value != null)
                {
                    // Copying the ID here is what lets ROesMemberCollection.Save bind its members
                    // simply by assigning Oes.
                    OesID = value.ID;
                }
            }
        }

        /// <summary>
        /// Тип контрагента в ОЭС
        /// </summary>
        [RSavedProperty("H11MTYP", "p_nMTYP")]
        protected decimal OesTypeID
        {
            get
            {
                CheckLoad();
                return m_nOesMemberTypeID;
            }
            set { m_nOesMemberTypeID = value; }
        }

        /// <summary>
        /// Тип контрагента в ОЭС
        /// </summary>
        public OesMemberType OesType
        {
            // Plain casts between the stored decimal and OesMemberType. A stored number with no
            // named enum member still casts without error.
            get { return (OesMemberType)OesTypeID; }
            set { OesTypeID = (decimal)value; }
        }

        /// <summary>
        /// ID проверенного клиента
        /// </summary>
        [RSavedProperty("H11HTID", "p_nHTID")]
        protected decimal? ClientHistoryID
        {
            get
            {
                CheckLoad();
                return m_nClientHistoryID;
            }
            set { m_nClientHistoryID = value; }
        }

        /// <summary>
        /// ID операционного клиента
        /// </summary>
        [RSavedProperty("H11COPD", "p_nCOPD")]
        protected decimal? ClientOperationInfoID
        {
            get
            {
                CheckLoad();
                return m_nClientOperationInfoID;
            }
            set { m_nClientOperationInfoID = value; }
        }

        internal bool IsCanModifyClient
        {
            get { return m_IsCanModifyClient; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged, so
            // bound views refresh.
            set
            {
                m_IsCanModifyClient = value;
                RaisePropertyChanged(() => IsCanModifyClient);
            }
        }

        /// <summary>
        /// Switches the member between a natural and a legal client and keeps the other one
        /// stashed. Example: with natural client N current, SetClientType(false) stashes N and
        /// assigns the stashed legal client, or a new one. A later SetClientType(true) gives N
        /// back.
        /// </summary>
        internal void SetClientType(bool isNatural)
        {
            if (isNatural)
            {
                // If the current client is not legal, the cast yields null and the legal stash is
                // overwritten with null.
                m_SaveLegal = Client as ILegal;
                INatural natural = m_SaveNatural;
                if (natural == null)
                {
                    // First switch to natural: the factory creates an empty NaturalClient. It is
                    // marked New so its own save inserts it.
                    natural = (INatural)RBusinessObjectFactory.Current.CreateObject(RObjectStandardTypes.NaturalClient);
                    natural.New = true;
                }
                // Assigning through the Client setter, not the field, so TypeID and the client IDs
                // follow the new client.
                Client = natural;
                return;
            }
            m_SaveNatural = Client as INatural;
            ILegal legal = m_SaveLegal;
            if (legal == null)
            {
                legal = (ILegal)RBusinessObjectFactory.Current.CreateObject(RObjectStandardTypes.LegalClient);
                legal.New = true;
            }
            Client = legal;
        }

        /// <summary>
        /// Объект требует сохранения?
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                bool rc = base.NeedToSave;
                // Checks the field, not the Client property, so an unloaded client is not loaded
                // just to ask whether it changed.
                if (!rc && m_Client != null)
                {
                    rc = Client.NeedToSave;
                }
                return rc;
            }
        }

        /// <summary>
        /// Контрагент (клиент)
        /// </summary>
        public IClient Client
        {
            get
            {
                // Loads only when no client is cached and at least one ID is set. That same
                // condition guarantees IsInnerClient has been computed, so .Value below has a
                // value.
                if (m_Client == null && !IsEmptyClient)
                {
                    // An inner client is created by its history ID as a history object of the kind
                    // matching TypeID. Otherwise the operation ID is used with the natural or
                    // legal standard type.
                    if (IsInnerClient.Value)
                    {
                        if (IsNaturalMember)
                        {
                            m_Client =
                                RBusinessObjectFactory.Current.CreateObject<IHistoricalRegisteredClient>(ClientHistoryID.Value);
                        }
                        else if (IsLegalMember)
                        {
                            m_Client =
                                RBusinessObjectFactory.Current.CreateObject<IHistoricalRegisteredLegal>(ClientHistoryID.Value);
                        }
                    }
                    else
                    {
                        if (IsNaturalMember)
                        {
                            m_Client =
                                (IClient)RBusinessObjectFactory.Current.CreateObject(ClientOperationInfoID.Value, RObjectStandardTypes.NaturalClient);
                        }
                        else if (IsLegalMember)
                        {
                            m_Client =
                                (IClient)RBusinessObjectFactory.Current.CreateObject(ClientOperationInfoID.Value, RObjectStandardTypes.LegalClient);
                        }
                    }
                }
                // Still null when both IDs are null, or when TypeID is neither the natural nor the
                // legal member type.
                return m_Client;
            }
            set
            {
                // Drops the cached inner flag so IsInnerClient is recomputed from the IDs written
                // below.
                this.m_bIsInnerClient = null;
                // TypeID is reset to natural first. A null client, or one that is neither INatural
                // nor ILegal, leaves the member typed as natural.
                SetTypeID(RObjectStandardTypes.OesNaturalMember);
                m_Client = value;
                if (value != null)
                {
                    if (value is INatural)
                    {
                        SetTypeID(RObjectStandardTypes.OesNaturalMember);
                    }
                    else if (value is ILegal)
                    {
                        SetTypeID(RObjectStandardTypes.OesLegalMember);
                    }
                    // A history client sets only the history ID and the operation ID keeps its old
                    // value until VirtSave clears it; any other client also clears the history ID.
                    if (value is IHistoricalRegisteredClient || value is IHistoricalRegisteredLegal)
                    {
                        ClientHistoryID = value.ID;
                    }
                    else
                    {
                        ClientHistoryID = null;
                        ClientOperationInfoID = value.ID;
                    }
                }
                else
                {
                    // Clearing both IDs makes IsEmptyClient true, so the getter returns null
                    // without trying to load anything.
                    ClientHistoryID = null;
                    ClientOperationInfoID = null;
                }
                // Raised for every assignment, including null.
                RaisePropertyChanged(() => Client);
            }
        }

        /// <summary>
        /// Клиент не задан?
        /// </summary>
        protected bool IsEmptyClient
        {
            // True only when both IDs are null. An ID of 0 still counts as set here.
            get { return !ClientHistoryID.HasValue && !ClientOperationInfoID.HasValue; }
        }

        /// <summary>
        /// Внутренний клиент?
        /// </summary>
        public bool? IsInnerClient
        {
            get
            {
                // Computed once and cached, and only when at least one ID exists. With no IDs it
                // stays null, meaning unknown. Example: history ID null and operation ID 42 gives
                // false; history ID 17 gives true; history ID 0 alone gives false.
                if (m_bIsInnerClient == null && (ClientHistoryID != null || ClientOperationInfoID != null))
                {
                    m_bIsInnerClient =
                        ClientHistoryID != null && ClientHistoryID.Value != 0;
                }
                return m_bIsInnerClient;
            }
            // An explicit value overrides the derived one. The Client setter and ResetMember clear
            // it again.
            set { m_bIsInnerClient = value; }
        }
        /// <summary>
        /// Наименование контрагнета в ОЭС
        /// </summary>
        string m_sH11MNAM;

        [RSavedProperty("H11MNAM", "p_sMNAM")]
        protected string H11MNAM
        {
            // Returns an empty string instead of null. The normalized value is cached in the
            // field, so later reads also see an empty string.
            get
            {
                CheckLoad();
                if (m_sH11MNAM == null)
                {
                    m_sH11MNAM = string.Empty;
                }
                return m_sH11MNAM;
            }
            set
            {
                m_sH11MNAM = value;
            }
        }

        /// <summary>
        /// Сторона операции
        /// </summary>
        private decimal? m_nOperationSideID;

        [RSavedProperty("H11MBTP", "p_nMBTP")]
        protected decimal? OperationSideID
        {
            get
            {
                CheckLoad();
                return m_nOperationSideID;
            }
            set
            {
                m_nOperationSideID = value;
            }
        }

        /// <summary>
        /// Сторона операции
        /// </summary>
        public OesOperationMemberSide? OperationSide
        {
            // Null ID maps to a null side. Any other stored number is cast directly to the enum.
            get { return (OesOperationMemberSide?)OperationSideID; }
            set { OperationSideID = (decimal?)value; }
        }

        /// <summary>
        /// Является физическим лицом
        /// </summary>
        public bool IsNaturalMember
        {
            // Compares TypeID with the standard natural type. For an unknown-type member both this
            // and IsLegalMember are false.
            get { return TypeID == (decimal)RObjectStandardTypes.OesNaturalMember; }
        }

        /// <summary>
        /// Является юридическим лицом
        /// </summary>
        public bool IsLegalMember
        {
            get { return TypeID == (decimal)RObjectStandardTypes.OesLegalMember; }
        }

        /// <summary>
        /// Место совершения
        /// </summary>
        string m_sH11MPRU;

        /// <summary>
        /// Same load-then-empty-string pattern as H11MNAM. The account, bank and BIK properties
        /// below repeat it for their own columns.
        /// </summary>
        [RSavedProperty("H11MPRU", "p_sMPRU")]
        public string H11MPRU
        {
            get
            {
                CheckLoad();
                if (m_sH11MPRU == null)
                {
                    m_sH11MPRU = string.Empty;
                }
                return m_sH11MPRU;
            }
            set
            {
                m_sH11MPRU = value;
            }
        }

        /// <summary>
        /// Номер лицевого счета
        /// </summary>
        string m_sAccountNumber;

        [RSavedProperty("H11BACC", "p_sBACC")]
        public string AccountNumber
        {
            get
            {
                CheckLoad();
                if (m_sAccountNumber == null)
                {
                    m_sAccountNumber = string.Empty;
                }
                return m_sAccountNumber;
            }
            set
            {
                m_sAccountNumber = value;
            }
        }

        /// <summary>
        /// Номер корреспондентского счета
        /// </summary>
        string m_sCorrespondentAccountNumber;

        [RSavedProperty("H11CBAC", "p_sCBAC")]
        public string CorrespondentAccountNumber
        {
            get
            {
                CheckLoad();
                if (m_sCorrespondentAccountNumber == null)
                {
                    m_sCorrespondentAccountNumber = string.Empty;
                }
                return m_sCorrespondentAccountNumber;
            }
            set
            {
                m_sCorrespondentAccountNumber = value;
            }
        }

        /// <summary>
        /// Наименование банка где открыт счет плательщика
        /// </summary>
        string m_sServiceBankName;

        [RSavedProperty("H11BNAM", "p_sBNAM")]
        public string ServiceBankName
        {
            get
            {
                CheckLoad();
                if (m_sServiceBankName == null)
                {
                    m_sServiceBankName = string.Empty;
                }
                return m_sServiceBankName;
            }
            set
            {
                m_sServiceBankName = value;
            }
        }

        /// <summary>
        /// Наименование посреднического банка
        /// </summary>
        string m_sIntermediateBankName;

        [RSavedProperty("H11RNAM", "p_sRNAM")]
        public string IntermediateBankName
        {
            get
            {
                CheckLoad();
                if (m_sIntermediateBankName == null)
                {
                    m_sIntermediateBankName = string.Empty;
                }
                return m_sIntermediateBankName;
            }
            set
            {
                m_sIntermediateBankName = value;
            }
        }

        /// <summary>
        /// Код страны банка где открыт счет плательщик
        /// </summary>
        string m_sServiceBankCountryCode;

        /// <summary>
        /// Not public; the stored text is reached through ServiceBankCountry. Its first three
        /// characters hold the numeric country code, and any further characters are kept as they
        /// are.
        /// </summary>
        [RSavedProperty("H11BKCN", "p_sBKCN")]
        string ServiceBankCountryCode
        {
            get
            {
                CheckLoad();
                if (m_sServiceBankCountryCode == null)
                {
                    m_sServiceBankCountryCode = string.Empty;
                }
                return m_sServiceBankCountryCode;
            }
            set
            {
                m_sServiceBankCountryCode = value;
            }
        }

        /// <summary>
        /// Код страны банка где открыт счет плательщик
        /// </summary>
        public ICountry ServiceBankCountry
        {
            get
            {
                // Stays 0 when the code is blank, shorter than three characters, or its first
                // three characters are not an integer. That 0 is passed to Find unchanged.
                int iCountryFullCode = 0;
                if (!string.IsNullOrWhiteSpace(ServiceBankCountryCode) && ServiceBankCountryCode.Length >= 3)
                {
                    // Example: stored "643" or "643XYZ" parses to 643, which is then looked up in
                    // the country collection.
                    int.TryParse(ServiceBankCountryCode.Substring(0, 3), out iCountryFullCode);
                }
                return RCountryCollection.CountryCollection.Find(iCountryFullCode);
            }
            set
            {
                // A null country is ignored, so the stored code cannot be cleared through this
                // property.
                if (value != null)
                {
                    // A code of three characters or fewer is replaced entirely by the country ID
                    // text.
                    if (ServiceBankCountryCode.Length <= 3)
                    {
                        ServiceBankCountryCode = value.ID.ToString();
                    }
                    else
                    {
                        // Longer codes keep their tail. Example: stored "643XYZ" with a country
                        // whose ID is 840 becomes "840XYZ".
                        ServiceBankCountryCode =
                            string.Format("{0}{1}", value.ID, ServiceBankCountryCode.Substring(3));
                    }
                }
            }
        }

        /// <summary>
        /// Код страны посреднического банка
        /// </summary>
        string m_sIntermediateBankCountryCode;

        /// <summary>
        /// Public raw form of the intermediate bank country code, using the same three-digit-prefix
        /// layout as the service bank code.
        /// </summary>
        [RSavedProperty("H11RKCN", "p_sRKCN")]
        public string IntermediateBankCountryCode
        {
            get
            {
                CheckLoad();
                if (m_sIntermediateBankCountryCode == null)
                {
                    m_sIntermediateBankCountryCode = string.Empty;
                }
                return m_sIntermediateBankCountryCode;
            }
            set
            {
                m_sIntermediateBankCountryCode = value;
            }
        }

        /// <summary>
        /// Код страны посреднического банка
        /// </summary>
        public ICountry IntermediateBankCountry
        {
            // Same parsing as ServiceBankCountry: blank, short or non-numeric text looks up 0.
            get
            {
                int iCountryFullCode = 0;
                if (!string.IsNullOrWhiteSpace(IntermediateBankCountryCode) && IntermediateBankCountryCode.Length >= 3)
                {
                    int.TryParse(IntermediateBankCountryCode.Substring(0, 3), out iCountryFullCode);
                }
                return RCountryCollection.CountryCollection.Find(iCountryFullCode);
            }
            set
            {
                // Same write rules as ServiceBankCountry: null is ignored, and any text after
                // three characters is preserved.
                if (value != null)
                {
                    if (IntermediateBankCountryCode.Length <= 3)
                    {
                        IntermediateBankCountryCode = value.ID.ToString();
                    }
                    else
                    {
                        IntermediateBankCountryCode =
                            string.Format("{0}{1}", value.ID, IntermediateBankCountryCode.Substring(3));
                    }
                }
            }
        }

        /// <summary>
        /// БИК банка плательщика
        /// </summary>
        string m_sServiceBankBIK;

        [RSavedProperty("H11BBIK", "p_sBBIK")]
        public string ServiceBankBIK
        {
            get
            {
                CheckLoad();
                if (m_sServiceBankBIK == null)
                {
                    m_sServiceBankBIK = string.Empty;
                }
                return m_sServiceBankBIK;
            }
            set
            {
                m_sServiceBankBIK = value;
            }
        }

        /// <summary>
        /// БИК посреднического банка
        /// </summary>
        string m_sIntermediateBankBIK;

        [RSavedProperty("H11RBIK", "p_sRBIK")]
        public string IntermediateBankBIK
        {
            get
            {
                CheckLoad();
                if (m_sIntermediateBankBIK == null)
                {
                    m_sIntermediateBankBIK = string.Empty;
                }
                return m_sIntermediateBankBIK;
            }
            set
            {
                m_sIntermediateBankBIK = value;
            }
        }

        /// <summary>
        /// Сохраненные несбрасываемые флаги пометки сущности
        /// </summary>
        decimal m_nControlBits;

        /// <summary>
        /// Holds the member's flag bits as one stored decimal, exposed as an enum through
        /// MaskFlags.
        /// </summary>
        [RSavedProperty("H11RUBI", "p_nRUBI")]
        protected decimal ControlBits
        {
            get
            {
                CheckLoad();
                return m_nControlBits;
            }
            set
            {
                m_nControlBits = value;
            }
        }
        /// <summary>
        /// Флаги пометка сущности
        /// </summary>
        public SuspectOperationMemberFlag MaskFlags
        {
            // Plain casts, so combined flag values round-trip through the single stored number.
            get { return (SuspectOperationMemberFlag)ControlBits; }
            set { ControlBits = (decimal)value; }
        }

        /// <summary>
        /// Наименование банка-эмитента карты
        /// </summary>
        string m_sCardEmitentBankName;

        [RSavedProperty("H11BINM", "p_sBINM")]
        public string CardEmitentBankName
        {
            get
            {
                CheckLoad();
                if (m_sCardEmitentBankName == null)
                {
                    m_sCardEmitentBankName = string.Empty;
                }
                return m_sCardEmitentBankName;
            }
            set
            {
                m_sCardEmitentBankName = value;
            }
        }


        /// <summary>
        /// БИК банка-эмитента карты
        /// </summary>
        string m_sCardEmitentBankBIK;

        [RSavedProperty("H11BIBK", "p_sBIBK")]
        public string CardEmitentBankBIK
        {
            get
            {
                CheckLoad();
                if (m_sCardEmitentBankBIK == null)
                {
                    m_sCardEmitentBankBIK = string.Empty;
                }
                return m_sCardEmitentBankBIK;
            }
            set
            {
                m_sCardEmitentBankBIK = value;
            }
        }

        /// <summary>
        /// Параметры карты
        /// </summary>
        private int? m_nCardParamsInner;

        [RSavedProperty("H11CDPR", "p_nCDPR")]
        protected int? CardParamsInner
        {
            get
            {
                CheckLoad();
                return m_nCardParamsInner;
            }
            set
            {
                m_nCardParamsInner = value;
            }
        }

        /// <summary>
        /// Параметры карты
        /// </summary>
        public OesOperationMemberCardSign? CardParams
        {
            // Null maps to null; any stored integer is cast to the card-sign enum without
            // validation.
            get
            {
                return (OesOperationMemberCardSign?)CardParamsInner;
            }
            set
            {
                CardParamsInner = (int?)value;
            }
        }

        /// <summary>
        /// Признак идентификации получателя
        /// </summary>
        string m_sBeneficiaryIdentificationSignInner;

        /// <summary>
        /// The identification sign is stored as text, not as a number.
        /// </summary>
        [RSavedProperty("H11PRGN", "p_sPRGN")]
        protected string BeneficiaryIdentificationSignInner
        {
            get
            {
                CheckLoad();
                if (m_sBeneficiaryIdentificationSignInner == null)
                {
                    m_sBeneficiaryIdentificationSignInner = string.Empty;
                }
                return m_sBeneficiaryIdentificationSignInner;
            }
            set
            {
                m_sBeneficiaryIdentificationSignInner = value;
            }
        }

        /// <summary>
        /// Признак идентификации получателя
        /// </summary>
        public OesOperationBeneficiarySign? BeneficiaryIdentificationSign
        {
            get
            {
                int nSign;
                // Empty or non-numeric text yields null. Example: "2" yields
                // (OesOperationBeneficiarySign)2.
                if (int.TryParse(BeneficiaryIdentificationSignInner, out nSign))
                {
                    return (OesOperationBeneficiarySign)nSign;
                }
                return null;
            }
            set
            {
                // Nullable ToString yields an empty string for null, so assigning null stores an
                // empty string.
                BeneficiaryIdentificationSignInner = ((int?)value).ToString();
            }
        }

        /// <summary>
        /// The member also counts as new while its owning report is new, even if the member itself
        /// was loaded.
        /// </summary>
        protected override bool IsNew()
        {
            bool rc = base.IsNew();
            if (!rc && this.Oes != null)
            {
                rc = this.Oes.New;
            }
            return rc;
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // A member must be bound to a report, by object or by loaded ID, before it can be
            // written.
            if (this.Oes == null && OesID == 0)
            {
                throw new RGeneralException("TEXT", "Для сохраняемого контрагента не задана привязка к ОЭС");
            }
            // A new member linked to an operation client marks that client New, so the client save
            // below treats it as a new record.
            if (base.New && IsInnerClient != null && !IsInnerClient.Value)
            {
                Client.New = true;
            }
            if (Client != null)
            {
                // The client is saved first, so any ID it receives is available to the steps
                // below.
                Client.Save(pConnection);
            }
            // The saved client's ID goes into the slot chosen by IsInnerClient and the other slot
            // is cleared. Example: an operation client saved with ID 57 leaves the operation ID at
            // 57 and the history ID at null.
            if (IsInnerClient != null)
            {
                if (IsInnerClient.Value)
                {
                    ClientHistoryID = Client.ID;
                    ClientOperationInfoID = null;
                }
                else
                {
                    ClientHistoryID = null;
                    ClientOperationInfoID = Client.ID;
                }
            }
            else
            {
                // Reached when both IDs were null as IsInnerClient was checked. With no client
                // both stay null; otherwise the client's ID is stored as the operation ID.
                ClientHistoryID = null;
                ClientOperationInfoID = Client == null ? (decimal?)null : Client.ID;
            }

            // The row is written last, so it carries the final client IDs.
            base.VirtSave(pConnection);
        }

        /// <summary>
        /// Points the member at a history client by ID. The operation ID is left as it is, but
        /// IsInnerClient recomputes to true for any nonzero history ID.
        /// </summary>
        public void SetHistoryID(decimal nHistoryID)
        {
            ClientHistoryID = nHistoryID;
            // Drops the cached client and flag so the next Client read loads the history object
            // for the new ID.
            ResetMember();
        }

        protected virtual void ResetMember()
        {
            // Clears only the cache. The stored IDs stay, so the client is rebuilt from them on
            // the next access.
            m_Client = null;
            m_bIsInnerClient = null;
        }
    }
}
