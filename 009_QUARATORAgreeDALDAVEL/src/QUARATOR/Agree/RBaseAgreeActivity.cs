/*
 * Drives one step of a bank operation that opens an agreement for creation, editing or viewing,
 * and shows the form that matches the agreement's type. OnStarting first works out the mode of
 * work from the step's inputs. It then loads or creates the agreement, and the numeric type that
 * comes back picks both the view in OnGetView and the view model in OnGetViewModel. The view model
 * is filled from the inputs through SetParamPhys or SetParamLegal, and both of these end in
 * SetParam. In create mode without a known client, SetParam starts a client lookup operation, and
 * ChoiceClientTerminated finishes the new agreement when that operation ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Agree.DALDAVEL;
using QUARATOR.Agree.DALDAVEL.Application.ViewModels.LegalAgree;
using QUARATOR.Agree.DALDAVEL.Application.Presentations.LegalAgree;
using QUARATOR.Agree.DALDAVEL.Application.Presentations.PhysicAgree;
using QUARATOR.Agree.Services;
using QUARATOR.BankOperation;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Legal;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree
{
	/// <summary>
	/// РБазовая активность для форматов договоров
	/// </summary>
	public class RBaseAgreeActivity : RBasePhaseActivity
    {
        #region ModeOfWork
        /// <summary>
        /// Set once per start by DetermineModeOfWork. Product and pr_isCreateMode treat only
        /// createAgree and createSubAgree as creation, and GetAgreeAndAgreeType chooses between
        /// creating, creating under a base agreement, and loading by ID from this value.
        /// </summary>
        enum ModeOfWork
        {
            none,
            createAgree,
            createSubAgree,
            editAgree,
            editSubAgree,
            readOnlyAgree,
            readOnlySubAgree
        }

        /// <summary>
        /// The constructor sets this to none. DetermineModeOfWork leaves any value other than none
        /// untouched, so a mode set before OnStarting wins over the inputs.
        /// </summary>
        ModeOfWork u_modeOfWork
        {
            get;
            set;
        }
        #endregion

        #region AgreeType
        /// <summary>
        /// The values are the numeric type codes that RBaseAgree.CreateAgree returns through its
        /// out parameter, and GetAgreeAndAgreeType casts that number straight to this enum. For
        /// example, code 770 becomes CreditAgree, which gives CreditAgreeView and
        /// RCreditAgreeViewModel. A code not listed here still casts without error, but it matches
        /// no case, so both OnGetView and OnGetViewModel fall through to their defaults.
        /// </summary>
        enum AgreeType
        {
            /// <summary>
            /// This value remains when no type code was obtained, for example when loading failed
            /// before CreateAgree set its out parameter and a_num kept its starting 0.
            /// </summary>
            NoType = 0,
            //Кредит физическиого лица
            CreditAgree = 770,
            //Кредит юридичекого лица
            JurCreditAgree = 816,
            //Депозитный договор Физлица
            DepositAgree = 759,
            //Д0епозитный договор юрлица
            JurDepositAgree = 820,
            //Депозитный договор с овердрафтом
            DepositWithOverdraft = 830,
            //Страхование физлица
            InshuaranceAgree = 836,
            //Перепродажа драгоценных слитков
            PurchaseAndSalePreciousIngotsAgree = 834,
            //Хранение драгоценных слитков
            RSafeCustodyPreciousIngotsAgree = 835,
            //Договор обеспечения
            ProvisionAgree = 828,
            //Договор обеспечения юрлица
            LegalProvisionAgree = 818,
            //Договор овердрафта
            OverdraftAgree = 831,
            //Договор технического овердрафта
            TechnicalOverdraftAgree = 832,
            //Договор транша кредитной линии
            CreditTranshLineAgree = 829,
            //Договор аренды банковской ячеки физическим лицом
            RRentBankCellAgree = 833,
            //Договор аренды банковской ячеки юридическим лицом
            RRentBankCellLegalAgree = 823,
            //Договор РКО
            RKOAgree = 801,
            //Договор корреспондентских отношений
            CorAgree = 808,
            //(Договор коммунальных платежей)
            UtilityPaymentAgree = 812,
            ///Договор портфеля однородных ссуд
            PortfolioLoan = 814,
            //Договор с клиентской организацией
            ServiceIndividualAgree = 813,
            //(Договор платежей Мерчанту)
            MerchantPaymentAgree = 811,
            //Договор с нижестоящим участиком платежной системы
            ChildSystem = 810,
            //Договор с выщестоящим участиком платежной системы
            ParentSystem = 809,
            //Договор системы денежных переводов
            MoneyTransferAgree = 815,
            //Договор кредитной линии
            CreditLineAgree = 1111,
            //Договор кредитной линии юридического лица
            LegalCreditLineAgree = 2222,
            //Договор на размещение МБК
            InvestmentMBK = 1005,
            //Сделка по размещению МБК
            DealInvestmentMBK = 1012,
            //Договор на привлечение МБК
            AttractionMBK = 1013,
            //Сделка по привлечению МБК
            DealAttractionMBK = 1014,
            // Договор транша кредитной линии юридическим лицом
            LegalCreditTranshLineAgree = 819,
            // Договор безналичных конверсионных операций
            NonCashСonversionOperations = 1091,
            // Договор банковской гарантии
            BankGuarantees = 817,
            // Договор залогового страхования
            LegalInsuranceAgree = 827,
            // Договор купли/продажи драгоценных слитков юридического лица
            LegalPurchaseAndSalePreciousIngotsAgree = 825,
        }

        /// <summary>
        /// Starts as NoType in the constructor and is overwritten only at the end of
        /// GetAgreeAndAgreeType. Both view factories switch on it, so they must run after
        /// OnStarting.
        /// </summary>
        AgreeType u_agreeType
        {
            get;
            set;
        }
        #endregion
        
        #region Product
        /// <summary>
        /// Cache for the Product property, filled on the first read in a create mode and reused
        /// after that.
        /// </summary>
        QUARATOR.BankProduct.Product.RProductBase u_Product;
        QUARATOR.BankProduct.Product.RProductBase Product
        {
            get
            {
                // The product is built only in create modes. In edit and read-only modes this
                // returns null, so SetParam skips its product branch. Building it reads
                // ProductID.Value.Value, which throws InvalidOperationException when the nullable
                // holds no value, so create modes depend on ProductID being set.
                if (u_Product == null && (u_modeOfWork == ModeOfWork.createAgree || u_modeOfWork == ModeOfWork.createSubAgree))
                {
                    u_Product = new QUARATOR.BankProduct.Product.RProductBase(ProductID.Value.Value);
                }
                return u_Product;
            }
        }
        #endregion

        #region Agree
        /// <summary>
        /// The agreement this step works on, set by GetAgreeAndAgreeType. OnGetViewModel casts it
        /// to the class each type needs, and SetParam and ChoiceClientTerminated read its TypeID.
        /// </summary>
        RBaseAgree Agree
        {
            get;
            set;
        }

        /// <summary>
        /// The parent agreement, loaded only in createSubAgree mode. It is passed to CreateAgree as
        /// the base, and SetParam uses its owner when no ClientID came in.
        /// </summary>
        RBaseAgree BaseAgree
        {
            get;
            set;
        }
        #endregion
    
        #region InputParams
        /// <summary>
        /// Each input below follows the same pattern: the getter creates an empty wrapper on first
        /// read, so it never returns null and callers can test IsNull or Value without a null
        /// check. The attribute's alternative name is the name under which the step's parameter
        /// arrives.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторПродукта")]
        public NumberWrapper ProductID
        {
            get
            {
                if (_productID == null)
                {
                    _productID = new NumberWrapper();
                }
                // While no product ID was passed, every read falls back to the operation parameter
                // GL_AGTP. Convert.ToDecimal parses its text with the current culture and throws
                // FormatException for text that is not a number. When the parameter is missing,
                // the wrapper stays empty and the lookup runs again on the next read.
                if (!_productID.Value.HasValue)
                {
                    //попробуем извлечь из операции
                    IBankOperationParameter param = ScriptState.BankOperation.Parameters.Find("GL_AGTP");
                    if (param != null)
                    {
                        _productID.Value = Convert.ToDecimal(param.Value);
                    }
                }
                return _productID;
            }
            set
            {
                _productID = value;
            }
        }
        NumberWrapper _productID;

        [ActivityParameter(AlternativeName = "ИДБазовогоДоговора")]
        public NumberWrapper BaseAgreeID
        {
            get
            {
                if (_baseagreeID == null)
                {
                    _baseagreeID = new NumberWrapper();
                }
                return _baseagreeID;
            }
            set
            {
                _baseagreeID = value;
            }
        }
        NumberWrapper _baseagreeID;
    
        [ActivityParameter (AlternativeName = "ИдентификаторДоговора")]
        public NumberWrapper AgreeID
        {
            get
            {
                // When no agreement ID was passed, it is taken from the operation's only document,
                // but only if AgreeIsCreated is "1". With exactly one document and no such flag,
                // an empty wrapper is returned.
                if (_agreeID == null || !_agreeID.Value.HasValue)
                {
                    // This lookup runs on every read while the ID is still empty, so a later read
                    // can pick up the single document once it and its flag exist. With zero
                    // documents or several, an empty wrapper is put in place of whatever wrapper
                    // held no value.
                    if (ScriptState.BankOperation.OperationDocuments.Count == 1)
                    {
                        IBankOperationParameter param = ScriptState.BankOperation.Parameters.Find("AgreeIsCreated");
                        if (param != null)
                        {
                            if (param.Value == "1")
                            {
                                _agreeID = new NumberWrapper(ScriptState.BankOperation.OperationDocuments[0].PrimaryObjectID);
                            }
                        }
                    }
                    else
                    {
                        _agreeID = new NumberWrapper();
                    }
                }
                // Covers the single-document case without the flag when no wrapper existed yet, so
                // the getter never returns null.
                if (_agreeID == null)
                {
                    _agreeID = new NumberWrapper();
                }
                return _agreeID;
            }
            set
            {
                _agreeID = value;
            }
        }
        NumberWrapper _agreeID;

        /// <summary>
        /// Copied into the view model's FindLinkAccMode by SetParam whenever it holds a value,
        /// including zero.
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимПоискаСсылочныхСчетов")]
        public NumberWrapper FindLinkAccMode
        {
            get
            {
                if (findLinkAccMode == null)
                {
                    findLinkAccMode = new NumberWrapper();
                }
                return findLinkAccMode;
            }
            set
            {
                findLinkAccMode = value;
            }
        }
        NumberWrapper findLinkAccMode;

        /// <summary>
        /// Read by SetParam. A positive value names the creating department, which is checked
        /// against the current department's owner and its visibility before it is applied.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторПодразделенияСоздания")]
        public NumberWrapper CreateDepartmentID
        {
            get
            {
                if (_createDepartmentID == null)
                {
                    _createDepartmentID = new NumberWrapper();
                }
                return _createDepartmentID;
            }
            set
            {
                _createDepartmentID = value;
            }
        }
        NumberWrapper _createDepartmentID;

        [ActivityParameter(AlternativeName = "ИдентификаторПодразделенияОбслуживания")]
        public NumberWrapper ServiceDepartmentID
        {
            get
            {
                if (_serviceDepartmentID == null)
                {
                    _serviceDepartmentID = new NumberWrapper();
                }
                return _serviceDepartmentID;
            }
            set
            {
                _serviceDepartmentID = value;
            }
        }
        NumberWrapper _serviceDepartmentID;

        /// <summary>
        /// Besides arriving as input, this is filled by SetParamLegal from the operation and by
        /// ChoiceClientTerminated from the lookup result. In create mode SetParam uses it to choose
        /// between making the agreement at once and starting a client lookup.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторКлиента")]
        public NumberWrapper ClientID
        {
            get
            {
                if (_clientID == null)
                {
                    _clientID = new NumberWrapper();
                }
                return _clientID;
            }
            set
            {
                _clientID = value;
            }
        }
        NumberWrapper _clientID;

        /// <summary>
        /// Copied as the amount in minimal units only when it is positive and the view model's
        /// agreement already has a bank product.
        /// </summary>
        [ActivityParameter(AlternativeName = "СуммаДоговора")]
        public NumberWrapper Summ
        {
            get
            {
                if (_summ == null)
                {
                    _summ = new NumberWrapper();
                }
                return _summ;
            }
            set
            {
                _summ = value;
            }
        }
        NumberWrapper _summ;
    
        /// <summary>
        /// Used only by SetParamPhys, where a positive value becomes the agreement view model's
        /// JuridicalAgreementID.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторДоговораСКлиентскойОрганизацией")]
        public NumberWrapper JuridicalAgreementID
        {
            get
            {
                if (_juridicalAgreementID == null)
                {
                    _juridicalAgreementID = new NumberWrapper();
                }
                return _juridicalAgreementID;
            }
            set
            {
                _juridicalAgreementID = value;
            }
        }
        NumberWrapper _juridicalAgreementID;

        /// <summary>
        /// Used only by SetParamPhys, where a positive value becomes LegalUnitCode. The backing
        /// field is named _unionID, but it holds this UnitID input.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторПодразделенияКлиентскойОрганизации")]
        public NumberWrapper UnitID
        {
            get
            {
                if (_unionID == null)
                {
                    _unionID = new NumberWrapper();
                }
                return _unionID;
            }
            set
            {
                _unionID = value;
            }
        }
        NumberWrapper _unionID;
    
        [ActivityParameter(AlternativeName = "ПодразделениеРегистрацииКлиента")]
        public NumberWrapper ClientUnitID
        {
            get
            {
                if (clientUnitID == null)
                {
                    clientUnitID = new NumberWrapper();
                }
                return clientUnitID;
            }
            set
            {
                clientUnitID = value;
            }
        }
        NumberWrapper clientUnitID;
    
        [ActivityParameter(AlternativeName = "ИдентификаторОперацииГрафиковПогашения")]
        public NumberWrapper GraphDecreaseOPID
        {
            get
            {
                if (_graphDecreaseOPID == null)
                {
                    _graphDecreaseOPID = new NumberWrapper();
                }
                return _graphDecreaseOPID;
            }
            set
            {
                _graphDecreaseOPID = value;
            }
        }
        NumberWrapper _graphDecreaseOPID;
    
        [ActivityParameter(AlternativeName = "ИдентификаторОперацииПСК")]
        public NumberWrapper PCK_OPID
        {
            get
            {
                if (_PCK_OPID == null)
                {
                    _PCK_OPID = new NumberWrapper();
                }
                return _PCK_OPID;
            }
            set
            {
                _PCK_OPID = value;
            }
        }
        NumberWrapper _PCK_OPID;

        /// <summary>
        /// This string and the two that follow are copied into the view model by SetParam only when
        /// they are non-empty, so an empty input keeps the view model's own value.
        /// </summary>
        [ActivityParameter(AlternativeName = "OptionString")]
        public StringWrapper XmlOptionString
        {
            get
            {
                if (_xmlOptionString == null)
                {
                    _xmlOptionString = new StringWrapper();
                }
                return _xmlOptionString;
            }
            set
            {
                _xmlOptionString = value;
            }
        }
        StringWrapper _xmlOptionString;
    
        [ActivityParameter(AlternativeName = "FilterString")]
        public StringWrapper FilterString
        {
            get
            {
                if (_FilterString == null)
                {
                    _FilterString = new StringWrapper();
                }
                return _FilterString;
            }
            set
            {
                _FilterString = value;
            }
        }
        StringWrapper _FilterString;
    
        [ActivityParameter (AlternativeName = "ReadOnlyString")]
        public StringWrapper ReadOnlyString
        {
            get
            {
                if (_ReadOnlyString == null)
                {
                    _ReadOnlyString = new StringWrapper();
                }
                return _ReadOnlyString;
            }
            set
            {
                _ReadOnlyString = value;
            }
        }
        StringWrapper _ReadOnlyString;
    
        /// <summary>
        /// A positive value is resolved by SetParamPhys into an access group object from the user
        /// collection of access tags.
        /// </summary>
        [ActivityParameter (AlternativeName = "ГруппаДоступа")]
        public NumberWrapper AccessTagID
        {
            get
            {
                if (_accessTagID == null)
                {
                    _accessTagID = new NumberWrapper();
                }
                return _accessTagID;
            }
            set
            {
                _accessTagID = value;
            }
        }
        NumberWrapper _accessTagID;
    
        /// <summary>
        /// Only the value 1 allows creating or editing. An empty value or any other number sends
        /// DetermineModeOfWork to read-only mode, which then needs an agreement ID.
        /// </summary>
        [ActivityParameter(AlternativeName = "IsEditOrCreateMode")]
        public NumberWrapper IsEditOrCreateMode
        {
            get
	        {
                if (_isEditOrCreateMode == null)
                {
                    _isEditOrCreateMode = new NumberWrapper();
                }
		        return _isEditOrCreateMode;
	        }
	        set
            {
                _isEditOrCreateMode = value;
            }
        }
        NumberWrapper _isEditOrCreateMode;

        /// <summary>
        /// Handed to the base agreement before a sub-agreement is created, and only when that base
        /// is an MBK credit-line agreement and the wrapper holds a string.
        /// </summary>
        [ActivityParameter (AlternativeName = "МБК_СписокACGN")]
        public StringWrapper MbkDealAcgnList
        {
            get
            {
                if (_mbkDealAcgnList == null)
                {
                    _mbkDealAcgnList = new StringWrapper();
                }
                return _mbkDealAcgnList;
            }
            set
            {
                _mbkDealAcgnList = value;
            }
        }
        StringWrapper _mbkDealAcgnList;

        /// <summary>
        /// When non-empty, SetParam turns this into a new operation parameter named #HP_DEBTS
        /// instead of passing it to the view model.
        /// </summary>
        [ActivityParameter (AlternativeName = "Ограничения")]
        public StringWrapper Restrictions
        {
            get
            {
                if (restrictions == null)
                {
                    restrictions = new StringWrapper();
                }
                return restrictions;
            }
            set
            {
                restrictions = value;
            }
        }
        StringWrapper restrictions;

        /// <summary>
        /// This and the next input reach the view model as DDReportName and DDReportParameters only
        /// when they are non-empty.
        /// </summary>
        [ActivityParameter(AlternativeName = "ОтчетДляПолученияПодразделенийВыдачи")]
        public StringWrapper DistributionDepartmentReportName
        {
            get
            {
                if (distributionDepartmentReportName == null)
                {
                    distributionDepartmentReportName = new StringWrapper();
                }

                return distributionDepartmentReportName;
            }
            set
            {
                distributionDepartmentReportName = value;
            }
        }
        StringWrapper distributionDepartmentReportName;

        [ActivityParameter(AlternativeName = "ПараметрыОтчетаДляПолученияПодразделенийВыдачи")]
        public StringWrapper DistributionDepartmentReportParameters
        {
            get
            {
                if (distributionDepartmentReportParameters == null)
                {
                    distributionDepartmentReportParameters = new StringWrapper();
                }

                return distributionDepartmentReportParameters;
            }
            set
            {
                distributionDepartmentReportParameters = value;
            }
        }
        StringWrapper distributionDepartmentReportParameters;

        [ActivityParameter(AlternativeName = "ЗапретУдаления")]
        public BoolWrapper DeleteNotPermiss
        {
            get
            {
                if (deleteNotPermiss == null)
                {
                    deleteNotPermiss = new BoolWrapper();
                }
                return deleteNotPermiss;
            }
            set
            {
                deleteNotPermiss = value;
            }
        }
        BoolWrapper deleteNotPermiss;

        [ActivityParameter(AlternativeName = "ЗапретИзмененияСчетов")]
        public BoolWrapper ChangeACCNNotPermiss
        {
            get
            {
                if (changeACCNNotPermiss == null)
                {
                    changeACCNNotPermiss = new BoolWrapper();
                }
                return changeACCNNotPermiss;
            }
            set
            {
                changeACCNNotPermiss = value;
            }
        }
        BoolWrapper changeACCNNotPermiss;

        #endregion //InputParams

        #region Constructor
        /// <summary>
		/// конструктор
		/// </summary>
		/// <param name="scriptState"></param>
		public RBaseAgreeActivity( QUARATOR.Core.OperationEngine.IScriptState scriptState ) : base( scriptState )
		{
            // Start with no mode and no type. OnStarting sets both before any view or view model
            // is requested.
            u_modeOfWork = ModeOfWork.none;
            u_agreeType = AgreeType.NoType;
		}
        #endregion //Constructor

        #region Фнкции
        /// <summary>
        /// переопределяем стандартный метод, чтобы обеспечить разделение договоров по типам
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            // The view depends only on the agreement type, so it needs OnStarting to have run.
            // Several types share one view class and differ only in Title: for example,
            // UtilityPaymentAgree, ParentSystem, ChildSystem and MerchantPaymentAgree all get
            // RUtilityPaymentAgreeView. Every enum member except NoType has a case here.
            switch (u_agreeType)
            {
                //Кредит физлица
                case AgreeType.CreditAgree:
                    return new CreditAgreeView() { Title = "Кредитный договор физического лица" };
                //Кредит физлица
                case AgreeType.CreditLineAgree:
                    return new CreditAgreeView() { Title = "Договор кредитной линии физического лица" };
                //Депозит физлица
                case AgreeType.DepositAgree:
                    return new DepositAgreeView() { Title = "Депозитный договор физического лица" };
                //Кредит юрлица
                case AgreeType.JurCreditAgree:
                    return new RLegalCreditAgreeView() { Title = "Кредитный договор юридического лица" };
                //Кредит юрлица (кредитная линия)
                case AgreeType.LegalCreditLineAgree:
                    return new RLegalCreditAgreeView() { Title = "Договор кредитной линии юридического лица" };
                //Депозит юрлица
                case AgreeType.JurDepositAgree:
                    return new RLegalDepositAgreeView() { Title = "Депозитный договор юридического лица" };
                //Депозит с овердрафтом
                case AgreeType.DepositWithOverdraft:
                    return new DepositOverdraft() { Title = "Депозитный договор с овердрафтом для физического лица" };
                //Страхование
                case AgreeType.InshuaranceAgree:
                    return new RInshuranceAgreeView() { Title = "Договор страхования физического лица" };
                //Перепродажа драгоценных слитков
                case AgreeType.PurchaseAndSalePreciousIngotsAgree:
                    return new RPhysicAgreeView() { Title = "Договор купли/продажи драгоценных слитков физического лица" };
                //Перепродажа драгоценных слитков юрлиц
                case AgreeType.LegalPurchaseAndSalePreciousIngotsAgree:
                    return new RLegalAgreeView() { Title = "Договор купли/продажи драгоценных слитков юр. лицом" };
                //Хранение драгоценных слитков
                case AgreeType.RSafeCustodyPreciousIngotsAgree:
                    return new RPhysicAgreeView() { Title = "Договор хранения драгоценных слитков физического лица" };
                //Договор обеспечения
                case AgreeType.ProvisionAgree:
                    return new ProvisionAgreeView() { Title = "Договор обеспечения" };
                //Договор обеспечения юрлица
                case AgreeType.LegalProvisionAgree:
                    return new RLegalProvisionAgreeView() { Title = "Договор обеспечения" };
                 //Договор Овердрафта
                case AgreeType.OverdraftAgree:
                    return new OverdraftAgreeView() { Title = "Договор овердрафта физического лица" };
                //Договор овердрафта технический ( для мигрированных счетов )
                case AgreeType.TechnicalOverdraftAgree:
                    return new TechnicalOverdraftAgree() { Title = "Договор технического овердрафта физического лица" };
                //Договор транша кредитной линии физлица
                case AgreeType.CreditTranshLineAgree:
                    return new RCreditTranshLineAgreeView() { Title = "Договор транша кредитной линии физического лица" };
                //Договор транша кредитной линии юрлица
                case AgreeType.LegalCreditTranshLineAgree:
                    return new RLegalCreditAgreeView() { Title = "Договор транша кредитной линии юридического лица" };
                //Договор аренды банковской ячейки физ. лица
                case AgreeType.RRentBankCellAgree:
                    return new RentBankCellAgreeView() { Title = "Договор аренды банковской ячейки физическим лицом" };
                //Договор аренды банковской ячейки юр.лица
                case AgreeType.RRentBankCellLegalAgree:
                    return new RentBankCellLegalAgreeView() { Title = "Договор аренды банковской ячейки юридическим лицом" };
                //Договор РКО
                case AgreeType.RKOAgree:
                    return new RLegalAgreeRKOView() { Title = "Договор Расчетно кассового обслуживания" };
                //Договор коммунальных платежей
                case AgreeType.UtilityPaymentAgree:
                    return new RUtilityPaymentAgreeView() { Title = "Договор коммунальных платежей для юридического лица" };
                //Договор с выщестоящим участиком платежной системы
                case AgreeType.ParentSystem:
                    return new RUtilityPaymentAgreeView() { Title = "Договор с выщестоящим участиком платежной системы" };
                //Договор с нижестоящим участиком платежной системы
                case AgreeType.ChildSystem:
                    return new RUtilityPaymentAgreeView() { Title = "Договор с нижестоящим участиком платежной системы" };
                // Договор платежей Мерчанту
                case AgreeType.MerchantPaymentAgree:
                    return new RUtilityPaymentAgreeView() { Title = "Договор платежей Мерчанту" };
                // Договор корреспондентских отношений
                case AgreeType.CorAgree:
                    return new RCorrespondentRelationshipAgreeView() { Title = "Договор корреспондентских отношений" };
                // Договор портфеля однородных ссуд
                case AgreeType.PortfolioLoan:
                    return new RPortfolioLoanAgreeView() { Title = "Договор портфеля однородных ссуд" };
                //Договор СДП
                case AgreeType.MoneyTransferAgree:
                    return new RMoneyTransferAgreeView() { Title = "Договор системы денежных переводов" };
                //Договор с клиентской организацией
                case AgreeType.ServiceIndividualAgree:
                    return new RServiceIndividualAgreeView() { Title = "Договор с клиентской организацией" };
                // договор на размещение МБК
                case AgreeType.InvestmentMBK:
                    return new RLegalCreditMBKAgreeView() { Title = "Договор на размещение МБК" };
                case AgreeType.DealInvestmentMBK:
                    return new RLegalCreditMBKAgreeView() { Title = "Сделка по договору на размещение МБК" };
                case AgreeType.AttractionMBK:
                    return new RLegalCreditMBKAgreeView() { Title = "Договор на привлечение МБК" };
                case AgreeType.DealAttractionMBK:
                    return new RLegalCreditMBKAgreeView() { Title = "Сделка по договору на привлечение МБК" };
                case AgreeType.NonCashСonversionOperations:
                    return new RLegalAgreeView() { Title = "Договор безналичных конверсионных операций" };
                case AgreeType.BankGuarantees:
                    return new RBankGuaranteesView() { Title = "Договор банковской гарантии" };
                case AgreeType.LegalInsuranceAgree:
                    return new RServiceIndividualAgreeView() { Title = "Договор страхования" };
                default:
                    // Reached for NoType or an unlisted code, for example after a failed load, and
                    // returns the base class's view.
                    return View;
            }
        }
        /// <summary>
        /// Builds the agreement's view model by its type, as OnGetView picks the view, and hands it
        /// the step's inputs: a legal entity's agreement through SetParamLegal, any other through
        /// SetParamPhys. Unlisted types keep the base view model.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            RBaseAgreeViewModel viewModel;
            // Each cast below requires Agree's runtime class to match. If it does not, the cast
            // throws InvalidCastException while the view model is being built.
            // RSafeCustodyPreciousIngotsAgree and both bank-cell types pass Agree without a cast.
            // As in OnGetView, every enum member except NoType has a case.
            switch (u_agreeType)
            {
                case AgreeType.CreditAgree:
                    viewModel = new RCreditAgreeViewModel(this, (RCreditAgreeBase)Agree); break;
                case AgreeType.CreditLineAgree:
                    viewModel = new RCreditLineAgreeViewModel(this, (RCreditLineAgree)Agree); break;
                case AgreeType.DepositAgree:
                    viewModel = new RDepositAgreeViewModel(this, (RDepositAgreeBase)Agree); break;
                case AgreeType.JurCreditAgree:
                    viewModel = new RLegalCreditAgreeViewModel(this, (RLegalCreditAgree)Agree); break;
                case AgreeType.LegalCreditLineAgree:
                    viewModel = new RLegalCreditLineAgreeViewModel(this, (RCreditLineAgree)Agree); break;
                case AgreeType.JurDepositAgree:
                    viewModel = new RLegalDepositAgreeViewModel(this, (RDepositAgreeBase)Agree); break;
                case AgreeType.DepositWithOverdraft:
                    viewModel = new RDepositOverdraftViewModel(this, (RDepositOverdraftAgree)Agree); break;
                case AgreeType.InshuaranceAgree:
                    viewModel = new RInsuranceAgreeViewModel(this, (RInsuranceAgree)Agree); break;
                case AgreeType.PurchaseAndSalePreciousIngotsAgree:
                    viewModel = new RPurchaseAndSalePreciousIngotsAgreeViewModel(this, (RPurchaseAndSalePreciousIngotsAgree)Agree); break;
                case AgreeType.RSafeCustodyPreciousIngotsAgree:
                    viewModel = new RSafeCustodyPreciousIngotsAgreeViewModel(this, Agree); break;
                case AgreeType.ProvisionAgree:
                    viewModel = new RProvisionAgreeViewModel(this, (RProvisionAgree)Agree); break;
                case AgreeType.LegalProvisionAgree:
                    viewModel = new RLegalProvisionAgreeViewModel(this, (RLegalProvisionAgree)Agree); break;
                case AgreeType.OverdraftAgree:
                    viewModel = new ROverdraftAgreeViewModel(this, (ROverdraftAgree)Agree); break;
                case AgreeType.TechnicalOverdraftAgree:
                    viewModel = new RTechnicalOverdraftAgreeViewModel(this, (RTechnicalOverdraft)Agree); break;
                case AgreeType.CreditTranshLineAgree:
                    viewModel = new RCreditTranshLineAgreeBaseViewModel(this, (RCreditTranshLineAgreeBase)Agree); break;
                case AgreeType.LegalCreditTranshLineAgree:
                    viewModel = new RLegalCreditTranshLineAgreeViewModel(this, (RCreditTranshLineAgreeBase)Agree); break;
                case AgreeType.RRentBankCellAgree:
                    viewModel = new RRentBankCellAgreeViewModel(this, Agree); break;
                case AgreeType.RRentBankCellLegalAgree:
                    viewModel = new RRentBankCellLegalAgreeViewModel(this, Agree); break;
                case AgreeType.RKOAgree:
                    viewModel = new RKOLegalAgree_VM(this, (RLegalAgreeBase)Agree); break;
                case AgreeType.CorAgree:
                    viewModel = new RCorrespondentRelationshipAgree_VM(this, (RLegalAgreeBase)Agree); break;
                case AgreeType.UtilityPaymentAgree:
                    viewModel = new RUtilityPaymentAgreeViewModel(this, (RUtilityPaymentAgree)Agree); break;
                case AgreeType.ChildSystem:
                    viewModel = new RChildPaymentSystemAgreeViewModel(this, (RChildPaymentSystemAgree)Agree); break;
                case AgreeType.PortfolioLoan:
                    viewModel = new RPortfolioLoansAgreeViewModel(this, (RPortfolioLoansAgree)Agree); break;
                // Legal insurance reuses the client-organisation view model, just as OnGetView
                // gives it RServiceIndividualAgreeView.
                case AgreeType.ServiceIndividualAgree:
                case AgreeType.LegalInsuranceAgree:
                    viewModel = new RServiceIndividualAgreeViewModel(this, (RServiceIndividualAgree)Agree); break;
                case AgreeType.InvestmentMBK:
                case AgreeType.AttractionMBK:
                    // The MBK framework agreements for investment and attraction share one view
                    // model; the deals under them share another below.
                    viewModel = new RLegalCreditLineMBKAgreeViewModel(this, (RLegalCreditLineMBKAgree)Agree); break;
                case AgreeType.DealInvestmentMBK:
                case AgreeType.DealAttractionMBK:
                    viewModel = new RLegalCreditMBKTranshAgreeViewModel(this, (RLegalCreditMBKTranshAgree)Agree); break;
                case AgreeType.BankGuarantees:
                    viewModel = new RBankGuaranteesViewModel(this, (RBankGuaranteeAgree)Agree); break;
                case AgreeType.ParentSystem:
                case AgreeType.MerchantPaymentAgree:
                case AgreeType.MoneyTransferAgree:
                case AgreeType.NonCashСonversionOperations:
                case AgreeType.LegalPurchaseAndSalePreciousIngotsAgree:
                    // These five legal types have no view model of their own and use the general
                    // legal one, cast to RLegalAgreeBase.
                    viewModel = new LegalAgree_VM(this, (RLegalAgreeBase)Agree); break;
                default:
                    // Returns early, so neither SetParamLegal nor SetParamPhys runs and none of
                    // the step's inputs reach that view model.
                    return base.OnGetViewModel();
            }
            // The legal-or-physical choice comes from the view model's own IsJurAgree and not from
            // the enum, so a new view model class decides which path fills it.
            if (viewModel.IsJurAgree)
                SetParamLegal(viewModel);
            else
                SetParamPhys(viewModel);
            return viewModel;
        }
        /// <summary>
        /// переопределяем стандартную функцию для того, чтобы нормально прочитать входные параметры
        /// и в общем снабдить входными параметрами вьюху до ее открытия
        /// </summary>
        /// <param name="activityParameters"></param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // The order matters: GetAgreeAndAgreeType branches on the mode, and Product is built
            // only once the mode is a create mode, so the mode must be set first.
            base.OnStarting(activityParameters);
            DetermineModeOfWork();
            GetAgreeAndAgreeType();
        }
        /// <summary>
        /// функция определяет работаем мы с новым договором или со старым
        /// в нащем распоряжении содержатся входные параметры: ID договора, IsEditOrCreateMode, ProductID, BaseAgreeID
        /// IsEditOrCreateMode нужен для того, чтобы определить можно ли редактировать информацию в договоре (Если нет то делаем readOnly)
        /// если сейчас создается субдоговор то BaseAgreeID будет > 0, если договор - то BaseAgreeID будет равен ноль
        /// в построчном распределении сначала пробуем определить RO
        /// затем create затем edit (edit - идем по самому широкому пути)
        /// </summary>
        void DetermineModeOfWork()
        { //будет регулироваться состоянием кнопки сохранить
            // The lifted comparison is false for an empty value, so only an explicit 1 enters the
            // create/edit branch. An exception thrown in this method is not caught and leaves
            // OnStarting.
            if (IsEditOrCreateMode.Value != null && IsEditOrCreateMode.Value == 1)
            {
                //пришел признак - считаем мероприятие открывающим договор на редактирование
                if (u_modeOfWork != ModeOfWork.none)
                    return; //кто-то уже определил режим работы с договором, мы на это не влияем
                        //но если вдруг кто-то уже определил, что надо RO, то редактировать все равно нельзя
                if (AgreeID.Value != null && AgreeID.Value.Value != 0)
                {
                    u_modeOfWork = ModeOfWork.editAgree;
                    return;
                }
                // Example: the flag is 1, AgreeID is empty, ProductID is 42 and BaseAgreeID is 5,
                // so the mode is createSubAgree. With BaseAgreeID empty or 0, the mode is
                // createAgree. With ProductID also empty, the method throws.
                if (ProductID.Value != null && ProductID.Value.Value != 0)
                {
                    if (BaseAgreeID.Value != null && BaseAgreeID.Value.Value != 0)
                        u_modeOfWork = ModeOfWork.createSubAgree;
                    else
                        u_modeOfWork = ModeOfWork.createAgree;
                    return;
                }
                //оба входных параметра не заданы - не может быть ни создания ни редактирования
                throw new Exception("Не заданы входные параметры этапа");
            }
            //мы не обнаружили параметра "редактирование/создание" если режим работы не задан, по умолчанию ставим RO
            if (u_modeOfWork != ModeOfWork.none)
                return;
            // Example: the flag is empty and AgreeID is 17, so the mode is readOnlyAgree. AgreeID
            // may also come from the operation's single document through its getter. Without any
            // agreement ID, the step cannot run and this throws.
            if (AgreeID.Value != null && AgreeID.Value.Value != 0)
                u_modeOfWork = ModeOfWork.readOnlyAgree;
            else
                throw new Exception("Не заданы входные параметры этапа (ID договора)");
            return;
        }

        void GetAgreeAndAgreeType()
        {
            // Receives the type code from CreateAgree. It starts at 0, so a failure before
            // CreateAgree sets it leaves the type as NoType.
            decimal a_num = 0;
            try
            {
                // Three paths: a new agreement from the product, a new agreement under a base
                // agreement, or an existing agreement loaded by its ID for the edit and read-only
                // modes.
                if (u_modeOfWork == ModeOfWork.createAgree)
                {
                    Agree = RBaseAgree.CreateAgree(Product, out a_num, null);
                }
                else
                {
                    if (u_modeOfWork == ModeOfWork.createSubAgree)
                    {
                        // Reading BaseAgreeID.Value.Value here cannot hit an empty value, because
                        // createSubAgree is chosen only when BaseAgreeID is non-zero.
                        BaseAgree = RBaseAgree.GetAgree(BaseAgreeID.Value.Value);

                        // The ACGN list is put on the MBK base before CreateAgree receives that
                        // base. For any other base class the as-cast gives null and the list is
                        // ignored.
                        var mbk = BaseAgree as RLegalCreditLineMBKAgree;
                        if (mbk != null && !MbkDealAcgnList.IsNull && MbkDealAcgnList.IsString)
                            mbk.AcgnList = MbkDealAcgnList.Value;

                        Agree = RBaseAgree.CreateAgree(Product, out a_num, BaseAgree);
                    }
                    else
                    {
                        // The agreement is first loaded by ID only to read its bank product.
                        // CreateAgree then builds the typed agreement for that product and ID,
                        // which also supplies the type code.
                        RBaseAgree temp_agree = new RBaseAgree(AgreeID.Value.Value);
                        Agree = RBaseAgree.CreateAgree(temp_agree.BankProduct, out a_num, null, AgreeID.Value.Value);
                    }
                }
            }
            catch (Common.RGeneralException err)
            {
                // Errors are recorded in the script state and the step is terminated instead of
                // the exception being rethrown. Execution still continues to the type assignment
                // below.
                ScriptState.ErrorCollection.Add(err);
                Terminate();
            }
            catch (Exception err)
            {
                ScriptState.ErrorCollection.Add(err);
                Terminate();
            }

            // Runs after both success and failure. After a failure the type is whatever a_num
            // holds, which is usually NoType.
            u_agreeType = (AgreeType)a_num;
        }

	    /// <summary>
	    /// Copies four optional inputs, then calls SetParam. Each value is applied only when its
	    /// wrapper is not empty and the value is positive. A lifted comparison with null is false,
	    /// so an empty value and 0 are both skipped: for example, Summ of 0 leaves the amount
	    /// unchanged.
	    /// </summary>
	    protected void SetParamPhys(RBaseAgreeViewModel viewModel)
	    {
            //договор клиентской организации
		    if (!JuridicalAgreementID.IsNull)
		    {
			    var legalAgreeId = JuridicalAgreementID.Value ;

			    if (legalAgreeId > 0 && legalAgreeId != null)
			    {
				    viewModel.AgreeVM.JuridicalAgreementID = Convert.ToDecimal(JuridicalAgreementID.Value);
			    }
		    }

		    if (!UnitID.IsNull)
		    {
                var legalUnitId = UnitID.Value;

			    if (legalUnitId > 0 && legalUnitId != null)
			    {
				    viewModel.AgreeVM.LegalUnitCode = Convert.ToDecimal(UnitID.Value);
			    }
		    }

		    if (!Summ.IsNull)
		    {
			    var agreeSumm = Summ.Value;

			    // The amount is set only when the agreement view model already has a bank product.
			    if (agreeSumm > 0 && agreeSumm != null && viewModel.AgreeVM.BankProduct != null)
			    {
				    viewModel.AgreeVM.Summ.AmountInMinimalUnit = Summ.Value;
			    }
		    }

		    if (!AccessTagID.IsNull)
		    {
			    var accessTagValue = AccessTagID.Value;

			    if (accessTagValue > 0 && accessTagValue != null)
			    {
				    // The access group is looked up by ID in the user collection of access tags.
				    // Convert.ToInt32 throws OverflowException for an ID beyond the int range.
				    viewModel.AgreeVM.AccessGroup = ((IStandardCollection)RUserCollectionPull.GetUserCollection(RUserCollectionTypes.RAccessTag)).FindByID(Convert.ToInt32(AccessTagID.Value));
			    }
		    }

		    SetParam(viewModel);
	    }

        /// <summary>
        /// установка параметров во вьюмодель в соответствии с режимом работы договора (пока все однообразно)
        /// </summary>
        /// <param name="viewModel"></param>
        protected void SetParam(RBaseAgreeViewModel viewModel)
        {
            // The department of ScriptState.OWID. In create mode it becomes the default creating
            // and service department when the matching input is not positive.
            IDepartment departmentrus = REnvironment.Current.BusinessObjectFactory.CreateObject<IDepartment>(ScriptState.OWID);

            //вообще то здесь по идее мы должны были бы как кратчайший путь создавать договор
            //на основании входных параметров. Мы так не делаем, поскольку это может расходиться со следующими шагами

            //передаем дату обработки
            viewModel.AgreeVM.AgreeActivateDate = ScriptState.ODDT;
            //договор не создаем, если и так создается сам
            //передаем идентификатор типового продукта 
            if (!ProductID.IsNull && ProductID.Value > 0 && ProductID.Value != null && Product != null)
            {
                // Product is used here, so this branch relies on ProductID being positive and on
                // Product being built, which happens only in create modes.
                viewModel.AgreeVM.ProductTpid = Product.MetaDataID;
                viewModel.AgreeVM.AGTP = Convert.ToDecimal(ProductID.Value);
                //определяем валюту договора, берем дефолтную валюту из типа
                viewModel.AgreeVM.CURC = Convert.ToDecimal(Product.CurrencyID);
            }
            //передали клиента
            if (!ClientID.IsNull && ClientID.Value > 0 && ClientID.Value != null)
            {
                // An explicit client always wins. The base agreement's owner is used only when no
                // positive ClientID came in.
                viewModel.AgreeVM.OwnerID = Convert.ToDecimal(ClientID.Value);
            }
            else if (BaseAgree != null && viewModel != null && viewModel.AgreeVM != null && BaseAgree.Owner != null)
            {
                // BaseAgree is set only in createSubAgree mode, so this fallback applies only when
                // a sub-agreement is being created.
                viewModel.AgreeVM.OwnerID = Convert.ToDecimal(BaseAgree.Owner.ID);
            }
            //передали создающий департамент
            if (!CreateDepartmentID.IsNull && CreateDepartmentID.Value > 0 && CreateDepartmentID.Value != null)
            {
                var dep = REnvironment.Current.BusinessObjectFactory.CreateObject<IDepartment>(CreateDepartmentID.Value.Value);

                // The visibility service is queried for the given department. Its Value feeds the
                // test below.
                var departmentrels = new RSubjIsVisibleService(CreateDepartmentID.Value.Value, 1);

                // This branch is taken when the given department belongs to another parent owner
                // than the current department, or is not visible, and it has a bank. In that case
                // the choice of service departments shrinks to one entry.
                if ((ScriptState.Department.ParentOwner.ID != dep.ParentOwner1.ID || !departmentrels.Value) && dep.Bank != null)
                {
                    if (pr_isCreateMode())
                    {
                        viewModel.AgreeVM.CreateDepartment = dep;
                    }
                    //Устанавливаем список доступных департаментов
                    viewModel.ServiceDepartments = new List<IDepartment>();
                    // In a create mode this entry is the department just set. In other modes it is
                    // whatever creating department the agreement view model already holds.
                    viewModel.ServiceDepartments.Add(viewModel.AgreeVM.CreateDepartment);
                }
                else
                {
                    if (pr_isCreateMode())
                    {
                        // The creating department is accepted only when it is listed.
                        var res = viewModel.ServiceDepartments.Any(i => i.ID == CreateDepartmentID.Value);
                        // Inside the current owner, the creating department is accepted only when
                        // it is listed. This relies on the view model having filled
                        // ServiceDepartments, because Any on a null list throws
                        // ArgumentNullException.
                        if (res == true)
                            viewModel.AgreeVM.CreateDepartment = dep;
                    }
                }
            }
            else
            {
                if (pr_isCreateMode())
                {
                    // Without a positive input, a new agreement is created in the department of
                    // the current OWID.
                    viewModel.AgreeVM.CreateDepartment = departmentrus;
                }
            }

            if (!ServiceDepartmentID.IsNull && ServiceDepartmentID.Value > 0 && ServiceDepartmentID.Value != null)
            {
                var departmentofc = REnvironment.Current.BusinessObjectFactory.CreateObject<IDepartment>(ServiceDepartmentID.Value.Value);
                var departmentrels = new RSubjIsVisibleService(ServiceDepartmentID.Value.Value, 1);

                // This is the same test as for the creating department, applied to the service
                // department.
                if ((ScriptState.Department.ParentOwner.ID != departmentofc.ParentOwner1.ID || !departmentrels.Value) && departmentofc.Bank != null)
                {
                    if (pr_isCreateMode())
                    {
                        viewModel.AgreeVM.ServiceDepartment = departmentofc;
                    }
                    // This replaces any list built by the creating-department branch. When both
                    // departments fail the test, the list ends up holding only the service
                    // department.
                    viewModel.ServiceDepartments = new List<IDepartment>();
                    viewModel.ServiceDepartments.Add(viewModel.AgreeVM.ServiceDepartment);
                }
                else
                {
                    if (pr_isCreateMode())
                    {
                        // The ID comparison uses the nullable input. A listed department with the
                        // same ID is the only way the service department is set inside the current
                        // owner.
                        var res = viewModel.ServiceDepartments.Any(i => i.ID == ServiceDepartmentID.Value);
                        if (res == true)
                            viewModel.AgreeVM.ServiceDepartment = departmentofc;
                    }
                }
            }
            else
            {
                if (pr_isCreateMode())
                {
                    // Without a positive service department input, a new agreement is served by
                    // the current OWID department.
                    viewModel.AgreeVM.ServiceDepartment = departmentrus;
                }                
            }


            if (!FindLinkAccMode.IsNull)
            {
                viewModel.FindLinkAccMode = Convert.ToDecimal(FindLinkAccMode.Value);
            }

            // The type ID comes from the loaded agreement. Later in this method it also decides
            // which client lookup opens.
            viewModel.AgreeVM.TypeID = Agree.TypeID;

            if (XmlOptionString != null && XmlOptionString.Value != null && !string.IsNullOrEmpty(XmlOptionString.Value))
            {
                viewModel.XMLOptionString = XmlOptionString.Value;
            }
            if (FilterString != null && FilterString.Value != null && !string.IsNullOrEmpty(FilterString.Value))
            {
                viewModel.FilterString = FilterString.Value;
            }

            if (ReadOnlyString != null && ReadOnlyString.Value != null && !string.IsNullOrEmpty(ReadOnlyString.Value))
            {
                viewModel.ReadOnlyString = ReadOnlyString.Value;
            }
            if (Restrictions.Value != null && !string.IsNullOrEmpty(Restrictions.Value))
            {
                // Each call adds a new parameter marked as new to the operation's parameter list,
                // and this happens in every mode because it comes before the create-mode check.
                var param = new QUARATOR.BankOperation.RBankOperationParameter(ScriptState.BankOperation, "#HP_DEBTS");
                param.New = true;
                param.Value = Restrictions.Value;
                ScriptState.BankOperation.Parameters.Add(param);
            }

            if (DistributionDepartmentReportName.Value != null &&
                !string.IsNullOrEmpty(DistributionDepartmentReportName.Value))
            {
                viewModel.DDReportName = DistributionDepartmentReportName.Value;
            }

            if (DistributionDepartmentReportParameters.Value != null &&
                !string.IsNullOrEmpty(DistributionDepartmentReportParameters.Value))
            {
                viewModel.DDReportParameters = DistributionDepartmentReportParameters.Value;
            }

            //здесь может происходить создание нового договора
            if (!pr_isCreateMode())
                return;

            // From here on only create modes continue. If a client is already known, the agreement
            // is made at once and no lookup is started.
            if (ClientID != null && ClientID.GetValue() != null)
            {
                viewModel.MakeNewAgree();
                return;
            }

            // The long-action flag stays on until ChoiceClientTerminated clears it once the lookup
            // ends.
            viewModel.IsLongAction = true;

            viewModel.LongActionText = "Выбор/Создание/Просмотр клиента по договору";
            var ophelpparams = new RNamedNullableValueList();
            // The lookup is started with autosearch set to Y.
            ophelpparams.Add(new RNamedNullableValue("autosearch", new StringWrapper("Y")));
            //по умолчанию открываем справочник ФЛ

            ITypicalOperation phys = RTypicalOperation.GetOperation(TypicalOperationSystemName.ModuleLookUpPhysic);
            // A TypeID of 101 keeps the physical-person lookup and a TypeID of 109 switches to
            // ModuleLookUpJur. Any other type keeps the physical-person lookup chosen above.
            if (Agree.TypeID == 101)
            {
                phys = RTypicalOperation.GetOperation(TypicalOperationSystemName.ModuleLookUpPhysic);
            }
            else if (Agree.TypeID == 109)
            {
                phys = RTypicalOperation.GetOperation(TypicalOperationSystemName.ModuleLookUpJur);
            }
            //запустим активность справочника
            var op = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
            // The handler is attached before Start, so a lookup that ends during Start is still
            // seen.
            op.Terminated += ChoiceClientTerminated;
            op.Start(phys, ophelpparams);
        }

        /// <summary>
        /// Before the shared SetParam runs, this tries in create mode to find a missing client in
        /// the operation itself. Outside create mode it only forwards to SetParam.
        /// </summary>
        private void SetParamLegal(RBaseAgreeViewModel viewModel)
        {
            if (pr_isCreateMode())
            {
                /// В случае если клиент договора еще не задан поищем его в типовой операции
                if (!ClientID.Value.HasValue)
                {
                    // With exactly one document, the client is taken only when that document's
                    // base type ID is 99, and GL_JPID is not consulted. With zero documents or
                    // several, GL_JPID is used if it parses as a decimal. If both fail, ClientID
                    // stays empty and SetParam starts the client lookup.
                    if (ScriptState.BankOperation.OperationDocuments.Count == 1)
                    {
                        if (ScriptState.BankOperation.OperationDocuments[0].PrimaryObjectBaseTypeID == 99)
                            ClientID.Value = ScriptState.BankOperation.OperationDocuments[0].PrimaryObjectID;
                    }
                    else
                    {
                        IBankOperationParameter param = ScriptState.BankOperation.Parameters.Find("GL_JPID");
                        decimal GL_JPID;
                        if (null != param && Decimal.TryParse(param.Value, out GL_JPID))
                            ClientID.Value = GL_JPID;
                    }
                }
                SetParam(viewModel);
            }
            else
                SetParam(viewModel);
        }

        /// <summary>
        /// True only for the two create modes. The edit and read-only modes leave departments
        /// unchanged and never create an agreement.
        /// </summary>
        bool pr_isCreateMode()
        {
            return u_modeOfWork == ModeOfWork.createAgree || u_modeOfWork == ModeOfWork.createSubAgree;
        }

        void ChoiceClientTerminated(IActivity sender)
        {
            // Detaching first means this handler runs at most once for that lookup activity.
            sender.Terminated -= ChoiceClientTerminated;
            // A result that is not an IBankOperationResult becomes null and is handled like a
            // cancelled choice.
            var res = sender.Result.ResultObject as IBankOperationResult;
            var vm = (RBaseAgreeViewModel)ViewModel;
            // Example: the lookup returns client 250, so ClientID becomes 250, the owner is set
            // and the agreement is made. A cancelled or empty choice terminates this whole step.
            // IsLongAction is cleared after both branches.
            if (res != null && res.Value != null)
            {
                ClientID = new NumberWrapper(Convert.ToDecimal(res.Value));

                // The view model's properties are changed on the UI thread. Invoke is synchronous,
                // so the flag below is cleared only after this work finishes.
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate
                {
                    vm.AgreeVM.OwnerID = Convert.ToDecimal(res.Value);
                    // For agreements of TypeID 101, the client-related properties are refreshed
                    // before MakeNewAgree, and the organisation, unit and union list are refreshed
                    // after it.
                    if (Agree.TypeID == 101)
                    {
                        vm.RaisePropertyChanged(() => vm.PhysClient);
                        vm.RaisePropertyChanged(() => vm.ActiveIdentDocsCollection);
                        vm.RaisePropertyChanged(() => vm.ActiveIdentDoc);
                    }
                    ((RBaseAgreeViewModel)ViewModel).MakeNewAgree();
                    if (Agree.TypeID == 101)
                    {
                        vm.RaisePropertyChanged(() => vm.SelectedClientOrganisation);
                        vm.RaisePropertyChanged(() => vm.SelectedLegalUnit);
                        vm.RaisePropertyChanged(() => vm.UnionAgreeList);
                    }
                });
            }
            else
            {
                //прибьет без ответа - если вернул null
                Terminate();
            }
            (vm).IsLongAction = false;
        }
        #endregion
	}
}
