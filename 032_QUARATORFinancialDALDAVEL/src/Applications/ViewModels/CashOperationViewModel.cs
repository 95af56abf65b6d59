/*
 * Backs the cash operation screen and keeps the enabled and visible state of its incoming and
 * outgoing treasure controls, the save button and the client attribute fields. Most "enabled"
 * setters store the requested value ANDed with the current edit mode at assignment time, so
 * IsEditMode must be set before them. Later edit-mode changes do not recompute stored flags or
 * raise notifications for the properties derived from it. The client source document, the
 * additional operation info and the exchange-rate activity are built lazily on first read and
 * cached. Loading an existing client document also copies its saved sums into the incoming and
 * outgoing treasure turnovers, so OperationDocument and IsFirstStart must be set before ClientDoc
 * is first read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.BankOperation;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.OperationEngine;
using QUARATOR.Business.Payment;
using QUARATOR.Collection;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Address;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления кассовой операции
    /// </summary>
    public partial class CashOperationViewModel : RBaseEditablePhaseViewModel
    {
        #region Constant
        public const string HP_TYPE_CURRRATE = "#HP_TYPE_CURRRATE";

        /// <summary>
        /// По наличию скрипта частичного отката на операторе определяем факт того что нужно делать стандартный откат, 
        /// или оставлять форму в активном состоянии
        /// </summary>
        public const string PARTIAL_ROLLBACK_FLAG = "PartialRollbackFlag";
        #endregion
        #region Private
        private IOperationEngineActivity getClientActivity;
        bool AdjustmentTreasure; // флаг наличия экранной формы корректировок
        bool InOutTreasureEqual; // флаг равенства вх-исх кассовых валют (отображаем или нет корректировки)
        /// <summary>
        /// Public, so code that writes this field directly skips the edit-mode check that the
        /// EditAttributeClient setter applies.
        /// </summary>
        public bool editAttributeClient;
        bool bIsNew;
        /// <summary>
        /// Drives IsReadOnly, IsEnabled, CancelButtonText and ExchangeRateEnabled, and gates every
        /// "enabled" setter below when they are assigned.
        /// </summary>
        bool bIsEditMode;
        bool isEnabledBtnSave;
        Visibility visInfo;
        /// <summary>
        /// In this part each of these enabled fields is assigned only in its property setter, which
        /// stores the requested value ANDed with IsEnabled.
        /// </summary>
        bool isEnabledInTreasure;
        bool isEnabledInTreasureState;
        bool isEnabledOutTreasure;
        bool isEnabledOutTreasureState;
        bool isEnabledOutAmountType;
        Visibility isVisOutAmountType;
        bool isEnabledInAmountType;
        Visibility isVisOutSum;
        bool isEnabledInCurrency;
        bool isEnabledOutCurrency;
        Visibility isVisOutCurrency;

        /// <summary>
        /// Флаг первого входа для заполнения сумм транзакций
        /// </summary>
        bool isFirstStart;

        /// <summary>
        /// Документ по операции клиента
        /// </summary>
        RClientSourceDoc objClientDoc;

        /// <summary>
        /// Текущая операция
        /// </summary>
        COperation objSelectedOperation;

        /// <summary>
        /// Выбранный курс обмена 
        /// </summary>
        public RExchangeRate selectedExchangeRate;

        /// <summary>
        /// Расчитывается ли в данный момент
        /// </summary>
        bool bCalculateIsOk;
        #endregion
        #region Protected
        /// <summary>
        /// Created on first read and reused afterwards, so every caller shares one activity
        /// instance.
        /// </summary>
        private SetExchangeRateByTreeActivity ExchangeRateByTreeActivity
        {
            get
            {
                if (exchangeRateByTreeActivity == null)
                {
                    exchangeRateByTreeActivity =  new SetExchangeRateByTreeActivity();
                }
                return exchangeRateByTreeActivity;
            } 
  	        // Assigning null makes the next read build a fresh activity.
  	        set { exchangeRateByTreeActivity = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Confirmation goes through the standard user-confirm framework without an extra question
        /// on OK. The exchange rate starts as a non-null object and the calculation flag starts
        /// false. Then the operation list is built.
        /// </summary>
        public CashOperationViewModel(IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
            // Rate objects are built here from the value 0 rather than left null, so code reading
            // SelectedExchangeRate right after construction gets an object.
            SelectedExchangeRate = new RExchangeRate(0);
            CalculateIsOk = false;
            CreateOperationList();
        }
        #endregion

        #region Public

        #region Properties

        #region Variable

        public System.Nullable<decimal> DefaultClientResident { get; set; }
        /// <summary>
        /// Ид дерева курсов с инвертированным курсом переоценки
        /// </summary>
        public System.Nullable<decimal> ExchangeRateTreeID { get; set; }
        /// <summary>
        /// Разрешить редактирование атрибутов клиента
        /// </summary>
        public bool EditAttributeClient
        {
            get
            {
                return editAttributeClient;
            }
            set
            {
                // The edit mode is checked only at assignment. Setting true while not editing
                // stores false, and switching IsEditMode to true afterwards leaves it false until
                // the property is assigned again.
                editAttributeClient = value && bIsEditMode;
            }
        }
        public List<string> ListOperationsID
        {
            get;
            set;
        }
        /// <summary>
        /// Флаг нового документа
        /// </summary>
        public bool IsNew
        {
            get { return bIsNew; }
            set
            {
                bIsNew = value;
                // Only "IsNew" is announced. Nothing else is recomputed.
                RaisePropertyChanged("IsNew");
            }
        }
        /// <summary>
        /// Флаг редактируемости операции
        /// </summary>
        public bool IsEditMode
        {
            get { return bIsEditMode; }
            set
            {
                // Stores the mode and announces only "IsEditMode". IsReadOnly, IsEnabled,
                // CancelButtonText and ExchangeRateEnabled get no change notification, and the
                // already stored enabled flags keep their old values.
                bIsEditMode = value;
                RaisePropertyChanged("IsEditMode");
            }
        }
        public bool IsReadOnly
        {
            get
            {
                // Exact inverse of IsEditMode. IsEnabled inverts it again, so IsEnabled always
                // equals IsEditMode.
                return !(IsEditMode);
            }
        }
        public bool IsEnabled
        {
            get
            {
                return !(IsReadOnly);
            }
        }
        public string CancelButtonText
        {
            get
            {
                // Read-only screens show "Закрыть" (close) and editable ones "Отменить" (cancel).
                if (IsReadOnly)
                    return "Закрыть";
                else
                    return "Отменить";
            }
        }
        public bool ExchangeRateEnabled
        {
            get
            {
                // The rate can be edited by hand only when no exchange-rate tree is configured and
                // the screen is editable. For example, with ExchangeRateTreeID = 5 this returns
                // false even in edit mode.
                if (!ExchangeRateTreeID.HasValue && IsEnabled)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Флаг выбранной операции
        /// </summary>
        public bool IsOperationSelected
        {
            get
            {
                // Any non-null SelectedOperation counts as selected.
                if (this.SelectedOperation != null)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Доступность кнопки Сохранения документа
        /// </summary>
        public bool IsEnabledBtnSave
        {
            get
            {
                return isEnabledBtnSave;
            }
            set
            {
                // Requesting true while read-only stores false. The ClientDoc setter always forces
                // this flag to false.
                isEnabledBtnSave = value && IsEnabled;
                RaisePropertyChanged("IsEnabledBtnSave");
            }
        }
        /// <summary>
        /// Видимость информационного окна
        /// </summary>
        public Visibility VisInfo
        {
            get
            {
                return visInfo;
            }
            set
            {
                visInfo = value;
                RaisePropertyChanged("VisInfo");
                
            }
        }

        public bool IsEnabledTreasureBtn
        {
            get
            {
                // With no selected transaction the button is disabled.
                if(SelectedTreasureTransaction != null)
                {
                    // A transaction typed "Расход" (expense) is checked on the debit turnover of
                    // its treasure, and every other type on the credit turnover. The button is
                    // enabled when that turnover registers nominals or pieces. Both flags false
                    // gives false.
                    if(SelectedTreasureTransaction.TypeAction == "Расход")
                    {
                        // Treasure and its turnover are dereferenced without null checks, so a
                        // selected transaction must carry them.
                        if(!SelectedTreasureTransaction.Treasure.DebitTreasureTurnover.NominalRegister && !SelectedTreasureTransaction.Treasure.DebitTreasureTurnover.PiecesRegister)
                            return false;
                        else
                            return true;
                    }
                    else
                    {
                        if(!SelectedTreasureTransaction.Treasure.CreditTreasureTurnover.NominalRegister && !SelectedTreasureTransaction.Treasure.CreditTreasureTurnover.PiecesRegister)
                            return false;
                        else
                            return true;
                    }
                }
                return false;
            }
        }
        public Visibility VisInTreasureBtn
        {
            get
            {
                // Stays collapsed until both the incoming state and the incoming treasure are
                // chosen.
                if(SelectedInTreasureState != null && SelectedInTreasure != null)
                {
                    // Hidden when the state category ID and the treasure category ID are both 1.
                    // Otherwise shown if either enumeration flag is true. For example, state
                    // category 1 with treasure category 2 and nominal enumeration on gives
                    // Visible, while category 1 with 1 gives Collapsed whatever the flags are.
                    if(!(SelectedInTreasureState.TreasureCategoryStateID == 1 && SelectedInTreasure.Category.ID == 1) && (SelectedInTreasureState.IsNominalEnumeration == true || SelectedInTreasureState.IsNumberedEnumeration == true))
                    {
                        return Visibility.Visible;
                    }
                }
                return Visibility.Collapsed;
            }
        }
        public Visibility VisOutTreasureBtn
        {
            get
            {
                if(SelectedOutTreasureState != null && SelectedOutTreasure != null)
                {
                    // Same rule as VisInTreasureBtn, applied to the outgoing state and treasure.
                    if(!(SelectedOutTreasureState.TreasureCategoryStateID == 1 && SelectedOutTreasure.Category.ID == 1) && (SelectedOutTreasureState.IsNominalEnumeration == true || SelectedOutTreasureState.IsNumberedEnumeration == true))
                    {
                        return Visibility.Visible;
                    }
                }
                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Доступность входящего казначейства
        /// </summary>
        public bool IsEnabledInTreasure
        {
            get
            {
                return isEnabledInTreasure;
            }
            set
            {
                // Same gating as the other enabled setters. The incoming treasure can be enabled
                // only while the screen is editable.
                isEnabledInTreasure = value && IsEnabled;
                RaisePropertyChanged("IsEnabledInTreasure");
            }
        }
        /// <summary>
        /// Доступность входящего казначейства
        /// </summary>
        public bool IsEnabledInTreasureState
        {
            get
            {
                return isEnabledInTreasureState;
            }
            set
            {
                // Gated by IsEnabled at assignment, like the treasure flag above.
                isEnabledInTreasureState = value && IsEnabled;
                RaisePropertyChanged("IsEnabledInTreasureState");
            }
        }
        /// <summary>
        /// Доступность исходящего казначейства
        /// </summary>
        public bool IsEnabledOutTreasure
        {
            get
            {
                return isEnabledOutTreasure;
            }
            set
            {
                // Outgoing side. The stored value is false whenever the screen is read-only at the
                // moment of assignment.
                isEnabledOutTreasure = value && IsEnabled;
                RaisePropertyChanged("IsEnabledOutTreasure");
            }
        }
        /// <summary>
        /// Доступность исходящего казначейства
        /// </summary>
        public bool IsEnabledOutTreasureState
        {
            get
            {
                return isEnabledOutTreasureState;
            }
            set
            {
                isEnabledOutTreasureState = value && IsEnabled;
                RaisePropertyChanged("IsEnabledOutTreasureState");
            }
        }
        /// <summary>
        /// Доступность вида суммы в исходящем казначействе
        /// </summary>
        public bool IsEnabledOutAmountType
        {
            get
            {
                return isEnabledOutAmountType;
            }
            set
            {
                // Only availability is gated. Its visibility, IsVisOutAmountType, is stored as
                // given.
                isEnabledOutAmountType = value && IsEnabled;
                RaisePropertyChanged("IsEnabledOutAmountType");
            }
        }
        /// <summary>
        /// Видимость вида суммы в исходящем казначействе
        /// </summary>
        public Visibility IsVisOutAmountType
        {
            get
            {
                return isVisOutAmountType;
            }
            set
            {
                // Visibility setters are not gated by edit mode, so a control can be visible but
                // disabled.
                isVisOutAmountType = value;
                RaisePropertyChanged("IsVisOutAmountType");
            }
        }
        /// <summary>
        /// Доступность вида суммы во входящем казначействе
        /// </summary>
        public bool IsEnabledInAmountType
        {
            get
            {
                return isEnabledInAmountType;
            }
            set
            {
                // Gated by IsEnabled at assignment, like the other availability flags.
                isEnabledInAmountType = value && IsEnabled;
                RaisePropertyChanged("IsEnabledInAmountType");
            }
        }
        /// <summary>
        /// Видимость фактической суммы
        /// </summary>
        public Visibility IsVisOutSum
        {
            get
            {
                return isVisOutSum;
            }
            set
            {
                // Stored as given, with no edit-mode gating.
                isVisOutSum = value;
                RaisePropertyChanged("IsVisOutSum");
            }
        }
        /// <summary>
        /// Доступность вх. валюты для редактирования
        /// </summary>
        public bool IsEnabledInCurrency
        {
            get
            {
                return isEnabledInCurrency;
            }
            set
            {
                // The currency flags follow the same rule: value ANDed with IsEnabled, then a
                // change notification.
                isEnabledInCurrency = value && IsEnabled;
                RaisePropertyChanged("IsEnabledInCurrency");
            }
        }
        /// <summary>
        /// Доступность исх. валюты для редактирования
        /// </summary>
        public bool IsEnabledOutCurrency
        {
            get
            {
                return isEnabledOutCurrency;
            }
            set
            {
                isEnabledOutCurrency = value && IsEnabled;
                RaisePropertyChanged("IsEnabledOutCurrency");
            }
        }
        /// <summary>
        /// Видимость исх. валюты
        /// </summary>
        public Visibility IsVisOutCurrency
        {
            get
            {
                return isVisOutCurrency;
            }
            set
            {
                // Stored as given. Only the enabled flag for this currency is gated.
                isVisOutCurrency = value;
                RaisePropertyChanged("IsVisOutCurrency");
            }
        }
        /// <summary>
        /// Режим работы кассира
        /// </summary>
        protected RCashierWorkingRegimes CashierWorkRegime
        {
            get
            {
                // Falls back to a freshly constructed regime object when the department has no
                // depository department. A new object is built on every read, so results are not
                // cached.
                var mode = new RCashierWorkingRegimes();
                // ScriptState.Department is dereferenced directly and must be set before this
                // property is read.
                IDepartment TypicalOperationDepartment = ScriptState.Department.DepositoryForDepartment;
                if(TypicalOperationDepartment != null)
                {
                    mode = TypicalOperationDepartment.CashierWorkingRegime;
                }
                return mode;
            }
        }

        /// <summary>
        /// Backing field for ExchangeRateByTreeActivity. It stays null until the first read creates
        /// the activity.
        /// </summary>
        private SetExchangeRateByTreeActivity exchangeRateByTreeActivity = null;

        /// <summary>
        /// Флаг первого входа для заполнения полей транзакций
        /// </summary>
        public bool IsFirstStart
        {
            get
            {
                return isFirstStart;
            }
            set
            {
                // Decides which branch ClientDoc uses to build the document. It only matters
                // before the first read, because ClientDoc caches its result.
                isFirstStart = value;
                RaisePropertyChanged("IsFirstStart");
            }
        }

        /// <summary>
        /// По наличию скрипта частичного отката на операторе определяем факт того что нужно делать стандартный откат, 
        /// или оставлять форму в активном состоянии
        /// </summary>
        public bool NeedPartialRollback { get; set; }
        
        /// <summary>
        /// Документ операции - основание
        /// </summary>
        public ROperationDocument OperationDocument { get; set; }

        /// <summary>
        /// Stays null until AdditionalInfo is read while an operation document exists.
        /// </summary>
        private OperPhaseDocumentAddInfo additionalInfo;

        /// <summary>
        /// Доп. информация к операции во вспомогательной структуре
        /// </summary>
        public OperPhaseDocumentAddInfo AdditionalInfo
        {
            get
            {
                // While OperationDocument is null this returns null and retries on the next read.
                // Once created, the info is loaded once and cached.
                if (additionalInfo == null && this.OperationDocument != null)
                {
                    additionalInfo = new OperPhaseDocumentAddInfo(this.OperationDocument);
                    additionalInfo.Load();
                }

                return additionalInfo;
            }
            // Assigning null forces a rebuild and reload from the current operation document on
            // the next read.
            set { additionalInfo = value; }
        }

        /// <summary>
        /// Документ по операции клиента
        /// </summary>
        public RClientSourceDoc ClientDoc
        {
            get
            {
                // The whole construction below runs only while the cached document is null, so it
                // happens once per assignment of null. Both branches finish with the shared fee
                // check, which turns a stored fee amount of 0 into null.
                if (this.objClientDoc == null)
                {
                    if (this.IsFirstStart) //первый вход
                    {
                        // First start creates a new document whose ID is taken from the operation
                        // document. A document number is generated for it, and its typical
                        // operation document is fetched from the factory by ScriptState.IDTP.
                        this.objClientDoc = new RClientSourceDoc(true);
                        this.objClientDoc.ID = this.OperationDocument.ID;
                        this.objClientDoc.CreateDocumentNumber(ScriptState, null);

                        // The "as" cast yields null if the factory returns an object of another
                        // type.
                        this.objClientDoc.TypicalOperationDocument = RBusinessObjectFactory.Current.GetObject((decimal)ScriptState.IDTP, typeof(RTypicalOperationDocument)) as RTypicalOperationDocument;
                    }
                    else
                    {
                        // On later entries the document is loaded by the operation document's ID.
                        // IsCreateNewIfLoadFail is set before Load so that the load runs with that
                        // option on.
                        this.objClientDoc = new RClientSourceDoc(this.OperationDocument.ID);
                        this.objClientDoc.IsCreateNewIfLoadFail = true;
                        this.objClientDoc.Load();
                        // A loaded client whose first address has no type gets the first address
                        // type with Type == 1 from collection 8. FirstOrDefault leaves it null if
                        // none matches.
                        if (this.objClientDoc.Client.Addresses.Count > 0 && this.objClientDoc.Client.Addresses[0].AddressType == null)
                        {
                            this.objClientDoc.Client.Addresses[0].AddressType = RAddressCollectionPull.GetAddressTypeCollection(8).FirstOrDefault(i => i.Type == 1);
                        }

                        // The saved incoming sum is copied back into the incoming cash turnover,
                        // so the screen shows the amounts already entered. The register state is
                        // found by matching currency ID. FirstOrDefault returns null when no
                        // register holds that currency, and the turnover's treasure is then left as is.
                        if(this.objClientDoc.Sum != null)
                        {
                            var Test = this.RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.Currency.ID == this.objClientDoc.Sum.Currency.ID);
                            if (Test != null)
                                this.InTreasure.CreditTreasureTurnover.TypicalTreasure = Test.TypicalTreasure;
                            this.InTreasure.CreditTreasureTurnover.Amount = new RSum(this.objClientDoc.Sum.Currency, this.objClientDoc.Sum.AmountInMinimalUnit ?? 0);
                        }
                        // Mirrors the incoming sum above. The saved exchange sum is copied into
                        // the outgoing debit turnover, and the register matched by currency ID
                        // supplies its typical treasure when one is found.
                        if (this.objClientDoc.ExchangeSum != null)
                        {
                            var Test2 = this.RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.Currency.ID == this.objClientDoc.ExchangeSum.Currency.ID);
                            if (Test2 != null)
                                this.OutTreasure.DebitTreasureTurnover.TypicalTreasure = Test2.TypicalTreasure;
                            // A null minimal-unit amount becomes 0. For example, an exchange sum
                            // with a currency and no amount yields an RSum of 0 in that currency.
                            this.OutTreasure.DebitTreasureTurnover.Amount = new RSum(this.objClientDoc.ExchangeSum.Currency, this.objClientDoc.ExchangeSum.AmountInMinimalUnit ?? 0);
                        }
                    }

                    //Тема с фэйковыми операциями может стать доступной, если у операции не задана ставка комиссионного вознаграждения
                    if (this.objClientDoc.OperationFeeSum.Amount == 0)
                        this.objClientDoc.OperationFeeSum.Amount = null;
                }
                // Every read after the first returns the cached document without touching the
                // treasure turnovers again.
                return objClientDoc;
            }
            set
            {
                // Replacing the document disables the save button and notifies the view. Assigning
                // null makes the next read rebuild it through the branches above.
                objClientDoc = value;
                this.IsEnabledBtnSave = false;
                RaisePropertyChanged(() => ClientDoc);
            }
        }

        #endregion Variable

        #region ReadOnly

        /// <summary>
        /// Курсы обмена
        /// </summary>
        RDepartmentExchangeRatesCollection objListExchangeRate = null;

        /// <summary>
        /// Коллекция банковских реквизитов.
        /// </summary>
        List<IAssignmentTemplate> l_AssignmentTemplateCollection = null;
        
        //список типов получения или поставки наличность/безналичный расчет
        IStandardCollection objListAmType = null;
        int objSelectedAmType;

        //Список типов получения или поставки для исходящего как в банк так и из бонка
        IStandardCollection objListOutAmountType = null;
        /// <summary>
        /// Null means no outgoing amount type has been chosen, unlike the incoming type, which
        /// defaults to 0.
        /// </summary>
        int? objSelectedOutAmountType = null;

        /// <summary>
        /// Three-state: null means client presence has not been determined yet.
        /// </summary>
        System.Nullable<bool> presenceClient = null;

        decimal memberId = 0;

        RRegistersTreasureStates objRegistersTreasureStates = null;

        //Сумма входящая в кассу в типах оплаты или факт
        RTreasureComplexTurnover objInTreasure = null;
        
        //Сумма исходящая из кассы в типах оплаты или факт
        RTreasureComplexTurnover objOutTreasure = null;

        //Входящие комбюэлементы
        List<RTypicalTreasure> listInTypicalTreasure = null;
        //Исходящие комбюэлементы
        List<RTypicalTreasure> listOutTypicalTreasure = null;

        RTypicalTreasure objSelectedFeeTreasure;

        RRegistersTreasureState selectedInTreasureState;
        RRegistersTreasureState selectedOutTreasureState;

        /// <summary>
        /// Текущая транзакция
        /// </summary>
        TreasureTransaction selectedTreasureTransaction;
        #endregion ReadOnly

        #endregion

        #region Collection

        /// <summary>
        /// Список валютных и стоимостных операций
        /// </summary>
        public List<COperation> ListOfOperation = new List<COperation>();

        /// <summary>
        /// Accounting sums or factors for the operation, held alongside the account and treasure
        /// transaction collections below.
        /// </summary>
        RAccountingSumOrFactorCollection accountingSumOrFactorCollection;
        /// <summary>
        /// Коллекция счетов клиента
        /// </summary>
        RAccountingTransactionCollection accountingTransactionCollection;
        /// <summary>
        /// Коллекция транзакций казначейства
        /// </summary>
        List<TreasureTransaction> treasureTransactionCollection;
        #endregion Collection

        #endregion
    }
}
