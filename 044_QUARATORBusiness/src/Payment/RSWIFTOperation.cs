/*
 * Models a SWIFT remittance whose mapped fields are saved, loaded and removed through the stored
 * procedures named in the class attributes. Each attribute-mapped getter calls CheckLoad before
 * returning its backing field, and each such setter only assigns. Extended properties turn stored
 * IDs into related objects (department, user, denial reason, agreement, account) on first read,
 * and write the ID back when set. Payer, Recipient and Intermediary are contractor objects built
 * from the inherited flat Payer*, Recipient* and Bank* fields on first read. PrepareToSave copies
 * them back into those flat fields; VirtSave calls it before the base save. Reading PayerAccount
 * can assign PayerAgree, and that setter rebuilds Payer from the agreement.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

using QUARATOR.Business;
using QUARATOR.Business.Address;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Agree;


namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Свифт операция
    /// </summary>
    [RSavedProcedure("SWIFT_DATA_EXCHANGE.SaveSWIFTRemittance", AutoAddErrorParam = true, CallLoad = false)]
    [RLoadProcedure("SWIFT_DATA_EXCHANGE.GetSWIFTRemittance", AutoAddErrorParam = false, ThisOnly = true)]
    [RDeleteProcedure("SWIFT_DATA_EXCHANGE.RemoveSWIFTRemittance")]

    #region Classproperty

    [RSavedClassProperty("", "bNew", "New", SavedOraType = DbParameterType.Number,
        SavedDirection = ParameterDirection.Input)]
    [RSavedClassProperty("p_nSEID", "SEID", "ID", SavedOraType = DbParameterType.Number,
        SavedDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input)]
    [RSavedClassProperty("n52obtp", "", "TypeID")]

    #endregion

    public class RSWIFTOperation : RBaseValidatedRemittance
    {

        #region variables
        /// <summary>
        /// Backing fields for the mapped properties. The DateTime fields are not nullable, so they
        /// read as DateTime.MinValue until set or loaded.
        /// </summary>
        string m_BeneficiarySWIFTCode;
        string m_Reference;
        DateTime m_DealPassportDate;
        string m_DealPassportNumber;
        DateTime m_CustomsDeclarationDate;
        string m_CustomsDeclarationNumber;
        string m_ForeignCurrencyOperationCode;
        string m_SVONumber;
        DateTime m_SVODate;
        /// <summary>
        /// Null means no denial code. MonetaryControlDeniedReasonItem looks an item up only from a
        /// non-null value.
        /// </summary>
        Decimal? m_MonetaryControlDeniedCode;
        string m_CancellationReason;
        /// <summary>
        /// These two IDs are written through the CancellationUser and CancellationDepartment
        /// setters, and their getters resolve them.
        /// </summary>
        Decimal? m_CancellationEMID;
        Decimal? m_CancellationOFID;
        DateTime m_CancellationDateTime;
        string m_SenderSWIFTCode;
        string m_SenderCorrespondentAccount;
        string m_SenderCorrespondentSWIFTCode;
        string m_SenderCorrespondentName;
        string m_SenderCorrespondentAddressString;
        string m_ReceiverCorrespondentAccount;
        string m_ReceiverCorrespondentSWIFTCode;
        string m_ReceiverCorrespondentName;
        string m_ReceiverCorrespondentAddressString;
        string m_ThirdReimbursementInstitutionAccount;
        string m_ThirdReimbursementInstitutionSWIFTCode;
        string m_ThirdReimbursementInstitutionName;
        string m_ThirdReimbursementInstitutionAddressString;
        string m_CommissionPayAccount;
        /// <summary>
        /// Caches for objects resolved from the IDs above. They are filled on first read and
        /// replaced only through their setters.
        /// </summary>
        RUser m_cancellationUser;
        RDepartment m_cancellationDepartment;
        RStandardCollectionItem m_MonetaryControlDeniedReasonItem;
        Decimal m_OperationID;
        /// <summary>
        /// Payer and Recipient are built on first read while these are null. Setting one to null
        /// forces a rebuild from the flat fields on the next read.
        /// </summary>
        RCommonRemittanceContractor m_Payer;
        RCommonRemittanceContractor m_Recipient;
        /// <summary>
        /// Built once by the Intermediary getter. Nothing in this class resets it, so later changes
        /// to the flat intermediary fields do not reach it.
        /// </summary>
        RRemittanceContractor intermediary;
        /// <summary>
        /// Cached objects resolved from BankPayerID, PayerAgreeID and DACC/DebitAccount
        /// respectively.
        /// </summary>
        RDepartment m_PayerBankDepartment;
        RBaseAgree m_PayerAgree;
        RAccount m_PayerAccount;
        #endregion


        #region Constructors
        /// <summary>
        /// Passes the id to the base, then applies the same type setup as the parameterless
        /// constructor.
        /// </summary>
        public RSWIFTOperation(Decimal id)
            : base(id)
        {
            Initialization();
        }

        public RSWIFTOperation()
            : base()
        {
            Initialization();
        }

        /// <summary>
        /// Both constructors set the type identifier to 10065. PayerAccount has a separate branch
        /// for TypeID 10080, which runs only if TypeID later holds that value.
        /// </summary>
        void Initialization()
        {
            SetTypeID(10065);
        }
        #endregion

        #region RSWIFTOperationProperties

        #region TypeSWIFTRemittanceProperties
        /// <summary>
        /// Свифт банка бенефициара
        /// </summary>
        [RSavedProperty("U24BNWT", "BNWT")]
        public string BeneficiarySWIFTCode
        {
            // Mapped getters call CheckLoad before returning the field. Setters skip it and raise
            // no change notification, unlike the extended properties further down.
            get
            {
                CheckLoad();
                return m_BeneficiarySWIFTCode;
            }
            set
            {
                m_BeneficiarySWIFTCode = value;
            }
        }

        /// <summary>
        /// Ссылка
        /// </summary>
        [RSavedProperty("U24RFRC", "RFRC")]
        public string Reference
        {
            get
            {
                CheckLoad();
                return m_Reference;
            }
            set
            {
                m_Reference = value;
            }
        }

        /// <summary>
        /// Дата паспорта сделки
        /// </summary>
        [RSavedProperty("U24SDDT", "SDDT")]
        public DateTime DealPassportDate
        {
            // Non-nullable date, so an unset value reads as DateTime.MinValue rather than null.
            get
            {
                CheckLoad();
                return m_DealPassportDate;
            }
            set
            {
                m_DealPassportDate = value;
            }
        }

        /// <summary>
        /// Номер паспорта сделки
        /// </summary>
        [RSavedProperty("U24SDNM", "SDNM")]
        public string DealPassportNumber
        {
            get
            {
                CheckLoad();
                return m_DealPassportNumber;
            }
            set
            {
                m_DealPassportNumber = value;
            }
        }

        /// <summary>
        /// Дата таможенной декларации
        /// </summary>
        [RSavedProperty("U24GTDD", "GTDD")]
        public DateTime CustomsDeclarationDate
        {
            get
            {
                CheckLoad();
                return m_CustomsDeclarationDate;
            }
            set
            {
                m_CustomsDeclarationDate = value;
            }
        }

        /// <summary>
        /// Номер таможенной декларации
        /// </summary>
        [RSavedProperty("U24GTDN", "GTDN")]
        public string CustomsDeclarationNumber
        {
            get
            {
                CheckLoad();
                return m_CustomsDeclarationNumber;
            }
            set
            {
                m_CustomsDeclarationNumber = value;
            }
        }

        /// <summary>
        /// Код валютной операции
        /// </summary>
        [RSavedProperty("U24CCOP", "CCOP")]
        public string ForeignCurrencyOperationCode
        {
            get
            {
                CheckLoad();
                return m_ForeignCurrencyOperationCode;
            }
            set
            {
                m_ForeignCurrencyOperationCode = value;
            }
        }

        /// <summary>
        /// Номер СВО
        /// </summary>
        [RSavedProperty("U24CBRH", "CBRH")]
        public string SVONumber
        {
            get
            {
                CheckLoad();
                return m_SVONumber;
            }
            set
            {
                m_SVONumber = value;
            }
        }

        /// <summary>
        /// Дата справки о валютной операции
        /// </summary>
        [RSavedProperty("U24CBRD", "CBRD")]
        public DateTime SVODate
        {
            get
            {
                CheckLoad();
                return m_SVODate;
            }
            set
            {
                m_SVODate = value;
            }
        }


        /// <summary>
        /// Счет корреспондента отправителя
        /// </summary>
        [RSavedProperty("U24RPRH", "RPRH")]
        public string SenderCorrespondentAccount
        {
            get
            {
                CheckLoad();
                return m_SenderCorrespondentAccount;
            }
            set
            {
                m_SenderCorrespondentAccount = value;
            }
        }

        /// <summary>
        /// Название корреспондента отправителя
        /// </summary>
        [RSavedProperty("U24RPNM", "RPNM")]
        public string SenderCorrespondentName
        {
            get
            {
                CheckLoad();
                return m_SenderCorrespondentName;
            }
            set
            {
                m_SenderCorrespondentName = value;
            }
        }

        /// <summary>
        /// Свифт корреспондента отправителя
        /// </summary>
        [RSavedProperty("U24RPSW", "RPSW")]
        public string SenderCorrespondentSWIFTCode
        {
            get
            {
                CheckLoad();
                return m_SenderCorrespondentSWIFTCode;
            }
            set
            {
                m_SenderCorrespondentSWIFTCode = value;
            }
        }

        /// <summary>
        /// Адрес корреспондента отправителя строкой
        /// </summary>
        [RSavedProperty("U24RPAD", "RPAD")]
        public string SenderCorrespondentAddressString
        {
            get
            {
                CheckLoad();
                return m_SenderCorrespondentAddressString;
            }
            set
            {
                m_SenderCorrespondentAddressString = value;
            }
        }

        /// <summary>
        /// Счет корреспондента получателя
        /// </summary>
        [RSavedProperty("U24CRRR", "CRRR")]
        public string ReceiverCorrespondentAccount
        {
            get
            {
                CheckLoad();
                return m_ReceiverCorrespondentAccount;
            }
            set
            {
                m_ReceiverCorrespondentAccount = value;
            }
        }

        /// <summary>
        /// Счет 3-го возмещающего института
        /// </summary>
        [RSavedProperty("U24OTHR", "OTHR")]
        public string ThirdReimbursementInstitutionAccount
        {
            get
            {
                CheckLoad();
                return m_ThirdReimbursementInstitutionAccount;
            }
            set
            {
                m_ThirdReimbursementInstitutionAccount = value;
            }
        }

        /// <summary>
        /// Код отказа монетарного контроля
        /// </summary>
        [RSavedProperty("U24VCEC", "VCEC")]
        public Decimal? MonetaryControlDeniedCode
        {
            // Setting this code leaves m_MonetaryControlDeniedReasonItem as it is. The item is
            // looked up from the code only while that cache is null.
            get
            {
                CheckLoad();
                return m_MonetaryControlDeniedCode;
            }
            set
            {
                m_MonetaryControlDeniedCode = value;
            }
        }

        /// <summary>
        /// Причина отмены
        /// </summary>
        [RSavedProperty("U24RNCL", "RNCL")]
        public string CancellationReason
        {
            get
            {
                CheckLoad();
                return m_CancellationReason;
            }
            set
            {
                m_CancellationReason = value;
            }
        }

        /// <summary>
        /// ЕМ отмены
        /// </summary>
        [RSavedProperty("U24EMCL", "EMCL")]
        private Decimal? CancellationEMID
        {
            // Private, so it is reached only through CancellationUser, which reads it for lookup
            // and writes it from the user's ID or null.
            get
            {
                CheckLoad();
                return m_CancellationEMID;
            }
            set
            {
                m_CancellationEMID = value;
            }
        }

        /// <summary>
        /// Подразделение отмены
        /// </summary>
        [RSavedProperty("U24OFCL", "OFCL")]
        private Decimal? CancellationOFID
        {
            // Private, like CancellationEMID. The CancellationDepartment setter writes 0, not
            // null, when the department is cleared.
            get
            {
                CheckLoad();
                return m_CancellationOFID;
            }
            set
            {
                m_CancellationOFID = value;
            }
        }

        /// <summary>
        /// Дата отмены
        /// </summary>
        [RSavedProperty("U24DTCL", "DTCL")]
        public DateTime CancellationDateTime
        {
            get
            {
                CheckLoad();
                return m_CancellationDateTime;
            }
            set
            {
                m_CancellationDateTime = value;
            }
        }

        /// <summary>
        /// SWIFT код отправителя
        /// </summary>
        [RSavedProperty("U24SNWT", "SNWT")]
        public string SenderSWIFTCode
        {
            get
            {
                CheckLoad();
                return m_SenderSWIFTCode;
            }
            set
            {
                m_SenderSWIFTCode = value;
            }
        }

        /// <summary>
        /// Свифт корреспондента получателя
        /// </summary>
        [RSavedProperty("U24CRWT", "CRWT")]
        public string ReceiverCorrespondentSWIFTCode
        {
            get
            {
                CheckLoad();
                return m_ReceiverCorrespondentSWIFTCode;
            }
            set
            {
                m_ReceiverCorrespondentSWIFTCode = value;
            }
        }

        /// <summary>
        /// Название корреспондента получателя
        /// </summary>
        [RSavedProperty("U24CRNM", "CRNM")]
        public string ReceiverCorrespondentName
        {
            get
            {
                CheckLoad();
                return m_ReceiverCorrespondentName;
            }
            set
            {
                m_ReceiverCorrespondentName = value;
            }
        }

        /// <summary>
        /// Адрес корреспондента получателя строкой
        /// </summary>
        [RSavedProperty("U24CRAR", "CRAR")]
        public string ReceiverCorrespondentAddressString
        {
            get
            {
                CheckLoad();
                return m_ReceiverCorrespondentAddressString;
            }
            set
            {
                m_ReceiverCorrespondentAddressString = value;
            }
        }

        /// <summary>
        /// SWIFT код 3-го возмещающего института
        /// </summary>
        [RSavedProperty("U24OTWT", "OTWT")]
        public string ThirdReimbursementInstitutionSWIFTCode
        {
            get
            {
                CheckLoad();
                return m_ThirdReimbursementInstitutionSWIFTCode;
            }
            set
            {
                m_ThirdReimbursementInstitutionSWIFTCode = value;
            }
        }

        /// <summary>
        /// Название 3-го возмещающего института
        /// </summary>
        [RSavedProperty("U24OTNM", "OTNM")]
        public string ThirdReimbursementInstitutionName
        {
            get
            {
                CheckLoad();
                return m_ThirdReimbursementInstitutionName;
            }
            set
            {
                m_ThirdReimbursementInstitutionName = value;
            }
        }

        /// <summary>
        /// Адрес 3-го возмещающего института строкой
        /// </summary>
        [RSavedProperty("U24OTAR", "OTAR")]
        public string ThirdReimbursementInstitutionAddressString
        {
            get
            {
                CheckLoad();
                return m_ThirdReimbursementInstitutionAddressString;
            }
            set
            {
                m_ThirdReimbursementInstitutionAddressString = value;
            }
        }

        /// <summary>
        /// CommissionPayAccount
        /// </summary>
        [RSavedProperty("U24CMSM", "CMSM")]
        public string CommissionPayAccount
        {
            get
            {
                CheckLoad();
                return m_CommissionPayAccount;
            }
            set
            {
                m_CommissionPayAccount = value;
            }
        }

        /// <summary>
        /// Who pays the charges (field 71A of the message).
        /// </summary>
        [RSavedProperty("U24CHRG", "CHRG")]
        public RemittanceCharges Charges
        {
            // Its backing field m_Charges is declared directly after this property rather than
            // with the other fields.
            get
            {
                CheckLoad();
                return m_Charges;
            }
            set
            {
                m_Charges = value;
            }
        }
        RemittanceCharges m_Charges;

        /// <summary>
        /// ID операции
        /// </summary>
        [RSavedProperty("U24OPID", "OPID")]
        public Decimal OperationID
        {
            // Non-nullable, so it reads as 0 until set or loaded.
            get
            {
                CheckLoad();
                return m_OperationID;
            }
            set
            {
                m_OperationID = value;
            }
        }
        #endregion TypeSWIFTRemittanceProperties

        #endregion RSWIFTOperationProperties

        #region ExtendedProperties
        /// <summary>
        /// Resolves the department from CancellationOFID only when nothing is cached and the ID is
        /// above zero. A null or 0 ID returns null.
        /// </summary>
        public RDepartment CancellationDepartment
        {
            get
            {
                CheckLoad();
                if (m_cancellationDepartment == null && CancellationOFID != null && CancellationOFID > 0)
                {
                    // The factory result is cast with as, so an object of another type gives null.
                    // The lookup is then retried on the next read because the cache stays null.
                    m_cancellationDepartment = RBusinessObjectFactory.Current.GetObject(CancellationOFID, typeof(RDepartment)) as RDepartment;
                }
                return m_cancellationDepartment;
            }
            set
            {

                m_cancellationDepartment = value;
                // A cleared department stores 0. For example, setting null writes 0, and a later
                // read after the cache is emptied skips the lookup because 0 fails the > 0 test.
                CancellationOFID = m_cancellationDepartment != null ? m_cancellationDepartment.ID : 0;
                RaisePropertyChanged(() => CancellationDepartment);
            }
        }

        public RUser CancellationUser
        {
            get
            {
                CheckLoad();
                // Unlike CancellationDepartment, only null is excluded here, so an ID of 0 is
                // still passed to the factory.
                if (m_cancellationUser == null && CancellationEMID != null)
                {
                    m_cancellationUser = RBusinessObjectFactory.Current.GetObject(CancellationEMID, typeof(RUser)) as RUser;
                }
                return m_cancellationUser;
            }
            set
            {

                m_cancellationUser = value;
                // A cleared user stores null rather than 0, so the getter above skips the lookup.
                CancellationEMID = m_cancellationUser != null ? (decimal?)m_cancellationUser.ID : null;
                RaisePropertyChanged(() => CancellationUser);
            }
        }

        public RStandardCollectionItem MonetaryControlDeniedReasonItem
        {
            get
            {
                CheckLoad();
                if (m_MonetaryControlDeniedReasonItem == null && MonetaryControlDeniedCode != null)
                {
                    // The decimal code is cast to int for the standard-collection search. For
                    // example, code 3 calls FindByID(3). A value outside the int range throws
                    // OverflowException.
                    m_MonetaryControlDeniedReasonItem = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.rsctDeniedReasons).FindByID((int)MonetaryControlDeniedCode.Value);
                }
                return m_MonetaryControlDeniedReasonItem;
            }
            set
            {
                m_MonetaryControlDeniedReasonItem = value;
                // Keeps the stored code in step with the chosen item, or null when the item is
                // cleared.
                MonetaryControlDeniedCode = m_MonetaryControlDeniedReasonItem != null ? (decimal?)m_MonetaryControlDeniedReasonItem.ID : null;
                RaisePropertyChanged(() => MonetaryControlDeniedReasonItem);
            }
        }



        /// <summary>
        /// Read-only. The contractor is built on first read from the inherited intermediary bank
        /// fields and then kept for the object's lifetime. It assumes a new RRemittanceContractor
        /// already has a non-null Bank.
        /// </summary>
        public RRemittanceContractor Intermediary
        {
            get
            {
                CheckLoad();

                if (intermediary == null)
                {
                    intermediary = new RRemittanceContractor();
                    // A null BankIntermediaryID becomes bank ID 0. The BIK is always blanked for
                    // the intermediary.
                    intermediary.Bank.ID = BankIntermediaryID == null ? 0 : BankIntermediaryID.Value;
                    intermediary.Bank.BIK = string.Empty;
                    intermediary.Bank.Name = BankIntermediaryName;
                    // The intermediary bank's loro account comes from the
                    // recipient-bank-at-intermediary field. PrepareToSave writes it back to that
                    // same field.
                    intermediary.Bank.LoroAccount = BankRecipientLoroAccountInBankIntermediary;
                    intermediary.Bank.SWIFT = BankIntermediarySWIFT;
                    intermediary.Bank.Country = BankIntermediaryCountry;
                    // The address is built from the country and address string, not copied field
                    // by field.
                    intermediary.CreateBankAddress(BankIntermediaryCountry, BankIntermediaryAddress);
                }
                return intermediary;
            }
        }

        /// <summary>
        /// Hides the base property with new and only forwards get and set to it.
        /// </summary>
        public new string BankIntermediaryAddress
        {
            get { return base.BankIntermediaryAddress; }
            set { base.BankIntermediaryAddress = value; }
        }

        public new string BankRecipientAddress
        {
            get { return base.BankRecipientAddress; }
            set { base.BankRecipientAddress = value; }
        }

        /// <summary>
        /// Exposes the base ApplicationStateID under another name. Unlike the mapped properties, it
        /// does not call CheckLoad.
        /// </summary>
        public Int32 AppStateID
        {
            get
            {
                return base.ApplicationStateID;
            }
            set
            {
                base.ApplicationStateID = value;
            }
        }


        /// <summary>
        /// запись данных о клиенте в контрагента
        /// </summary>
        /// <param name="client">ссылка на клиента</param>
        /// <param name="contactor">путь к контрагенту</param>
        private void SetClientByClient(RHistoricalClient client, RCommonRemittanceContractor contactor)
        {
            // A null client blanks every field this method sets. It never touches Acc or Agent, so
            // the PayerClient setter assigns Agent itself first.
            if (client != null)
            {
                contactor.Denomination = client.FullName;
                contactor.Citizenship = client.Citizenship;
                // A client with ClientId above zero uses GetRClientFullAddress. Otherwise
                // GetFullAddress is used.
                contactor.Address = client.ClientId > 0 ? client.GetRClientFullAddress() : client.GetFullAddress();
                contactor.INN = client.INN;
                // KPP is always empty for a person taken from a client.
                contactor.KPP = string.Empty;
                contactor.Bith = client.BITH;
                contactor.BithPlace = client.BithPlace;
            }
            else
            {
                contactor.Denomination = string.Empty;
                contactor.Citizenship = null;
                contactor.Address = string.Empty;
                contactor.INN = string.Empty;
                contactor.KPP = string.Empty;
                contactor.Bith = null;
                contactor.BithPlace = string.Empty;
            }
        }

        /// <summary>
        /// запись данных о клиенте в контрагента
        /// </summary>
        /// <param name="agree">ссылка на договор</param>
        /// <param name="contactor">путь к контрагенту</param>
        private void SetClientByAgree(RBaseAgree agree, RCommonRemittanceContractor contactor)
        {
            if (agree != null)
            {
                // The owner is tested as ILegal first, so an owner that is both ILegal and RClient
                // is filled as a legal entity. An owner that is neither leaves the contractor
                // unchanged.
                RClient client = agree.Owner as RClient;
                ILegal leg = agree.Owner as ILegal;
                if (leg != null)
                {
                    contactor.Denomination = leg.JuridicalPersonName;
                    // FirstOrDefault returns null when the agreement has no main accounts, and
                    // reading Name then throws. At least one main account is therefore required.
                    contactor.Acc = agree.MainAccounts.FirstOrDefault().Name;
                    contactor.Citizenship = leg.Country;
                    // The legal entity's address is built from its object through address template
                    // 6.
                    contactor.Address = RAddress.GetObjectFullAddressByTemplate(6, leg as RObject);
                    contactor.INN = leg.INN;
                    contactor.KPP = leg.CodeOfRegistration;
                    contactor.Bith = null;
                    contactor.BithPlace = string.Empty;
                }
                else if (client != null)
                {
                    contactor.Denomination = client.FullName;
                    contactor.Acc = agree.MainAccounts.FirstOrDefault().Name;
                    contactor.Citizenship = client.Citizenship;
                    contactor.Address = client.GetFullAddress();
                    contactor.INN = client.INN;
                    contactor.KPP = string.Empty;
                    contactor.Bith = client.BITH;
                    contactor.BithPlace = client.BithPlace;
                    // Only the individual branch sets Agent, to the historical client for the
                    // owner's ID. The legal branch leaves Agent as it was.
                    contactor.Agent = RHistoricalClient.GetHistoricalClient(client.ID);
                }
            }
            else
            {
                // A null agreement blanks every field, including Acc and Agent.
                contactor.Denomination = string.Empty;
                contactor.Acc = string.Empty;
                contactor.Citizenship = null;
                contactor.Address = string.Empty;
                contactor.INN = string.Empty;
                contactor.KPP = string.Empty;
                contactor.Bith = null;
                contactor.BithPlace = string.Empty;
                contactor.Agent = null;
            }
        }

        /// <summary>
        /// запись данных о банке в контрагента
        /// </summary>
        /// <param name="agree">договор</param>
        /// <param name="contactor">необходимый контрагент</param>
        private void SetBankByAgree(RBaseAgree agree, RCommonRemittanceContractor contactor)
        {
            // Always replaces the contractor's Bank with a new RBank(true), so any earlier bank
            // object is dropped, even when agree is null.
            contactor.Bank = new RBank(true);

            if (agree != null)
            {
                // Bank data comes from the bank of the department that created the agreement.
                IBank bank = agree.CreateDepartment.Bank;
                contactor.Bank.BIK = bank.BIK;
                contactor.Bank.Name = bank.Name;
                contactor.Bank.LoroAccount = bank.LoroAccount;
                contactor.Bank.SWIFT = bank.SWIFT;
                // Cast with as, so a country that is not an RCountry is stored as null.
                contactor.Bank.Country = bank.Country as RCountry;
                contactor.Bank.Addresses.Clear();
                foreach (IAddress iadr in bank.Addresses)
                {
                    // Each address is cast directly to RAddress. Any other IAddress implementation
                    // throws InvalidCastException.
                    RAddress adr = (RAddress)iadr;
                    contactor.Bank.Addresses.Add(adr);
                }
            }
            else
            {
                contactor.Bank.BIK = string.Empty;
                contactor.Bank.Name = string.Empty;
                contactor.Bank.LoroAccount = string.Empty;
                contactor.Bank.SWIFT = string.Empty;
                contactor.Bank.Country = null;
                contactor.Bank.Addresses.Clear();
            }
        }
        #endregion
        #region attribute
        public RCommonRemittanceContractor Payer
        {
            get
            {
                CheckLoad();
                if (m_Payer == null)
                {
                    // StdGet supplies the object. It is then overlaid with the flat BankPayer*
                    // fields, DebitAccount, PayerFIO and PayerAddress. Fields not listed here,
                    // such as INN, KPP and the bank BIK, keep what StdGet returned.
                    m_Payer = (RCommonRemittanceContractor)StdGet(m_Payer, "Payer");

                    m_Payer.Bank.Name = BankPayerName;
                    m_Payer.Bank.LoroAccount = BankPayerLoroAccount;
                    m_Payer.Bank.SWIFT = BankPayerSWIFT;
                    m_Payer.Bank.Country = BankPayerCountry;
                    m_Payer.Acc = DebitAccount;
                    m_Payer.Denomination = PayerFIO;
                    m_Payer.Address = this.PayerAddress;
                }
                return m_Payer;
            }
            set
            {
                // Assigning replaces the contractor as given, with no overlay from the flat
                // fields.
                m_Payer = value;
                NotifyPropertyChanged("Payer");
            }
        }

        private RHistoricalClient PayerClient
        {
            get
            {
                // Reading this builds Payer first if needed. The cast gives null if Agent is not
                // an RHistoricalClient.
                return Payer.Agent as RHistoricalClient;
            }
            set
            {
                // Agent is set here because SetClientByClient copies only name, citizenship,
                // address, INN, KPP and birth data.
                Payer.Agent = value;
                SetClientByClient(value, Payer);
                RaisePropertyChanged(() => PayerClient);
            }
        }

        private RBaseAgree PayerAgree
        {
            get
            {
                CheckLoad();
                if (m_PayerAgree == null)
                {
                    // Looked up only for an ID above zero. A null or 0 PayerAgreeID leaves this
                    // null.
                    if (PayerAgreeID != null && PayerAgreeID > 0)
                    {
                        m_PayerAgree = RBusinessObjectFactory.Current.GetObject(PayerAgreeID, typeof(RBaseAgree)) as RBaseAgree;
                    }
                }
                return m_PayerAgree;
            }
            set
            {
                m_PayerAgree = value;
                // Order matters. The ID (0 for null) and the payer bank department are stored,
                // then the change is raised. Next m_Payer is cleared so the following Payer read
                // builds a fresh contractor, which the two Set calls then fill from the
                // agreement's owner and bank.
                PayerAgreeID = m_PayerAgree != null ? m_PayerAgree.ID : 0;
                // Setting PayerBankDepartment also writes BankPayerID, or 0 when there is no
                // agreement.
                PayerBankDepartment = m_PayerAgree != null ? m_PayerAgree.CreateDepartment.ParentOwner as RDepartment : null;
                RaisePropertyChanged(() => PayerAgree);
                m_Payer = null;
                SetClientByAgree(m_PayerAgree, Payer);
                SetBankByAgree(m_PayerAgree, Payer);
            }
        }

        public RAccount PayerAccount
        {
            get
            {
                CheckLoad();
                if (m_PayerAccount == null)
                {
                    // With both DACC and DebitAccount null, nothing is resolved and null is
                    // returned. The next read then tries again.
                    if (DACC != null || DebitAccount != null)
                    {
                        if (TypeID == 10080)
                        {
                            // For TypeID 10080 no lookup is made. A new blank account owned by a
                            // new blank agreement is used, and PayerAgree is not assigned.
                            m_PayerAccount = new RAccount() { New = true, Owner = new RBaseAgree() { New = true } };
                        }
                        else
                        {
                            // DACC is tried first. The DebitAccount string is used only when DACC
                            // is null or finds nothing.
                            if (DACC != null)
                            {
                                m_PayerAccount = RAccount.GetAccount((decimal)DACC);
                            }

                            if (m_PayerAccount == null)
                            {
                                m_PayerAccount = RAccount.GetAccount(DebitAccount);
                            }
                            // Assigning PayerAgree runs its setter, so reading PayerAccount
                            // rebuilds Payer from the agreement and updates PayerAgreeID and
                            // BankPayerID. If no account is found, PayerAgree becomes null and
                            // Payer is blanked.
                            PayerAgree = m_PayerAccount != null ? m_PayerAccount.Owner as RBaseAgree : null;
                        }
                    }
                }
                return m_PayerAccount;
            }
            set
            {
                // Stores the account ID (null when cleared) and copies the account name into
                // Payer.Acc, building Payer if needed. PayerAgree is not changed here.
                this.DACC = value != null ? (decimal?)value.ID : null;
                Payer.Acc = value != null ? value.Name : string.Empty;
                m_PayerAccount = value;
                RaisePropertyChanged(() => PayerAccount);
            }
        }

        private RDepartment PayerBankDepartment
        {
            get
            {
                CheckLoad();
                if (m_PayerBankDepartment == null)
                {
                    // Resolved only for a BankPayerID above zero.
                    if (BankPayerID != null && BankPayerID > 0)
                    {
                        m_PayerBankDepartment = RBusinessObjectFactory.Current.GetObject(BankPayerID, typeof(RDepartment)) as RDepartment;
                    }
                }
                return m_PayerBankDepartment;
            }
            set
            {
                m_PayerBankDepartment = value;
                // A cleared department writes 0 to BankPayerID, which the getter then treats as no
                // department.
                BankPayerID = m_PayerBankDepartment != null ? m_PayerBankDepartment.ID : 0;
                RaisePropertyChanged(() => PayerBankDepartment);
            }
        }

        public RCommonRemittanceContractor Recipient
        {
            get
            {
                CheckLoad();
                if (m_Recipient == null)
                {
                    // Built the same way as Payer. StdGet supplies the object, and only name,
                    // account, address and the bank's name, loro account, SWIFT and country are
                    // overlaid from the flat Recipient* fields.
                    m_Recipient = (RCommonRemittanceContractor)StdGet(m_Recipient, "Recipient");
                    m_Recipient.Denomination = RecipientFIO;
                    m_Recipient.Acc = CreditAccount;
                    m_Recipient.Address = RecipientAddress;
                    m_Recipient.Bank.Name = BankRecipientName;
                    m_Recipient.Bank.LoroAccount = BankRecipientLoroAccount;
                    m_Recipient.Bank.SWIFT = BankRecipientSWIFT;
                    m_Recipient.Bank.Country = BankRecipientCountry;

                }
                return m_Recipient;
            }
            set
            {
                // Assigning replaces the contractor without overlay, and PrepareToSave later
                // writes its fields back.
                m_Recipient = value;
                NotifyPropertyChanged("Recipient");
            }
        }

        #endregion
        #region virts methods
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // PrepareToSave must run before the base save, because the save procedure writes the
            // flat fields, not the contractor objects.
            PrepareToSave();
            base.VirtSave(pConnection);

        }

        /// <summary>
        /// Adds nothing to the base load. The Payer, Recipient and Intermediary objects are rebuilt
        /// from the flat fields on their next read only while their caches are null.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            base.VirtLoad(pConnection);
        }

        #endregion

        #region Методы

        /// <summary>
        /// Passes this object to SavedPropColl.SetDinProp. Nothing in this class calls it.
        /// </summary>
        public void ReloadAfterSave()
        {
            SavedPropColl.SetDinProp(this);
        }

        /// <summary>
        /// Copies the Payer, Recipient and Intermediary contractor objects back into the flat
        /// remittance fields that the save procedure writes. Reading Payer, Recipient or
        /// Intermediary here builds them from the flat fields if they were never touched, so an
        /// unedited transfer round-trips its stored values. PayerAgreeID is taken from the payer
        /// account's owner only when DACC or DebitAccount resolve to an account (or TypeID is
        /// 10080, which yields a new blank account).
        /// </summary>
        private void PrepareToSave()
        {
            // Payer's name, tax codes and account are written before PayerAccount is read below,
            // since that read can replace the Payer object.
            PayerFIO = Payer.Denomination;
            PayerINN = Payer.INN;
            PayerKPP = Payer.KPP;
            DebitAccount = Payer.Acc;
            // The current contractor and its bank are captured before reading PayerAccount. That
            // read may run the PayerAgree setter, which builds a new Payer from the agreement.
            // m_Payer is then pointed back at the captured contractor, so edits made to it are
            // what get saved.
            RBank intBank = Payer.Bank;
            RCommonRemittanceContractor payer = Payer;
            RAccount payerAccount = PayerAccount;
            m_Payer = payer;
            // PayerAgreeID is overwritten with the account owner's ID. The owner must implement
            // IBDObjectReference, or the cast throws.
            if (payerAccount != null && payerAccount.Owner != null)
            {
                PayerAgreeID = ((IBDObjectReference)payerAccount.Owner).ID;
            }
            PayerAddress = Payer.Address;
            PayerCountry = Payer.Citizenship;
            // Puts the captured bank back on the restored contractor before the bank fields are
            // copied out.
            Payer.Bank = intBank;
            BankPayerBIC = Payer.Bank.BIK;
            BankPayerName = Payer.Bank.Name;
            BankPayerLoroAccount = Payer.Bank.LoroAccount;
            BankPayerSWIFT = Payer.Bank.SWIFT;
            BankPayerCountry = Payer.Bank.Country;
            // Payer.Bank.BankJurAddress must not be null here, because ToString is called on it
            // directly.
            BankPayerAddress = Payer.Bank.BankJurAddress.ToString();

            // Reading Recipient builds it from the flat fields if it was never touched, so those
            // values are written back unchanged.
            RecipientFIO = Recipient.Denomination;
            CreditAccount = Recipient.Acc;
            RecipientAddress = Recipient.Address;
            BankRecipientName = Recipient.Bank.Name;
            BankRecipientLoroAccount = Recipient.Bank.LoroAccount;
            BankRecipientSWIFT = Recipient.Bank.SWIFT;
            BankRecipientCountry = Recipient.Bank.Country;

            // Only the intermediary bank's name, loro account and SWIFT are written back. Its ID,
            // country and address fields are not set here.
            BankIntermediaryName = Intermediary.Bank.Name;
            BankRecipientLoroAccountInBankIntermediary = Intermediary.Bank.LoroAccount;
            BankIntermediarySWIFT = Intermediary.Bank.SWIFT;
        }

        #endregion
    }
}
