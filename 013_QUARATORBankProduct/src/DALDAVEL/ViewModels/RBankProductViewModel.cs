/*
 * Builds the view model behind the editing screen for one bank product. The constructor stores the
 * edit mode and the product, and the product's setter wires the product's change events into this
 * object. Commands and lookup lists are created on first read and then cached: deposit forms,
 * categories, product groups and enum dictionaries. The product group choice is mapped between a
 * placeholder list entry and a null group on the product. Private fields hold cached lists and
 * selections for the debit, credit, deposit, guarantee and ensuring parts.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QUARATOR.BankProduct.Product;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Money;
using QUARATOR.Interfaces;
using QUARATOR.ModuleInterface;
using QUARATOR.Utility.ExceptionManagment;
using QUARATOR.ViewModel.Core;
using QUARATOR.BankProduct.OperationParameters;
using QUARATOR.BankProduct.Product.NonpersistentValue;
using QUARATOR.Interfaces.Core;
using QUARATOR.AccountPlan.Common;
using QUARATOR.AccountPlan.Models;
using QUARATOR.Card;
using System.Collections.ObjectModel;
using QUARATOR.AccountPlan;
using QUARATOR.Financial.Schedule;
using QUARATOR.TypeManager.Common;
using QUARATOR.BankProduct.ItemViews;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.BankProduct.ConstantValue;
using QUARATOR.Activity.Core;
using QUARATOR.Utility.DBUtility;
using QUARATOR.BankProduct.Common;
using QUARATOR.BankProduct.Interfaces.Product;
using QUARATOR.BankProduct.Interfaces.Ensuring;
using QUARATOR.BankProduct.Interfaces.Account;
using QUARATOR.BankProduct.Entities.AccountProperty;
using System.Data;
using Ensurify;
using QUARATOR.BankProduct.Interfaces.ProductAccount;
using QUARATOR.BankProduct.Interfaces.Core;
using QUARATOR.Collection.Core;
using SWF = System.Windows.Forms;
using QUARATOR.DataExport;
using QUARATOR.Financial.Interfaces.Entities;
using QUARATOR.ViewModel.Framework.Validation.RuleResult;
using QUARATOR.ViewModel.Framework.Validation;
using QUARATOR.Utility.CustomCaching.PredefinedResult;
using QUARATOR.Activity.Framework.Results.UserConfirm;
using QUARATOR.ViewModel.Framework.Helper;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    /// <summary>
    /// Модель представления банковского продукта
    /// </summary>
    public partial class RBankProductViewModel : ViewModel.Core.RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Turns on the standard user confirmation with a question on OK, enables the view, then
        /// stores the edit mode and the product.
        /// </summary>
        public RBankProductViewModel(QUARATOR.Activity.Core.IActivity activity, ViewModel.Core.ViewModelEditMode p_objWorkMode, RProductBase p_objProduct) : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = true;
            IsEnabled = true;

            EditMode = p_objWorkMode;
            // Assigned through the private Product setter, not the field, so the product's
            // PropertyChanged event is subscribed at construction.
            Product = p_objProduct;
        }


        #region Commands
        /// <summary>
        /// Команда "Скрыть параметры группы типовых карточек"
        /// </summary>
        private ICommand objHideGroupTypicalCardParamsCommand;
        /// <summary>
        /// Created on the first read and cached, so every binding gets the same command instance;
        /// the commands below follow the same pattern.
        /// </summary>
        public ICommand HideGroupTypicalCardParamsCommand
        {
            get
            {
                if (null == objHideGroupTypicalCardParamsCommand)
                {
                    // Built with only an execute delegate, so no can-execute check is supplied for
                    // this command.
                    objHideGroupTypicalCardParamsCommand = new RDelegateCommand(HideGroupTypicalCardParamsCommand_Click);
                }

                return objHideGroupTypicalCardParamsCommand;
            }
        }
        /// <summary>
        /// Команда "Показать параметры группы типовых карточек"
        /// </summary>
        private ICommand objShowGroupTypicalCardParamsCommand;
        public ICommand ShowGroupTypicalCardParamsCommand
        {
            get
            {
                if (null == objShowGroupTypicalCardParamsCommand)
                {
                    objShowGroupTypicalCardParamsCommand = new RDelegateCommand(ShowGroupTypicalCardParamsCommand_Click);
                }

                return objShowGroupTypicalCardParamsCommand;
            }
        }

        /// <summary>
        /// Команда "Установить порядок погашения для всех"
        /// </summary>
        private ICommand objSetForAllRepaymentOrderCommand;
        public ICommand SetForAllRepaymentOrderCommand
        {
            get
            {
                if (null == objSetForAllRepaymentOrderCommand)
                {
                    // The second delegate is the can-execute check, so the bound control's enabled
                    // state follows SetForAllRepaymentOrderCommand_CanClick.
                    objSetForAllRepaymentOrderCommand = new RDelegateCommand(SetForAllRepaymentOrderCommand_Click, SetForAllRepaymentOrderCommand_CanClick);
                }

                return objSetForAllRepaymentOrderCommand;
            }
        }

        /// <summary>
        /// Команда "Добавить условия для МОП"
        /// </summary>
        private ICommand objAddConditionsForMOPCommand;
        public ICommand AddConditionsForMOPCommand
        {
            get
            {
                if (null == objAddConditionsForMOPCommand)
                {
                    objAddConditionsForMOPCommand = new RDelegateCommand(AddConditionsForMOPCommand_Click, AddConditionsForMOPCommand_CanClick);
                }

                return objAddConditionsForMOPCommand;
            }
        }
        /// <summary>
        /// Команда "Удалить условия для МОП"
        /// </summary>
        private ICommand objDelConditionsForMOPCommand;
        public ICommand DelConditionsForMOPCommand
        {
            get
            {
                if (null == objDelConditionsForMOPCommand)
                {
                    objDelConditionsForMOPCommand = new RDelegateCommand(DelConditionsForMOPCommand_Click, DelConditionsForMOPCommand_CanClick);
                }

                return objDelConditionsForMOPCommand;
            }
        }

        
        /// <summary>
        /// Команда "Добавить период отсрочки дебета"
        /// </summary>
        private ICommand objAddDebtRepaymentPeriodCommand;
        public ICommand AddDebtRepaymentPeriodCommand
        {
            get
            {
                if (null == objAddDebtRepaymentPeriodCommand)
                {
                    objAddDebtRepaymentPeriodCommand = new RDelegateCommand(AddDebtRepaymentPeriodCommand_Click, AddDebtRepaymentPeriodCommand_CanClick);
                }

                return objAddDebtRepaymentPeriodCommand;
            }
        }
        /// <summary>
        /// Команда "Удалить период отсрочки дебета"
        /// </summary>
        private ICommand objDelDebtRepaymentPeriodCommand;
        public ICommand DelDebtRepaymentPeriodCommand
        {
            get
            {
                if (null == objDelDebtRepaymentPeriodCommand)
                {
                    objDelDebtRepaymentPeriodCommand = new RDelegateCommand(DelDebtRepaymentPeriodCommand_Click, DelDebtRepaymentPeriodCommand_CanClick);
                }

                return objDelDebtRepaymentPeriodCommand;
            }
        }

        /// <summary>
        /// Команда "Добавить отчет по продукту"
        /// </summary>
        private ICommand objAddProductReportCommand;
        public ICommand AddProductReportCommand
        {
            get
            {
                if (null == objAddProductReportCommand)
                {
                    // Only an execute delegate is given, unlike the delete-report command, which
                    // also passes DeleteProductReport_CanClick.
                    objAddProductReportCommand = new RDelegateCommand(AddProductReport_Click);
                }

                return objAddProductReportCommand;
            }
        }
        /// <summary>
        /// Команда "Удалить отчет по продукту"
        /// </summary>
        private ICommand objDeleteProductReportCommand;
        public ICommand DeleteProductReportCommand
        {
            get
            {
                if (null == objDeleteProductReportCommand)
                {
                    objDeleteProductReportCommand = new RDelegateCommand(DeleteProductReport_Click, DeleteProductReport_CanClick);
                }

                return objDeleteProductReportCommand;
            }
        }

        /// <summary>
        /// Команда "Добавить счет для учета продукта"
        /// </summary>
        private ICommand objAddProductAccountCommand;
        public ICommand AddProductAccountCommand
        {
            get
            {
                if (null == objAddProductAccountCommand)
                {
                    objAddProductAccountCommand = new RDelegateCommand(AddProductAccount_Click);
                }

                return objAddProductAccountCommand;
            }
        }
        /// <summary>
        /// Команда "Удалить счет для учета продукта"
        /// </summary>
        private ICommand objDeleteProductAccountCommand;
        public ICommand DeleteProductAccountCommand
        {
            get
            {
                if (null == objDeleteProductAccountCommand)
                {
                    // Built with one delegate, so unlike the report delete command it has no
                    // can-execute check.
                    objDeleteProductAccountCommand = new RDelegateCommand(DeleteProductAccount_Click);
                }

                return objDeleteProductAccountCommand;
            }
        }
        #endregion

        #region Subordinates

        private RSubordinatesProductProxyCollection objAvailableSubordinatesProductList;
        /// <summary>
        /// Private lazy property: the collection is built and loaded on the first read, and that
        /// same instance is returned on every later read.
        /// </summary>
        private RSubordinatesProductProxyCollection AvailableSubordinatesProductList
        {
            get
            {
                if(null==objAvailableSubordinatesProductList)
                {
                    // Built from the current Product and SubordinatesCategories, then Load runs
                    // once. Later changes to either are not picked up unless the setter replaces
                    // the field; assigning null makes the next read rebuild and reload it.
                    objAvailableSubordinatesProductList = new RSubordinatesProductProxyCollection(Product, SubordinatesCategories);
                    objAvailableSubordinatesProductList.Load();
                }
                return objAvailableSubordinatesProductList;
            }
            // Replaces the cached collection directly; no change notification is raised.
            set { objAvailableSubordinatesProductList = value; }
        }

        #endregion

        #region System fields
        private List<INamedValue> objFormDepositList;
        /// <summary>
        /// Список возможных форм для Формы вклада
        /// </summary>
        public List<INamedValue> FormDepositList
        {
            get
            {
                if (null == objFormDepositList)
                {
                    // Looks up the product attribute named FormDeposit. If that attribute or its
                    // PossibleValues is null, the field stays null, the getter returns null, and
                    // the lookup is retried on the next read.
                    IAttributeValue objAttr = this.Product.GetSpecificAttribute<IAttributeValue>("FormDeposit");
                    if (null != objAttr)
                    {
                        INamedValueCollection objCol = objAttr.PossibleValues;
                        if (null != objCol)
                        {
                            // Copies the possible values into a new list sorted by Name, e.g.
                            // values named C, A, B come back as A, B, C.
                            objFormDepositList = objCol.OrderBy(entry => entry.Name).ToList();
                        }
                    }
                }
                return objFormDepositList;
            }
            private set
            {
                // Unlike the lazy fill in the getter, assigning here raises PropertyChanged so
                // bindings refresh.
                objFormDepositList = value;
                RaisePropertyChanged(() => FormDepositList);
            }
        }

        private List<INamedValue> objSpecialConditions;
        /// <summary>
        /// Список возможных Особых условий "Таймера"
        /// </summary>
        public List<INamedValue> SpecialConditions
        {
            get
            {
                if (null == objSpecialConditions)
                {
                    // Same lazy lookup as FormDepositList, but for the attribute named TOCC; a
                    // missing attribute or value set leaves the list null and retried on the next
                    // read.
                    IAttributeValue objAttr = this.Product.GetSpecificAttribute<IAttributeValue>("TOCC");
                    if (null != objAttr)
                    {
                        INamedValueCollection objCol = objAttr.PossibleValues;
                        if (null != objCol)
                        {
                            objSpecialConditions = objCol.OrderBy(entry => entry.Name).ToList();
                        }
                    }
                }
                return objSpecialConditions;
            }
            private set
            {
                objSpecialConditions = value;
                RaisePropertyChanged(() => SpecialConditions);
            }
        }

        private List<INamedValue> objCategories;
        /// <summary>
        /// Возможные категрии продуктов 
        /// </summary>
        public List<INamedValue> Categories
        {
            get
            {
                if (null == objCategories)
                {
                    // Uses the product's indexer instead of GetSpecificAttribute. There is no
                    // setter, so once filled the list is kept for the life of this view model.
                    IAttributeValue objAttr = this.Product["Category"];
                    if (null != objAttr)
                    {
                        INamedValueCollection objCol = objAttr.PossibleValues;
                        if (null != objCol)
                        {
                            // Sorted by Name like the other attribute-based lists.
                            objCategories = objCol.OrderBy(entry => entry.Name).ToList();
                        }
                    }
                }
                return objCategories;
            }
        }
        #endregion

        #region Products

        private RProductBase objProduct;
        /// <summary>
        /// Описание банковского продукта
        /// </summary>
        public RProductBase Product
        {
            get
            {
                return objProduct;
            }
            private set
            {
                // The old product is unsubscribed first, so a replaced product no longer reaches
                // Product_PropertyChanged. Re-assigning the same product still leaves only one
                // subscription.
                if (null != objProduct)
                    objProduct.PropertyChanged -= new PropertyChangedEventHandler(Product_PropertyChanged);
                objProduct = value;
                if (null != objProduct)
                    objProduct.PropertyChanged += new PropertyChangedEventHandler(Product_PropertyChanged);
                // Raised after the handler is moved, so listeners see the new product already
                // wired.
                RaisePropertyChanged(() => Product);
            }
        }
        /// <summary>
        /// Определяет что представлениюе находится в режиме редактирования
        /// </summary>
        public bool IsEditOrNewObject
        {
            // Extends the edit and new checks to the CreateNewAsCopy mode.
            get { return this.IsEditObject || this.IsNewObject || EditMode == ViewModelEditMode.CreateNewAsCopy; }
        }
        private List<RProductGroup> objBankProductGroupList;
        public List<RProductGroup> BankProductGroupList
        {
            get
            {
                // Built once; later reads return the cached list even if the product's type
                // changes.
                if (null == objBankProductGroupList)
                {
                    List<RProductGroup> objSourceList;
                    // The source pool depends on TypeID: exactly 170 gives the natural-person
                    // pool, and any other value falls to the legal-person pool.
                    if (IsNaturalPersonBankProduct)
                    {
                        objSourceList = RBankProductCollectionPull.NaturalPersonBankProductGroupList;
                    }
                    else
                    {
                        objSourceList = RBankProductCollectionPull.LegalPersonBankProductGroupList;
                    }
                    var objTmpBankProductGroup = new RProductGroup();
                    // ToList creates a new list, so inserting the placeholder below does not
                    // change the shared pool list in RBankProductCollectionPull.
                    objBankProductGroupList = objSourceList.OrderBy(entry => entry.Name).ToList();
                    // Placeholder entry shown as the "not set" choice; it is flagged New and
                    // Deleted and is not taken from the pool.
                    objTmpBankProductGroup.Name = "<Не задана>";
                    objTmpBankProductGroup.New = true;
                    objTmpBankProductGroup.Deleted = true;
                    // Inserted after sorting so it stays first regardless of names, e.g. a pool of
                    // Retail, Basic becomes <Не задана>, Basic, Retail.
                    objBankProductGroupList.Insert(0, objTmpBankProductGroup);
                }
                return objBankProductGroupList;
            }
        }

        public RProductGroup BankProductGroup
        {
            get
            {
                // Returns the product's own group object when set; it is not looked up in
                // BankProductGroupList.
                RProductGroup objGroup = this.Product.Group;
                if (null == objGroup)
                {
                   // With no group on the product, returns the first list entry whose ID is 0, so
                   // the selector shows the "not set" choice. BankProductGroupList must contain
                   // such an entry, or indexing [0] on the empty result throws.
                   objGroup = BankProductGroupList.Where(entry => entry.ID == 0).ToList()[0];
                }
                return objGroup;
            }
            set
            {
                // Only IDs above 0 are stored on the product. Any other ID, such as the ID 0 entry
                // the getter falls back to, clears Product.Group to null. Choosing the placeholder
                // therefore reads back as the placeholder again.
                if (value.ID > 0)
                {
                    this.Product.Group = value;
                }
                else
                {
                    this.Product.Group = null;
                }
                // Raised on every assignment, including when the group is cleared.
                RaisePropertyChanged(() => BankProductGroup);
            }
        }

        public RCurrencyCollection CurrencyCollection
        {
            get
            {
                // Returns the shared static servicing-currency collection on each read; nothing is
                // cached in this view model.
                return RCurrencyCollection.CurrencyServicingCollection;
            }
        }

        public bool IsNaturalPersonBankProduct
        {
            get
            {
                // True only for TypeID 170; BankProductGroupList uses this flag to pick its source
                // pool.
                return this.Product.TypeID == 170;
            }
        }
        public bool IsLegalPersonBankProduct
        {
            get
            {
                // True only for TypeID 180. Both flags are false for any other TypeID, although
                // BankProductGroupList then still uses the legal-person pool.
                return this.Product.TypeID == 180;
            }
        }

        private IDictionary<RPosibleLinkingCard, string> objPosibleLinkingCardList;
        public IDictionary<RPosibleLinkingCard, string> PosibleLinkingCardList
        {
            get
            {
                if (objPosibleLinkingCardList == null)
                {
                    // Built once from the RPosibleLinkingCard enum through
                    // EnumUtility.GetDictionary, pairing each member with its string, then reused
                    // on every read.
                    objPosibleLinkingCardList = EnumUtility.GetDictionary<RPosibleLinkingCard>();
                }

                return objPosibleLinkingCardList;
            }
        }

        private IDictionary<RBankGuaranteesAmountDefaultTypes, string> objBankGuaranteesAmountDefaultTypes;
        public IDictionary<RBankGuaranteesAmountDefaultTypes, string> BankGuaranteesAmountDefaultTypes
        {
            get
            {
                if (objBankGuaranteesAmountDefaultTypes == null)
                {
                    // Same lazy enum-to-string dictionary as PosibleLinkingCardList, built from
                    // RBankGuaranteesAmountDefaultTypes.
                    objBankGuaranteesAmountDefaultTypes = EnumUtility.GetDictionary<RBankGuaranteesAmountDefaultTypes>();
                }

                return objBankGuaranteesAmountDefaultTypes;
            }
        }

        #endregion



        #region DebetProduct

        #region Common

        /// <summary>
        /// Debit-product lookup caches start as null, because the constructor sets none of them.
        /// </summary>
        private List<IStandardCollectionItem> objTaxBonanzaList;

        private IDictionary<RSoldTypicalAgreeClassifier, string> objSoldTypicalAgreeClassifierList;

        private IDictionary<RContractTerms, string> objContractTermsList;

        private IDictionary<RDifferentialPaymentMethod, string> objDifferentialPaymentMethodList;

        private List<IStandardCollectionItem> objDurationUnitTypeList;

        private List<IStandardCollectionItem> objDurationUnitTypeWithSuffixList;

        /// <summary>
        /// Both the category list and the single selected category are held here, kept apart from
        /// the attribute-based Categories list above.
        /// </summary>
        private List<INamedValue> objSubordinatesCategories;

        private INamedValue objSubordinatesCategory;

        #region SubordinatesProducts

        /// <summary>
        /// Per-item view models for subordinate products, kept separate from the proxy collection
        /// loaded in AvailableSubordinatesProductList.
        /// </summary>
        private List<RSubordinatesProductsVM> objSubordinatesProductsVMList;

        #endregion
        #region Reports

        /// <summary>
        /// The report currently selected, kept alongside the full list of report view models in the
        /// next field.
        /// </summary>
        private RProductReportVM objProductReport;

        private List<RProductReportVM> objProductReportVMList;

        /// <summary>
        /// Backing flag, apart from the IsEnabled value that the constructor sets to true.
        /// </summary>
        private bool bIsEnabled;

        private RNamedNullableValueListBase objReportSelectorOperationParameterList;
        #endregion
        #region CardEditorProduct

        /// <summary>
        /// Visibility flag for the typical card group parameters, next to the hide and show group
        /// commands defined above.
        /// </summary>
        private bool bIsShowGroupTypicalCardParams;

        private List<RGroupCardParamLink> objAvailableToLinkTipicalCardGroups;
        #endregion

        #region AccountsProduct

        /// <summary>
        /// Selected account and the observable list of product accounts; ObservableCollection
        /// notifies bindings when items are added or removed.
        /// </summary>
        private RProductAccountVM objSelectedProductAccount;

        private ObservableCollection<RProductAccountVM> objProductAccountVMList;

        private List<RAccountingPlanAccount> objAccountIICollection;
        #endregion

        #region Guarantees

        private List<IStandardCollectionItem> objAccountCBClassifierList;
        #endregion

        #region Credit product

        /// <summary>
        /// Credit-specific part of the product, stored separately from the Product reference.
        /// </summary>
        private RCreditProductPart objCreditProductPart;

        private IDictionary<RMethodOfCreditTypes, string> objPosibleCreditMethods;

        private IDictionary<RCreditRestrictionsTypes, string> objPosibleCreditSumRestrictions;

        private List<IStandardCollectionItem> objLoanQualityCategoryList;

        #region PeriodOfRepaymentCredit

        /// <summary>
        /// Short account views chosen for debt and overdue debt within the repayment period
        /// settings.
        /// </summary>
        private RProductAccountShortVM objSelectedDebtAccount;

        private RProductAccountShortVM objSelectedOverdueDebtAccount;

        private List<IStandardCollectionItem> objTypeOfRepaymentScheduleList;

        private IDictionary<RAnnuityFormulaTypes, string> objAnnuityFormulaTypeList;

        private IDictionary<RScheduleSumRoundingTypes, string> objScheduleSumRoundingTypesList;

        private IDictionary<RDateCorrectionMethodsExtended, string> objScheduleLoanDateCorrectionMethodList;

        private IDictionary<RAdvancedRepaymentOrderTypes, string> objAdvancedRepaymentOrderTypeList;

        private List<RProductAccountShortVM> objRegisteredProductAccountTypes;

        private List<IStandardCollectionItem> objLoanFixPeriodStartMethodEventList;

        private IDictionary<RAccrualAccountInterestPeriodStartType, string> objPeriodStartTypeList;

        private IDictionary<RAccrualStartTypes, string> objPeriodCountStartTypeList;

        private IDictionary<RRepayStartTypes, string> objLoanRepayPeriodStartTypeList;

        private IDictionary<RUsingTypesThresholdSumRepayPeriod, string> objUsingThresholdSumRepayPeriodList;

        /// <summary>
        /// Selected repayment period plus its observable list and toolbar items; the add and delete
        /// debt period commands above have their own can-execute checks.
        /// </summary>
        private RPeriodOfRepaymentCredits objSelectedPeriodOfRepaymentCredit;

        private ObservableCollection<RPeriodOfRepaymentCredits> objPeriodOfRepaymentCreditsList;

        /// <summary>
        /// The toolbar holds object items, so mixed control types can share one collection.
        /// </summary>
        private ObservableCollection<object> objPeriodOfRepaymentCreditsToolbarItems;

        private List<RNamedListOfChoice> objAvailableNamedListOfValuesForCompulsoryPaymentList;


        private List<RNamedListOfChoice> objAvailableGracePeriodSchemaChoiceList;

        private List<IStandardCollectionItem> objDurationUnitTypeEndOfAgreeList;

        #endregion Period of repayment credits

        #region ConditionsForMOPForCredit

        /// <summary>
        /// Short account views chosen for debt interest and debt fee within the MOP conditions.
        /// </summary>
        private RProductAccountShortVM objSelectedDebtInterestAccount;

        private RProductAccountShortVM objSelectedDebtFeeAccount;

        private ObservableCollection<object> objConditionsForMOPToolbarItems;

        /// <summary>
        /// Selected MOP condition and its observable list, paired with the add and delete MOP
        /// condition commands above.
        /// </summary>
        private RConditionsForMOP objSelectedConditionsForMOP;

        private ObservableCollection<RConditionsForMOP> objConditionsForMOPList;

        #endregion Conditions for MOP

        #region CommonConfigurationRepayment

        private List<IStandardCollectionItem> objTypeOfRepaymentScheduleInterestList;

        private IDictionary<RTimeOfRepaymentDebtTypes, string> objTimeOfRepaymentDebtTypeList;

        private List<IStandardCollectionItem> objInterestFixPeriodStartMethodList;

        /// <summary>
        /// Repayment type view models with the current selection; the toolbar items and setup view
        /// model for repayment on credit sit next to them.
        /// </summary>
        private List<RRepaymentTypeVM> objRepaymentTypeVMList;

        private RRepaymentTypeVM objSelectedRepaymentType;

        private ObservableCollection<object> objRepaymentOrderToolbarItems;

        private RSettignUpRepaymentOnCreditVM objSelectedSettignUpRepaymentOnCredit;
        #endregion Common configuration repayment 
        #endregion Credit product

        #region BankGuarantees product

        /// <summary>
        /// Bank guarantee part of the product, held like the credit and deposit parts.
        /// </summary>
        private RBankGuaranteesProductPart objBankGuaranteesProduct;
        #endregion bank guarantees product 

        #region Deposit product

        #region PartCommon

        /// <summary>
        /// Deposit-specific part of the product, with the enum dictionaries and lookup lists for
        /// deposit options next to it.
        /// </summary>
        private RDepositProductPart objDepositProductPart;

        private IDictionary<RPossibilityOfWarrantDepositTypes, string> objPossibilityOfWarrantDepositList;

        private List<IStandardCollectionItem> objAvailableInpaymentTypeList;

        private IDictionary<RWithdrawalTypes, string> objWithdrawalTypeList;

        private List<IStandardCollectionItem> objAccountingCapitalizedInterestTypeList;

        /// <summary>
        /// Nullable value list used as an operation parameter, of the same type as the report
        /// selector list.
        /// </summary>
        private RNamedNullableValueListBase objRenewingProductSelectorOperationParameterList;
        #endregion

        #region PartClients

        #region AccrualPartialWithdrawalInterest

        private List<IStandardCollectionItem> objInterestPaymentOrderTypeList;

        #endregion

        #region AccrualPeriodInterest

        private List<IStandardCollectionItem> objInterestPaymentPeriodStartMethodEventList;

        /// <summary>
        /// Date correction dictionary for interest, built on RDateCorrectionMethods rather than the
        /// extended enum used for loan schedules.
        /// </summary>
        private IDictionary<RDateCorrectionMethods, string> objInterestDateCorrectionMethodList;

        #endregion
        #endregion

        #endregion deposit product

        #region Ensuring product

        #region PartCommon

        /// <summary>
        /// Ensuring-specific part of the product, with its possible ensuring types and quality
        /// lists.
        /// </summary>
        private REnsuringProductPart objEnsuringProductPart;

        private List<IStandardCollectionItem> objPossibilityTypesOfEnsuringList;
        #endregion

        #region PartCollateralProvisions

        private List<IStandardCollectionItem> objAvailableEnsuringQualityList;
        #endregion
        #endregion Ensuring product

        #endregion
        #endregion



        #region NominalAccount
        /// <summary>
        /// Has no access modifier, so it is private to the class by C# default.
        /// </summary>
        List<RProductNominalAccountDocumentType> objProductNominalAccountDocumentTypeCollection;
        #endregion NominalAccount
    }

}
