using System;
using System.Collections.Generic;
using QUARATOR.Business.Address;
using QUARATOR.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Data;
using QUARATOR.Business.Money;
using System.Data;
using QUARATOR.Business.Payment;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Business.PaymentTemplate
{
    /// <summary>
    /// Базовый класс для шаблонов банка: лицевых и дебетовых, для юр и физ.лиц
    /// </summary>
    [RLoadProcedure("PAY_TEMPLATE.Template_GetN54_CRS", AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nHPID", "p_nHPID", "ID", LoadOraType = DbParameterType.Id
        , SavedOraType = DbParameterType.Id, LoadDirection = ParameterDirection.Input, SavedDirection = ParameterDirection.InputOutput),
    RSavedProcedure("PAY_TEMPLATE.Template_SaveN54", CallLoad = false),
    RDeleteProcedure("PAY_TEMPLATE.Delete_N54", AutoAddErrorParam = false)]
    [RSavedClassProperty("n54name", "p_sNAME", "Name"), 
     RSavedClassProperty("n54stat", "p_nSTAT", "ApplicationStateID")
    , RSavedClassProperty("", "p_nNew", "New",
        SavedOraType = DbParameterType.Id, SavedDirection = ParameterDirection.Input)]
    public abstract class RBasePaymentTemplate : RBusinessObject, IBasePaymentTemplate
    {
        private RSum objSum;


        private IObject objOwner;

        /// <summary>
        /// Направление (0-по распоряжению на зачисление, 1-по распоряжению на списание)
        /// </summary>
        private decimal? nDIRT;
        /// <summary>
        /// Тип получателя (0-физ.лицо, 1-юр.лицо, 2-внутрибанковский плательщик)
        /// </summary>
        private decimal? nCTYP;
        /// <summary>
        /// Назначение платежа
        /// </summary>
        private string sDESC;
        /// <summary>
        /// Очередность платежа
        /// </summary>
        private string sPTYP;
        /// <summary>
        /// Признак расчетного документа включения в Реестр
        /// </summary>
        private string sPC39;

        /// <summary>
        /// Код вида операции
        /// </summary>
        private decimal? nVOPC;

        /// <summary>
        /// Назначение платежа в кавычках (краткая символьная информация о платеже)
        /// </summary>
        private string sNTOC;

        /// <summary>
        /// вид издержек(от кого)
        /// </summary>
        private RemittanceCharges objRemittanceCharges;

        /// <summary>
        /// ИД филиала-источника шаблона
        /// </summary> 
        private decimal? nOWID;

        /// <summary>
        /// Филиал-источник шаблона
        /// </summary>
        private IDepartment objDepartment;

        /// <summary>
        /// Филиал, ответственный за ведение клиентского счёта.
        /// Указывается только для корпоративных документов.
        /// </summary>
        private IDepartment objRecipientBankDepartment;

        /// <summary>
        /// ИД платежного шаблона, по которому был создан документ
        /// </summary>
        private decimal? nTEMP;
        private RTypicalLegalPaymentTemplate objTemplate;
        private decimal? nPTID;
        /// <summary>
        /// Банковские детали отправителя. Состоят из: Название банка, Лоро счет в счет банка, Бик банка
        /// </summary>
        private string sADPR;
        /// <summary>
        /// Текст назначения платежа
        /// </summary>
        private string sDESP;
        /// <summary>
        /// ИД счета карточки получателя
        /// </summary>
        private decimal? nCAID;
        /// <summary>
        /// номер счета
        /// </summary>
        private string sCACN;

        /// <summary>
        /// сокращённое название получателя
        /// </summary>
        private string sCNAM;

        /// <summary>
        /// способ перевода
        /// </summary>
        private RemittanceTransferType objTransferType;
        /// <summary>
        /// Страна научного обитания получателя
        /// </summary>
        private ICountry objRecipientCountry;
        /// <summary>
        /// Адрес научного обитания получателя
        /// </summary>
        private string sCADR;
        /// <summary>
        /// КПП получателя
        /// </summary>
        private string sCKPP;
        /// <summary>
        /// ИНН получателя
        /// </summary>
        private string sCINN;

        /// <summary>
        /// Контрагент-получатель
        /// </summary>
        private decimal? nHTID;
        /// <summary>
        /// Название банка получателя
        /// </summary>
        private string sCBNK;
        /// <summary>
        /// Лоро счет банка получателя
        /// </summary>
        private string sCBKA;
        /// <summary>
        /// БИК банка получателя
        /// </summary>
        private string sCBIK;
        /// <summary>
        /// SWIFT банка получателя
        /// </summary>
        private string sCSWT;
        /// <summary>
        /// Страна банка получателя
        /// </summary>
        private RCountry objBankRecipientCountry;
        /// <summary>
        /// Адрес банка получателя
        /// </summary>
        private string sCBAD;
        /// <summary>
        /// ID подразделения банка получателя
        /// </summary>
        private decimal? nCBID;
        /// <summary>
        /// Название банка-посредника
        /// </summary>
        private string sPBNK;
        /// <summary>
        /// Лоро счет банка получателя в банке-посреднике
        /// </summary>
        private string sPACC;
        /// <summary>
        /// SWIFT банка-посредника
        /// </summary>
        private string sPSWT;
        /// <summary>
        /// Адрес банка-посредника
        /// </summary>
        private string sPBAD;
        /// <summary>
        /// ID подразделения банка-посредника
        /// </summary>
        private decimal? nPBID;
        /// <summary>
        /// Код ограна-источника появившегося платежа
        /// </summary>
        private AppearanceSourceType objSourceType;
        /// <summary>
        /// Идентификатор входящего внешнего платежа (ИД соотв. записи в таблице N37)
        /// </summary>
        private decimal? nFRID;

        /// <summary>
        /// Получатель
        /// </summary>
        private RHistoricalClient objClient;

        /// <summary>
        /// Дата создания
        /// </summary>
        private DateTime? dtREGD;

        private decimal? nCLID;
        private long? nCLTP;
        private decimal? nCURC;
        private decimal? nSUMM;
        private ICurrency currency;




        public RBasePaymentTemplate(decimal id)
            : base(id)
        {

        }
        /// <summary>
        /// The parameterless constructor creates a template that is not new.
        /// </summary>
        public RBasePaymentTemplate() : base(false) { }
        public RBasePaymentTemplate(bool bNew) : base(bNew) { }
        public RBasePaymentTemplate(RObject owner)
            : base(true)
        {
            // This constructor creates a new template and binds it to the owner straight away, so
            // the owner ID and type are set before the first save.
            Owner = owner;
        }
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Every template of this hierarchy is tagged with the bank payment template type,
            // whichever constructor was used.
            SetTypeID(RObjectStandardTypes.PaymentTemplate);
        }

        /// <summary>
        /// Валюта
        /// </summary>
        public ICurrency Currency
        {
            get
            {
                CheckLoad();
                // The resolved currency is cached; when there is no code it falls back to
                // RCurrency.Empty instead of null, so Amount can always read CRCF.
                if (currency == null)
                    if (CURC != null)
                        currency = RCurrencyCollection.CurrencyServicingCollection.Find(CURC.Value);
                    else currency = RCurrency.Empty;

                return currency;
            }
            set
            {
                currency = value;
                // A currency with ID 0 is treated the same as no currency and is saved as a null
                // code.
                if (currency == null || currency.ID == 0)
                    CURC = null;
                else CURC = currency.ID;
                RaisePropertyChanged("Currency");
            }
        }

        /// <summary>
        /// Сумма
        /// </summary>
        public decimal? Amount
        {
            get
            {
                CheckLoad();
                // SUMM is stored in the base unit and multiplied by the currency factor for
                // display; for example SUMM 12.5 with CRCF 100 gives Amount 1250. A null SUMM
                // gives a null Amount.
                return SUMM * Currency.CRCF;
            }
            set
            {
                // This is the reverse of the getter: Amount 1250 with CRCF 100 stores SUMM 12.5.
                // Set Currency before Amount, because the factor is read from the current currency
                // and changing the currency afterwards does not rescale SUMM.
                SUMM = value / Currency.CRCF;
                RaisePropertyChanged("Amount");
            }
        }


        /// <summary>
        /// Валюта перевода
        /// </summary>
        [RSavedProperty("n54curc", "p_nCurc")]
        protected decimal? CURC
        {
            get { CheckLoad(); return nCURC; }
            set
            {
                nCURC = value;
                RaisePropertyChanged("CURC");
            }
        }

        /// <summary>
        /// Сумма перевода
        /// </summary>
        [RSavedProperty("n54summ", "p_nSumm")]
        protected decimal? SUMM
        {
            get { CheckLoad(); return nSUMM; }
            set
            {
                nSUMM = value;
                RaisePropertyChanged("SUMM");
            }
        }

        /// <summary>
        /// Owner
        /// </summary>
        /// <value></value>
        public IObject Owner
        {
            get
            {
                CheckLoad();
                // The owner is resolved lazily from the stored ID and type, and both must be set,
                // since .Value is read without a check.
                if (objOwner == null)
                {
                    try
                    {
                        objOwner = RBusinessObjectFactory.Current.GetObject(OwnerID.Value, OwnerTypeID.Value);
                    }
                    catch (RDBNotFoundException)
                    {
                        // When the owner record cannot be found, a bare placeholder object that
                        // keeps only the ID and type is used, so the getter does not throw.
                        var owner = new RObject(true);
                        owner.ID = OwnerID.Value;
                        owner.TypeID = OwnerTypeID.Value;
                        objOwner = owner;
                    }
                }
                return objOwner;
            }
            set
            {
                // A null owner throws here, because ID and TypeID are read from it right away.
                objOwner = value;
                OwnerID = objOwner.ID;
                OwnerTypeID = objOwner.TypeID;
                NotifyPropertyChanged("Owner");
            }
        }
        /// <summary>
        /// OwnerID
        /// </summary>
        [RSavedProperty("n54clid", "p_nClid")]
        protected decimal? OwnerID
        {
            // Unlike the other mapped properties, OwnerID and OwnerTypeID do not call CheckLoad
            // and raise no notifications.
            get { return nCLID; }
            set { nCLID = value; }
        }

        /// <summary>
        /// OwnerTypeID
        /// </summary>
        [RSavedProperty("n54cltp", "p_nCltp")]
        protected long? OwnerTypeID
        {
            get { return nCLTP; }
            set { nCLTP = value; }
        }

        /// <summary>
        /// Признак "по распоряжению на зачисление / списание"
        /// </summary>
        [RSavedProperty("n54dirt", "p_nDirt")]
        protected virtual decimal? DIRT
        {
            get { CheckLoad(); return nDIRT; }
            set { nDIRT = value; NotifyPropertyChanged("DIRT"); }
        }

        /// <summary>
        /// По распоряжению на зачисление / списание
        /// </summary>
        public virtual IStandardCollectionItem Direction
        {
            get
            {
                CheckLoad();
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CollectionOfPayerType)
                    .FindByID(Convert.ToInt32(nDIRT));
            }
            set
            {
                if (value != null)
                    DIRT = value.ID;
                else
                    DIRT = null;
                NotifyPropertyChanged("Direction");
            }
        }


        /// <summary>
        /// Тип получателя
        /// </summary>
        [RSavedProperty("n54ctyp", "p_nCtyp")]
        protected virtual decimal? CTYP
        {
            get { CheckLoad(); return nCTYP; }
            set { nCTYP = value; NotifyPropertyChanged("CTYP"); }
        }

        /// <summary>
        /// Тип получателя, сохраняемый в 54 таблице
        /// </summary>
        /// <para>Физическое лицо - 0</para><para>Юридическое лицо - 1</para><para>Внутрибанковский плательщик - 2</para>
        public virtual IStandardCollectionItem RecipientType
        {
            get
            {
                CheckLoad();
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PaymentTemplateRecipientTypes)
                    .FindByID(Convert.ToInt32(nCTYP));
            }
            set
            {
                if (value != null)
                    CTYP = value.ID;
                else
                    CTYP = null;
                NotifyPropertyChanged("RecipientType");
            }
        }
        /// <summary>
        /// Назначение платежа
        /// </summary>
        [RSavedProperty("n54desc", "p_sDesc")]
        public string Description
        {
            get
            {
                CheckLoad();
                // Empty strings are normalized in place, so these getters never return null; a
                // null set through the setter reads back as an empty string.
                if (string.IsNullOrEmpty(sDESC))
                    sDESC = string.Empty;
                return sDESC;
            }
            set
            {
                sDESC = value;
                NotifyPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Очередность платежа
        /// </summary>
        [RSavedProperty("n54ptyp", "p_sPtyp")]
        protected virtual string PTYP
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sPTYP)) sPTYP = string.Empty; return sPTYP; }
            set { sPTYP = value; NotifyPropertyChanged("PTYP"); }
        }

        /// <summary>
        /// Признак расчетного документа включения в Реестр
        /// </summary>
        /// <value>1 - если документ в Реестре, иначе - 0.</value>
        [RSavedProperty("n54pc39", "p_sPc39")]
        public string PC39
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sPC39)) sPC39 = string.Empty; return sPC39; }
            set { sPC39 = value; NotifyPropertyChanged("PC39"); }
        }

        /// <summary>
        /// Код вида операции(ВО)
        /// 01 – в расчете участвуют только корреспонденты Банка России. Банк России является ни Дебетуемым, ни Кредитуемым учреждением;
        ///  51 – дебетуемым учреждением является Банк России, кредитуемым - головное учреждение Банка России по месту нахождения Плательщика;
        ///  52 – дебетуемым учреждением является Банк России, кредитуемым - подразделение Банка России по месту нахождения Плательщика;
        ///  53 – дебетуемым учреждением является Банк России, кредитуемым - кредитное учреждение - корреспондент Банка России;        
        ///  54 – дебетуемым учреждением является Банк России, кредитуемым - кредитное учреждение - не корреспондент Банка России, обслуживаемое Банком России;
        ///  55 – дебетуемым учреждением является Банк России, кредитуемым - кредитное учреждение - не корреспондент Банка России, открывший корсчет в ГУ Банка России по месту своего нахождения;
        ///  56 – дебетуемым учреждением является Банк России, кредитуемым - учреждение Банка России (филиал по месту нахождения Получателя);
        ///  57 - дебетуемым учреждением является Банк России, кредитуемым − кредитное учреждение - не корреспондент Банка России, открывший корсчет в ГУ Банка России по месту нахождения своего филиала;
        ///  58 – дебетуемым учреждением является Банк России, кредитуемым - расчетная небанковская кредитная организация;
        ///  59 – дебетуемым учреждением является Банк России, кредитуемым - небанковская кредитная организация (не расчетная);
        ///  60 – дебетуемым учреждением является Банк России, кредитуемым - кредитное учреждение;
        ///  64 – дебетуемым учреждением является Банк России, кредитуемым - учреждение уголовно-исполнительной системы Российской Федерации;
        ///  68 – дебетуемым учреждением является Банк России, кредитуемым - юридическое лицо, не являющееся кредитным учреждением и органом федерального органа исполнительной власти, осуществляющим функции по контролю и надзору за финансовыми рынками в Российской Федерации, расчетным нерезидентам;
        ///  69 – дебетуемым учреждением является Банк России, кредитуемым - кредитное учреждение, имеющее корреспондентские отношения с кредитным учреждением - нерезидентом;
        ///  70 – дебетуемым учреждением является Банк России, кредитуемым - кредитное учреждение, не имеющее корреспондентских отношений с кредитным учреждением - нерезидентом, у которого корреспондентские отношения с кредитным учреждением - нерезидентом имеются у головного офиса;                                                     
        ///  71 – дебетуемым учреждением является Банк России, кредитуемым - юридическое лицо, не являющееся кредитным учреждением и органом федерального органа исполнительной власти, осуществляющим функции по контролю и надзору за финансовыми рынками в Российской Федерации, не имеющее корреспондентских отношений с кредитным учреждением-нерезидентом.
        /// </summary>
        [RSavedProperty("n54vopc", "p_nVopc")]
        protected decimal? VOPC
        {
            get { CheckLoad(); return nVOPC; }
            set { nVOPC = value; NotifyPropertyChanged("VOPC"); }
        }

        /// <summary>
        /// Назначение платежа в кавычках (краткая символьная информация о платеже)
        /// </summary>
        [RSavedProperty("n54ntoc", "p_sNtoc")]
        protected string NTOC
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sNTOC)) sNTOC = string.Empty; return sNTOC; }
            set { sNTOC = value; NotifyPropertyChanged("NTOC"); }
        }

        /// <summary>
        /// Код указания банку (OUR – комиссия списывается с отправителя; BEN – комиссия списывается получателя; SHA – комиссия списывается с обоих участников платежа)
        /// </summary>
        [RSavedProperty("n54iool", "p_sIool")]
        protected string IOOL
        {
            get
            {  
                // The charges code is worked out from Charges on every read and is not stored on
                // its own; any value other than Payer or Recipient is written as "SHA".
                if (Charges == RemittanceCharges.Payer)
                    return "OUR";
                if (Charges == RemittanceCharges.Recipient)
                    return "BEN";
                return "SHA";
            }
            set
            {
                // Matching ignores case, and any unrecognised code becomes Together (SHA); a null
                // value throws at ToUpper.
                if (value.ToUpper() == "OUR")
                    Charges = RemittanceCharges.Payer;
                else if (value.ToUpper() == "BEN")
                    Charges = RemittanceCharges.Recipient;
                else
                    Charges = RemittanceCharges.Together;
            }
        }



        /// <summary>
        /// Вид издержек (от кого), здесь вместо кодировки шифр таблицу используем кодировку уже юзаемую платежом
        /// </summary>
        public RemittanceCharges Charges
        {
            get { CheckLoad(); return objRemittanceCharges; }
            set { objRemittanceCharges = value; NotifyPropertyChanged("Charges"); }
        }


        /// <summary>
        /// ИД филиала назначения. Для документов, инициируемых клиентом - это филиал исходящего документа.
        /// Для документов, инициируемых сотрудником банка - это филиал приходяшего документа.
        /// </summary>
        [RSavedProperty("n54owid", "p_nOwid")]
        protected virtual decimal? DepartmentID
        {
            get { CheckLoad(); return nOWID; }
            set
            {
                nOWID = value;
                NotifyPropertyChanged("DepartmentID");
            }
        }


        /// <summary>
        /// Отделение банка (филиал) №
        /// Для документов, инициируемых клиентом, - это филиал исходящего документа.
        /// Для документов, инициируемых сотрудником банка, – это филиал приходяшего документа.
        /// </summary>
        public IDepartment Department
        {
            get
            {
                // Department does not call CheckLoad itself, but reading DepartmentID does, so the
                // ID is loaded first.
                if (null == objDepartment)
                {
                    if (DepartmentID != null)
                        objDepartment = RBusinessObjectFactory.Current.GetObject(DepartmentID, typeof(IDepartment)) as IDepartment;
                }

                return objDepartment;
            }

            set
            {
                objDepartment = value;
                if (objDepartment != null)
                    DepartmentID = objDepartment.ID;
                else 
                    DepartmentID = null;
                NotifyPropertyChanged("Department");
            }
        }

        /// <summary>
        /// ИД шаблона платежа
        /// </summary>
        [RSavedProperty("n54temp", "p_nTemp")]
        protected decimal? TEMP
        {
            get { CheckLoad(); return nTEMP; }
            set { nTEMP = value; NotifyPropertyChanged("TEMP"); }
        }

        /// <summary>
        /// Шаблон документа
        /// </summary>
        public RTypicalLegalPaymentTemplate PaymentTemplate
        {
            get
            {
                if (null == objTemplate)
                {
                    if (TEMP != null)
                        objTemplate = RBusinessObjectFactory.Current.GetObject(TEMP.Value, typeof(RTypicalLegalPaymentTemplate)) as RTypicalLegalPaymentTemplate;
                }
                return objTemplate;
            }
            set
            {
                objTemplate = value;

                // The backing field is set directly, so TEMP's notification is not raised, and a
                // template with no ID links nothing useful.
                nTEMP = (objTemplate == null) ? (decimal?)null : objTemplate.ID;
                NotifyPropertyChanged("PaymentTemplate");
            }
        }

        /// <summary>
        /// Вид перевода
        /// </summary>
        [RSavedProperty("n54ptid", "p_nPtid")]
        protected decimal? PTID
        {
            get { CheckLoad(); return nPTID; }
            set { nPTID = value; NotifyPropertyChanged("PTID"); }
        }


        /// <summary>
        /// Вид операции Вид перевода
        /// </summary>
        public IStandardCollectionItem KindOfPaymentItem
        {
            get
            {
                CheckLoad();
                IStandardCollectionItem result = null;
                // Null is returned when no kind is set, unlike Direction and RecipientType, which
                // look up item 0.
                if (nPTID.HasValue)
                    result = RLegalPaymentCollectionPull.GetTypicalKindOfPaymentList().FindByID(Convert.ToInt32(nPTID));

                return result;
            }
            set
            {
                if (value == null)
                    nPTID = null;
                else
                    nPTID = Convert.ToDecimal(value.ID);

                NotifyPropertyChanged("KindOfPaymentItem");
            }
        }


        /// <summary>
        /// Банковские детали отправителя. Состоят из: Название банка, Лоро счет в счет банка, Бик банка
        /// </summary>
        [RSavedProperty("n54adpr", "p_sAdpr")]
        protected virtual string ADPR
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sADPR)) sADPR = string.Empty; return sADPR; }

            set
            {
                sADPR = value;
                NotifyPropertyChanged("ADPR");
            }
        }

        /// <summary>
        /// Текст назначения платежа
        /// </summary>
        [RSavedProperty("n54desp", "p_sDesp")]
        public virtual string DESP
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sDESP)) sDESP = string.Empty; return sDESP; }

            set
            {
                sDESP = value;
                NotifyPropertyChanged("DESP");
            }
        }
        /// <summary>
        /// ИД счета карточки получателя
        /// </summary>
        [RSavedProperty("n54caid", "p_nCaid")]
        public virtual decimal? RecipientID
        {
            get { CheckLoad(); return nCAID; }
            set { nCAID = value; NotifyPropertyChanged("RecipientID"); }
        }
        /// <summary>
        /// номер счета
        /// </summary>
        [RSavedProperty("n54cacn", "p_sCacn")]
        public string RecipientAccount
        {
            get
            {

                CheckLoad(); if (string.IsNullOrEmpty(sCACN)) sCACN = string.Empty;
                return sCACN;
            }
            set { sCACN = value; NotifyPropertyChanged("RecipientAccount"); }
        }
        /// <summary>
        /// сокращённое название получателя
        /// </summary>
        [RSavedProperty("n54cnam", "p_sCnam")]
        public string RecipientName
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sCNAM)) sCNAM = string.Empty; return sCNAM; }
            set { sCNAM = value; NotifyPropertyChanged("RecipientName"); }
        }

        /// <summary>
        /// способ перевода (0 - почтовым переводом, 1 - телеграфным переводом,
        /// 1 - Preliminary Electronic Payment. Id равный 1 по сути отвечает за Reversal
        /// 2 - Advice Electronic Payment, 4 - Virtual Account Payment
        /// )
        /// </summary>
        [RSavedProperty("n54canl", "p_nCanl")]
        protected int CANL
        {
            // The transfer type is stored as its integer value.
            get { return (int)TransferType; }

            // Values of 0 or less from storage are read as type 1, so a missing or zero code never
            // produces a zero transfer type.
            set { TransferType = (RemittanceTransferType)(value <= 0 ? 1 : value); }
        }

        public RemittanceTransferType TransferType
        {
            get
            {
                return objTransferType;
            }
            set
            {
                objTransferType = value; NotifyPropertyChanged("TransferType");
            }
        }

        /// <summary>
        /// Cтрана резиденства получателя
        /// </summary>
        [RSavedProperty("n54cccn", "p_nCccn", "ID")]
        public ICountry RecipientCountry
        {
            get
            {
                CheckLoad();
                if (null == objRecipientCountry)
                    objRecipientCountry = (ICountry)StdGet(objRecipientCountry, "RecipientCountry");
                return objRecipientCountry;
            }
            set { objRecipientCountry = value; NotifyPropertyChanged("RecipientCountry"); }
        }


        /// <summary>
        /// Адрес резиденства получателя
        /// </summary>
        [RSavedProperty("n54cadr", "p_sCadr")]
        public string RecipientAddress
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sCADR)) sCADR = string.Empty; return sCADR; }
            set { sCADR = value; NotifyPropertyChanged("RecipientAddress"); }
        }


        /// <summary>
        /// КПП получателя
        /// </summary>
        [RSavedProperty("n54ckpp", "p_sCkpp")]
        public string RecipientKPP
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sCKPP)) sCKPP = string.Empty; return sCKPP; }
            set { sCKPP = value; NotifyPropertyChanged("RecipientKPP"); }
        }
        /// <summary>
        /// ИНН получателя
        /// </summary>
        [RSavedProperty("n54cinn", "p_sCinn")]
        public string RecipientINN
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sCINN)) sCINN = string.Empty; return sCINN; }
            set { sCINN = value; NotifyPropertyChanged("RecipientINN"); }
        }
        /// <summary>
        /// ИД контрагента получателя
        /// </summary>
        [RSavedProperty("n54htid", "p_nHtid")]
        protected virtual decimal? HTID
        {
            get { CheckLoad(); return nHTID; }

            // Changing the counterparty ID drops the cached client, so the next read of
            // RecipientClient reloads it for the new ID.
            set { nHTID = value; objClient = null; NotifyPropertyChanged("HTID"); NotifyPropertyChanged("RecipientClient"); }
        }

        /// <summary>
        /// Контрагент получателя
        /// </summary>
        public RHistoricalClient RecipientClient
        {
            get
            {
                CheckLoad();
                if (null == objClient)
                {
                    // With no counterparty ID, an empty new counterparty is created and cached, so
                    // RecipientClient is never null; VirtSave later decides from its name whether
                    // to store it or drop it.
                    if (nHTID != null)
                    {

                        objClient = RBusinessObjectFactory.Current.GetObject(nHTID.Value,
                        typeof(RHistoricalClient)) as RHistoricalClient;
                    }
                    else
                    {

                        objClient = new RHistoricalClient();
                        objClient.Create();
                    }
                }

                return objClient;
            }
            set
            {
                objClient = value;

                // The backing field is set directly, so HTID's notification is not raised; a new
                // client that has not been saved yet stores its current ID.
                nHTID = (objClient == null) ? (decimal?)null : objClient.ID;
                NotifyPropertyChanged("RecipientClient");
            }
        }

        /// <summary>
        /// Название банка получателя
        /// </summary>
        [RSavedProperty("n54cbnk", "p_sCbnk")]
        protected string BankRecipientName
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sCBNK)) sCBNK = string.Empty; return sCBNK; }
            set { sCBNK = value; NotifyPropertyChanged("BankRecipientName"); }
        }

        /// <summary>
        /// Лоро счет банка получателя
        /// </summary>
        [RSavedProperty("n54cbka", "p_sCbka")]
        protected string BankRecipientLoroAccount
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sCBKA)) sCBKA = string.Empty; return sCBKA; }
            set { sCBKA = value; NotifyPropertyChanged("BankRecipientLoroAccount"); }
        }
        /// <summary>
        /// БИК банка получателя
        /// </summary>
        [RSavedProperty("n54cbik", "p_sCbik")]
        protected string BankRecipientBIC
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sCBIK)) sCBIK = string.Empty; return sCBIK; }
            set { sCBIK = value; NotifyPropertyChanged("BankRecipientBIC"); }
        }
        /// <summary>
        /// SWIFT банка получателя
        /// </summary>
        [RSavedProperty("n54cswt", "p_sCswt")]
        protected string BankRecipientSWIFT
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sCSWT)) sCSWT = string.Empty; return sCSWT; }
            set { sCSWT = value; NotifyPropertyChanged("BankRecipientSWIFT"); }
        }

        /// <summary>
        /// Страна резиденства банка получателя
        /// </summary>
        [RSavedProperty("n54ccnt", "p_nCcnt", "ID")]
        protected virtual RCountry BankRecipientCountry
        {
            get
            {
                CheckLoad();
                if (null == objBankRecipientCountry)
                    objBankRecipientCountry = (RCountry)StdGet(objBankRecipientCountry, "BankRecipientCountry");
                return objBankRecipientCountry;
            }

            set { objBankRecipientCountry = value; NotifyPropertyChanged("BankRecipientCountry"); }
        }
        /// <summary>
        /// Адрес резиденства банка получателя
        /// </summary>
        [RSavedProperty("n54cbad", "p_sCbad")]
        protected virtual string BankRecipientAddress
        {

            get { CheckLoad(); if (string.IsNullOrEmpty(sCBAD)) sCBAD = string.Empty; return sCBAD; }
            set { sCBAD = value; NotifyPropertyChanged("BankRecipientAddress"); }
        }

        /// <summary>
        /// Подразделение банка получателя
        /// </summary>
        [RSavedProperty("n54cbid", "p_nCbid")]
        protected virtual decimal? RecipientBankDepartmentID
        {
            get { CheckLoad(); return nCBID; }
            set { nCBID = value; NotifyPropertyChanged("RecipientBankDepartmentID"); }
        }

        /// <summary>
        /// Филиал, ответственный за ведение клиентского счета. 
        /// Указывается только для корпоративных документов.
        /// </summary>
        public IDepartment RecipientBankDepartment
        {
            get
            {
                if (null == objRecipientBankDepartment)
                {
                    if (RecipientBankDepartmentID != null)
                        objRecipientBankDepartment = RBusinessObjectFactory.Current.GetObject(RecipientBankDepartmentID, typeof(IDepartment)) as IDepartment;
                }

                return objRecipientBankDepartment;
            }

            set
            {
                objRecipientBankDepartment = value;
                if (objRecipientBankDepartment != null)
                    RecipientBankDepartmentID = objRecipientBankDepartment.ID;
                else
                    RecipientBankDepartmentID = null;
                NotifyPropertyChanged("RecipientBankDepartment");
            }
        }

        /// <summary>
        /// Название банка-посредника
        /// </summary>
        [RSavedProperty("n54pbnk", "p_sPbnk")]
        protected virtual string BankIntermediaryName
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sPBNK)) sPBNK = string.Empty; return sPBNK; }
            set { sPBNK = value; NotifyPropertyChanged("BankIntermediaryName"); }
        }

        /// <summary>
        /// Лоро счет банка получателя в банке-посреднике
        /// </summary>
        [RSavedProperty("n54pacc", "p_sPacc")]
        protected virtual string BankRecipientLoroAccountInBankIntermediary
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sPACC)) sPACC = string.Empty; return sPACC; }
            set { sPACC = value; NotifyPropertyChanged("BankRecipientLoroAccountInBankIntermediary"); }
        }

        /// <summary>
        /// SWIFT банка-посредника
        /// </summary>
        [RSavedProperty("n54pswt", "p_sPswt")]
        protected virtual string BankIntermediarySWIFT
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sPSWT)) sPSWT = string.Empty; return sPSWT; }
            set { sPSWT = value; NotifyPropertyChanged("BankIntermediarySWIFT"); }
        }

        /// <summary>
        /// Адрес банка-посредника
        /// </summary>
        [RSavedProperty("n54pbad", "p_sPbad")]
        protected virtual string BankIntermediaryAddress
        {
            get { CheckLoad(); if (string.IsNullOrEmpty(sPBAD)) sPBAD = string.Empty; return sPBAD; }
            set { sPBAD = value; NotifyPropertyChanged("BankIntermediaryAddress"); }
        }

        /// <summary>
        /// ИД банка-посредника (банк, ЮЛ)
        /// </summary>
        [RSavedProperty("n54pbid", "p_nPbid")]
        protected virtual decimal? BankIntermediaryID
        {
            get { CheckLoad(); return nPBID; }
            set { nPBID = value; NotifyPropertyChanged("BankIntermediaryID"); }
        }


        /// <summary>
        /// Код органа-источника появившегося платежа
        /// </summary>
        [RSavedProperty("n54soid", "p_nSoid")]
        protected int SOID
        {
            // The source type is stored as its integer value, and values read back are cast with
            // no range check.
            get { return (int)SourceType; }
            set { SourceType = (AppearanceSourceType)value; }
        }

        /// <summary>
        /// Код органа-источника появившегося платежа
        /// </summary>
        public AppearanceSourceType SourceType
        {
            get { return objSourceType; }
            set { objSourceType = value; NotifyPropertyChanged("SourceType"); }
        }

        /// <summary>
        /// Идентификатор входящего внешнего платежа (ИД соотв. записи в таблице N37)
        /// </summary>
        [RSavedProperty("n54frid", "p_nFrid")]
        public decimal? FRID
        {
            get { CheckLoad(); return nFRID; }
            set { nFRID = value; NotifyPropertyChanged("FRID"); }
        }
        
        /// <summary>
        /// Дата создания
        /// </summary>
        [RSavedProperty("n54regd", "")]
        public DateTime? RegistrationDate
        {
            // The mapping gives no save parameter, so the creation date is only read back and
            // never sent on save.
            get { CheckLoad(); return dtREGD; }
            set { dtREGD = value; NotifyPropertyChanged("RegistrationDate"); }
        }
        [RSavedProperty("n54dtyp", "p_nDtyp")]
        protected decimal? DTYP
        {
            get { CheckLoad(); return nDTYP; }
            set { nDTYP = value; RaisePropertyChanged("DTYP"); }
        }
        private decimal? nDTYP;

        public IStandardCollectionItem DestinationTypeItem
        {
            get
            {
                CheckLoad();
                IStandardCollectionItem result = null;
                // Null is returned when no destination type is set, rather than item 0.
                if (nDTYP.HasValue)
                    result = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PaymentTemplateDestinationTypes).FindByID(Convert.ToInt32(nDTYP));

                return result;
            }
            set
            {
                if (value == null)
                    nDTYP = null;
                else
                    nDTYP = Convert.ToDecimal(value.ID);

                NotifyPropertyChanged("DestinationTypeItem");
            }
        }
        /// <summary>
        /// Called when [internal save].
        /// </summary>
        /// <param name="pConnection">The connection.</param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Warnings from saving the counterparty and from saving the template are gathered here
            // and rethrown together at the end, so a warning in the first step does not stop the
            // second; any error that is not only warnings is rethrown at once and stops the save.
            RErrorCollection errors = new RErrorCollection();

            // A counterparty with an empty full name is treated as absent: an existing record is
            // deleted and the link is cleared, so the template is saved with no recipient
            // counterparty.
            if (string.IsNullOrEmpty(RecipientClient.NAMF))
            {
                // A counterparty that was never stored has nothing to delete, so only stored
                // records are removed.
                if (!RecipientClient.New)
                    RecipientClient.Delete(pConnection);
                // The backing field is set directly, so HTID's change notifications are skipped
                // and the cached RecipientClient object is kept.
                nHTID = null;
            }
            else
            {
                // The counterparty is saved before the template, because the template row stores
                // its ID in n54htid and needs the ID the save assigns.
                if (RecipientClient.NeedToSave)
                {
                    try
                    {
                        RecipientClient.Save(pConnection);
                        // Taking the ID after the save lets a new counterparty's freshly assigned
                        // ID reach the template row; if the save fails with an error, the link is
                        // left as it was.
                        nHTID = RecipientClient.ID;
                    }
                    catch (RGeneralException gEx)
                    {
                        // Warnings are collected, not thrown, so the template itself still gets
                        // saved; anything stronger aborts before the template save runs.
                        if (gEx.ErrorCollection.ContainsOnlyWarnings)
                        {
                            errors.AddRange(gEx.ErrorCollection);
                            nHTID = RecipientClient.ID;
                        }
                        else
                            throw gEx;
                    }

                }
            }

            try
            {
                // The base save writes the template through PAY_TEMPLATE.Template_SaveN54 using
                // the mapped properties, so nHTID must already hold its final value here.
                base.VirtSave(pConnection);
            }
            catch (RGeneralException gEx)
            {
                if (gEx.ErrorCollection.ContainsOnlyWarnings)
                    errors.AddRange(gEx.ErrorCollection);
                else
                    throw gEx;
            }

            // Collected warnings are raised only after both saves are done, so the caller still
            // sees them even though the data is written.
            if (errors.Count > 0)
                throw new RGeneralException(errors);



        }

        /// <summary>
        /// Called when [internal delete].
        /// </summary>
        /// <param name="pConnection">The connection.</param>
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // Deletion follows the same pattern as saving: warnings from both steps are gathered
            // and raised together at the end.
            RErrorCollection errors = new RErrorCollection();

            try
            {
                // The counterparty is deleted before the template, with no check on whether it is
                // new; the getter creates an empty counterparty when the template has none.
                RecipientClient.Delete(pConnection);
            }
            catch (RGeneralException gEx)
            {
                if (gEx.ErrorCollection.ContainsOnlyWarnings)
                    errors.AddRange(gEx.ErrorCollection);
                else
                    throw gEx;
            }

            try
            {
                // The base delete removes the template through PAY_TEMPLATE.Delete_N54.
                base.VirtDelete(pConnection);
            }
            catch (RGeneralException gEx)
            {
                if (gEx.ErrorCollection.ContainsOnlyWarnings)
                    errors.AddRange(gEx.ErrorCollection);
                else
                    throw gEx;
            }

           
            // Warnings are raised only after both deletions have run.
            if (errors.Count > 0)
                throw new RGeneralException(errors);
        }

        /// <summary>
        /// Нужно ли сохранять?
        /// </summary>
        /// <returns></returns>
        public override bool NeedToSave
        {
            // Changes made only to the counterparty count as changes to the template, so editing
            // just the recipient still leads to VirtSave.
            get { return base.NeedToSave || RecipientClient.NeedToSave; }
        }
    }
}
