/*
 * Backs an edit form where the user enters the amounts to collect under one collection document,
 * and manages the payment template attached to that document. The constructor loads the document
 * in edit mode. The per-account collection list is loaded lazily, on first use, from a save
 * provider. Its amount changes feed the computed, validated PaymentAmount, and saving serializes
 * the list to XML for the owning activity. Four lazily built commands start service bank
 * operations to create, edit, view or select a template. When the child operation closes, the
 * pending operation and its recorded kind decide how the document's template is refreshed or
 * replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Document;
using QUARATOR.Business.Money;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Security;

using QUARATOR.Activity.Core;
using QUARATOR.Activity.Documents;

using QUARATOR.ViewModel.Core;
using QUARATOR.Business.PaymentConditions;

namespace QUARATOR.ViewModel.Documents
{
    /// <summary>
    /// Edit-mode view model over one collection document, combining per-account amount entry with
    /// template service commands whose availability depends on edit mode, rights and whether a
    /// template exists.
    /// </summary>
    public class CollectEnterSummaViewModel : RBaseEditablePhaseViewModel
    {

        /// <summary>
        /// Records which template operation was started last, so the child-activity handler knows
        /// how to treat its result; None (0) means nothing is pending.
        /// </summary>
        private enum ServiceOperationStarted
        {
            /// <summary>
            /// Нет запущенных операций над шаблоном
            /// </summary>
            None = 0,
            /// <summary>
            /// Запущена операция создания шаблона
            /// </summary>
            CreateTemplate = 1,
            /// <summary>
            /// Запущена операция редактирования шаблона
            /// </summary>
            EditTemplate,
            /// <summary>
            /// Запущена операция просмотра шаблона
            /// </summary>
            ViewTemplate,
            /// <summary>
            /// Запущена операция выбора шаблона из справочника
            /// </summary>
            SelectTemplate,
        }
        /// <summary>
        /// Требование
        /// </summary>
        private RCollectDocument m_Collect;
        
        /// <summary>
        /// Пословая инфа по взысканию
        /// </summary>
        private IList<RCollectDocument.AccountCollectingInfo> m_AccountCollectingInfoColl;
        /// <summary>Идентификатор валютной группы</summary>
        private long m_ExchangeRateGroupID;

        /// <summary>
        /// Command fields stay null until the matching public property is first read, and
        /// ValidateCommands skips the null ones.
        /// </summary>
        private RDelegateCommand m_CreateTemplateCommand;
        private RDelegateCommand m_EditTemplateCommand;
        private RDelegateCommand m_ViewTemplateCommand;
        private RDelegateCommand m_SelectTemplateCommand;


        /// <summary>Ссылка на операцию обслуживания шаблонов</summary>
        private IBankOperation m_LastBankOperation;
        /// <summary>Запущенная операция над шаблоном</summary>
        private ServiceOperationStarted m_LastServiceStarted;
        /// <summary>
        /// Типовая операция создания шаблона
        /// </summary>
        private ITypicalOperation m_CreateTemplateOperation;
        /// <summary>
        /// Cached once in OnInitialize; false when the typical operation is not found, so the
        /// command stays disabled.
        /// </summary>
        private bool m_bCreateTemplateOperationHasRight;
        /// <summary>
        /// Типовая операция редактирования шаблона
        /// </summary>
        private ITypicalOperation m_EditTemplateOperation;
        private bool m_bEditTemplateOperationHasRight;
        /// <summary>
        /// Типовая операция просмотра шаблона
        /// </summary>
        private ITypicalOperation m_ViewTemplateOperation;
        private bool m_bViewTemplateOperationHasRight;
        /// <summary>
        /// Типовая операция выбора шаблона из справочника
        /// </summary>
        private ITypicalOperation m_SelectTemplateOperation;
        private bool m_bSelectTemplateOperationHasRight;


        /// <summary>
        /// collectID identifies the document to load; exchangeRateGroupID is kept because the
        /// per-account list is later loaded with it.
        /// </summary>
        public CollectEnterSummaViewModel(IActivity activity, long collectID, long exchangeRateGroupID)
            : base(activity)
        {
            // Uses the standard confirmation framework but asks no question when OK is pressed.
            base.UseStandardUserConfirmFramework = true;
            base.ConfirmQuestionOnOk = false;

            m_ExchangeRateGroupID = exchangeRateGroupID;
            // Goes through the private setter, so m_Collect is assigned before anything below
            // reads Collect.
            Collect = new RCollectDocument(collectID, ObjectUsingMode.Edit, exchangeRateGroupID, base.ScriptState.ODDT);

            // Makes IsEditObject true, which the create, edit and select template commands
            // require.
            EditMode = ViewModelEditMode.EditObject;
        }


        /// <summary>
        /// Looks up the four template operations and caches whether the user holds the right for
        /// each, before base initialization runs.
        /// </summary>
        protected override void OnInitialize()
        {
            //Типовая операция создания шаблона 
            m_CreateTemplateOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.EXECUTIVE_LIST_COOPERATION_CREATE_TEMPLATE);
            // A missing operation yields false rather than a null dereference, and the CanExecute
            // checks also test the operation itself for null.
            m_bCreateTemplateOperationHasRight = (m_CreateTemplateOperation != null) ? m_CreateTemplateOperation.HasRight : false;
            //Типовая операция редактирования шаблона 
            m_EditTemplateOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.EXECUTIVE_LIST_COOPERATION_EDIT_TEMPLATE);
            m_bEditTemplateOperationHasRight = (m_EditTemplateOperation != null) ? m_EditTemplateOperation.HasRight : false;
            //Типовая операция просмотра шаблона 
            m_ViewTemplateOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.EXECUTIVE_LIST_COOPERATION_VIEW_TEMPLATE);
            m_bViewTemplateOperationHasRight = (m_ViewTemplateOperation != null) ? m_ViewTemplateOperation.HasRight : false;
            //Типовая операция выбора шаблона из справочника 
            m_SelectTemplateOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.EXECUTIVE_LIST_COOPERATION_SELECT_TEMPLATE);
            m_bSelectTemplateOperationHasRight = (m_SelectTemplateOperation != null) ? m_SelectTemplateOperation.HasRight : false;

            base.OnInitialize();
        }

        /// <summary>Сумма к оплате</summary>
        [RValidateProperty]
        public ISum PaymentAmount
        {
            // Totals the per-account amounts in minimal units and returns them in the currency of
            // the document's CollectAmount. For example, accounts with 1500 and 2500 give 4000. An
            // empty list gives 0, which validation rejects as not positive.
            get
            {
                ISum retVal = new RSum(Collect.CollectAmount.Currency, 0);
                // The first read of this property may trigger the lazy load of the account list.
                IList<RCollectDocument.AccountCollectingInfo> AccountCollectList = GetAccountCollectingInfoColl();
                using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    foreach (RCollectDocument.AccountCollectingInfo info in AccountCollectList)
                    {
                        retVal.AmountInMinimalUnit = retVal.AmountInMinimalUnit + info.CollectSummaEqv.AmountInMinimalUnit;
                    }
                }
                return retVal;
            }
        }

        /// <summary>Правила проверки полей данных</summary>
        /// <param name="propName">Имя свойства</param>
        /// <param name="propValue">Значение свойства</param>
        /// <returns>Список ошибок</returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Starts from the base class errors and only appends to them.
            IErrorCollection pErrColl = base.VirtCheckValue(propName, propValue);

            #region Проверка суммы к оплате

            // Property names are compared ignoring case, because the last argument to
            // string.Compare is true.
            if (string.Compare(propName, GetPropertyName<ISum>(() => PaymentAmount), true) == 0)
            {
                ISum curObject = propValue as ISum;
                if (curObject != null)
                {
                    // Zero or a negative amount fails, so an empty account list or all-zero
                    // entries are rejected.
                    if (curObject.AmountInMinimalUnit <= 0 && curObject.AmountInMinimalUnit != null)
                    {
                        pErrColl.Add(new RError("TEXT", "Сумма взыскания должна быть положительна"));
                    }
                    else
                    {
                        // Amounts above the document's remaining amount fail. For example, with
                        // 10000 remaining, an entered total of 12000 adds the "exceeds" error,
                        // while exactly 10000 passes.
                        if (curObject.AmountInMinimalUnit > Collect.RestCollectAmount.AmountInMinimalUnit && curObject.AmountInMinimalUnit != null && Collect.RestCollectAmount.AmountInMinimalUnit != null)
                        {
                            pErrColl.Add(new RError("TEXT", "Сумма взыскания превышает сумму требования"));
                        }
                    }
                }
            }

            #endregion

            return pErrColl;
        }

        #region IDB_RDocument
        /// <summary>
        /// Требование
        /// </summary>
        public RCollectDocument Collect
        {
            get
            {
                return m_Collect;
            }
            private set
            {
                // All writes go through SetCollect, which stores the new document in m_Collect.
                SetCollect(value);
            }
        }

        /// <summary>
        /// Шаблон
        /// </summary>
        public IRetailPaymentTemplate Template
        {
            get
            {
                // Read straight from the document on every access; after the document's template
                // is reset, the next read reflects the new one.
                return Collect.PaymentTemplate;
            }
        }

        #endregion

        #region RCollectDocumentViewModel

        /// <summary>
        /// Установка нового значения требования
        /// </summary>
        /// <param name="collect"></param>
        private void SetCollect(RCollectDocument collect)
        {
            // запоминаем
            RCollectDocument oldValue = m_Collect;
            // устанавливаем
            m_Collect = collect;
            // запоминаем
            RCollectDocument newValue = m_Collect;
        }

        /// <summary>
        /// Типы документов обращения взыскания
        /// </summary>
        public IEnumerable<String> OrderTypes
        {
            get
            {
                // A new list with the same four fixed titles is built on every read.
                List<string> types = new List<string>()
                    {
                        "Постановление СПИ о снятии ареста и обращении взыскания",
                        "Постановление СПИ об обращении взыскания",
                        "Исполнительный лист (взыскание)",
                        "Судебный приказ"
                    };
                return types;
            }
        }

        /// <summary>
        /// Приоритеты взыскания
        /// </summary>
        public object Priority
        {
            // Exposed as object so the view can bind it to the value of a NamedValue from
            // Priorities.
            get { return Collect.PriorityOrder; }
            set
            {
                // A null selection stores 0, and any other value is converted to int. For example,
                // 3 becomes PriorityOrder 3.
                Collect.PriorityOrder = Convert.ToInt32(value ?? 0);
                RaisePropertyChanged(() => Priority);
            }
        }

        /// <summary>
        /// Приоритеты взыскания
        /// </summary>
        public INamedValueCollection Priorities
        {
            get
            {
                // Builds a fresh collection on each read, with keys 1 to 4 that match the integers
                // Priority stores.
                NamedValueCollection coll = new NamedValueCollection();
                coll.Add(new NamedValue(1, "1 - Возмещение вреда и алименты"));
                coll.Add(new NamedValue(2, "2 - Выходные пособия и оплата труда"));
                coll.Add(new NamedValue(3, "3 - Налоговые, бюджетные и др. подобные платежи"));
                coll.Add(new NamedValue(4, "4 - Другие денежные требования"));
                return coll;
            }
        }

        /// <summary>
        /// Ограничение
        /// </summary>
        public ITypicalRestriction TypicalRestriction
        {
            get { return Collect.TypicalRestriction; }
        }


        /// <summary>
        /// Возможность редактирования свойств исходящего взыскания
        /// </summary>
        public bool CanEditCollectProperties
        {
            // Always false, so the outgoing collection's own properties are never editable from
            // this form.
            get { return false; }
        }


        /// <summary>
        /// Возможность редактирования основных свойств
        /// (ограничение, счет взыскателя, шаблон требования)
        /// </summary>
        public bool CanEditMainProperties
        {
            // Always false, whatever the edit mode.
            get { return false; }
        }


        /// <summary>
        /// обработчик команды Ok
        /// </summary>
        protected override void OnOkCommand()
        {
            base.OnOkCommand();
        }

        /// <summary>
        /// Сохранение формы
        /// </summary>
        /// <param name="provider">Провайдер сохранения</param>
        /// <param name="okCommandParam">Параметр команды ОК</param>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // The XML is handed over only when the owning activity is a CollectEnterSummaActivity.
            // For any other activity nothing is stored, and the provider argument is not used
            // here.
            CollectEnterSummaActivity acrivtityItem = Activity as CollectEnterSummaActivity;
            if (acrivtityItem != null)
            {
                // Reuses the cached list, so the amounts the user edited are the ones serialized.
                IList<RCollectDocument.AccountCollectingInfo> collectingInfoColl = GetAccountCollectingInfoColl();
                string xmlData = Collect.GetCollectingInfoXML(collectingInfoColl);
                acrivtityItem.CollectInfo = new StringWrapper(xmlData);
            }
        }

        /// <summary>
        /// Обработчик нажатия Отказа от открытия формы
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Leaves USER_CANCEL as the only error before base close, so the outcome reads as a
            // user cancellation rather than any earlier validation error.
            ErrorCollection.Clear();
            ErrorCollection.Add(RError.USER_CANCEL);
            base.OnCloseCommand();
        }

        /// <summary>
        /// обработчик проверки доступности команды Ok
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand();
        }

        #endregion


        /// <summary>
        /// Должность судебного пристава-исполнителя
        /// </summary>
        public string BailiffWorkPost
        {
            get
            {
                string retVal = null;
                // Returns null unless the document reports a bailiff, the bailiff object exists,
                // and its work-post attribute is present with a non-null value.
                if (Collect.IsBailiffPresent)
                {
                    INatural bailiff = Collect.Bailiff;
                    if (bailiff != null)
                    {
                        IAttributeValue attrValue = null;
                        if (bailiff.TryGetValue(AttributeSystemName.WORK_POST, out attrValue) && attrValue.Value != null)
                        {
                            retVal = Convert.ToString(attrValue.Value);
                        }
                    }
                }
                return retVal;
            }
        }

        /// <summary>
        /// Подразделение судебного пристава-исполнителя
        /// </summary>
        public string BailiffDepartmentName
        {
            get
            {
                string retVal = null;
                // Same guard chain as BailiffWorkPost, but it reads the work-place attribute.
                if (Collect.IsBailiffPresent)
                {
                    INatural bailiff = Collect.Bailiff;
                    if (bailiff != null)
                    {
                        IAttributeValue attrValue = null;
                        if (bailiff.TryGetValue(AttributeSystemName.WORK_PLACE, out attrValue) && attrValue.Value != null)
                        {
                            retVal = Convert.ToString(attrValue.Value);
                        }
                    }
                }
                return retVal;
            }
        }

        /// <summary>
        /// Свойство юр/физ лицо
        /// </summary>
        public bool IsDebtorNatural
        {
            get
            {
                IObject debtorInfo = Collect.Debtor;
                // False both for a non-natural debtor and for a null debtor.
                return (debtorInfo is INatural);
            }
        }

        /// <summary>
        /// Свойство, возвращающее юр/физ лицо
        /// </summary>
        public Visibility DebtorNaturalVisibility
        {
            get
            {
                return IsDebtorNatural ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Свойство, возвращающее юр/физ лицо
        /// </summary>
        public Visibility DebtorLegalVisibility
        {
            get
            {
                // Because of this, a null debtor shows the legal-entity section.
                return !IsDebtorNatural ? Visibility.Visible : Visibility.Collapsed;
            }
        }


        #region Счета

        /// <summary>
        /// Получение счетов взыскания
        /// </summary>
        /// <returns>Коллекция информации о счетах взыскания</returns>
        private IList<RCollectDocument.AccountCollectingInfo> GetAccountCollectingInfoColl()
        {
            // Double-checked lazy load. The unlocked read returns the cached list quickly, and the
            // second read under SyncObject keeps two threads from both loading it.
            IList<RCollectDocument.AccountCollectingInfo> accountColl = m_AccountCollectingInfoColl;
            if (accountColl == null)
            {
                lock (SyncObject)
                {
                    accountColl = m_AccountCollectingInfoColl;
                    if (accountColl == null)
                    {
                        using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            // Loaded with the document's date (ODDT) and the exchange-rate group
                            // passed to the constructor. The provider is disposed right after the
                            // load.
                            accountColl = Collect.GetCollectingInfoList(saveProvider, ScriptState.ODDT, m_ExchangeRateGroupID);
                        }
                        foreach (RCollectDocument.AccountCollectingInfo info in accountColl)
                        {
                            // Each item's equivalent sum notifies this view model, which keeps
                            // PaymentAmount's displayed total current as amounts are edited.
                            info.CollectSummaEqv.PropertyChanged += AccountCollectSumma_PropertyChanged;
                        }
                        // Published only after all subscriptions are attached, so a reader that
                        // gets the list also gets its change notifications. Once loaded, the list
                        // is never reloaded.
                        m_AccountCollectingInfoColl = accountColl;
                    }
                }
            }
            return accountColl;
        }

        /// <summary>Обработчик изменения суммы в коллекции информации о счетах взыскания</summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Аргументы события</param>
        private void AccountCollectSumma_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the property named "Amount" trigger a recount; other property
            // changes are ignored.
            if (e.PropertyName == "Amount")
            {
                RaisePropertyChanged(() => PaymentAmount);
            }
        }

        /// <summary>
        /// Exposes the same cached list used by PaymentAmount and saving, so edits made through the
        /// view land in that list.
        /// </summary>
        public IEnumerable AccountsInArrest
        {
            get
            {
                return GetAccountCollectingInfoColl();
            }
        }
        #endregion

        #region Неопубликованное

        /// <summary>
        /// Only commands already created are refreshed; the others will evaluate CanExecute when
        /// they are first built.
        /// </summary>
        protected override void ValidateCommands()
        {
            base.ValidateCommands();
            if (m_CreateTemplateCommand != null)
            {
                m_CreateTemplateCommand.RaiseCanExecuteChanged();
            }
            if (m_EditTemplateCommand != null)
            {
                m_EditTemplateCommand.RaiseCanExecuteChanged();
            }
            if (m_ViewTemplateCommand != null)
            {
                m_ViewTemplateCommand.RaiseCanExecuteChanged();
            }
            if (m_SelectTemplateCommand != null)
            {
                m_SelectTemplateCommand.RaiseCanExecuteChanged();
            }
        }
        /// <summary>Команда "Создать шаблон"</summary>
        public ICommand CreateTemplateCommand
        {
            get
            {
                if (m_CreateTemplateCommand == null)
                {
                    // Built on first read and reused afterwards, so ValidateCommands always
                    // refreshes the instance the view holds.
                    m_CreateTemplateCommand = new RDelegateCommand(ExecuteCreateTemplateCommand, CanExecuteCreateTemplateCommand);
                }
                return m_CreateTemplateCommand;
            }
        }

        /// <summary>Может ли сработать команда создания шаблона</summary>
        /// <returns>Флаг готовности команды создания шаблона</returns>
        private bool CanExecuteCreateTemplateCommand()
        {
            bool retVal = false;
            // Requires create or edit mode, an existing operation with the right, and no template
            // yet. Once a template exists, Edit and View take over.
            retVal = (IsEditObject || IsNewObject) //форма находится в режиме создания или редактирования объекта
                && m_CreateTemplateOperation != null && m_bCreateTemplateOperationHasRight
                && Template == null; //шаблон еще не создан
            return retVal;
        }

        /// <summary>Выполнения команды создания шаблона</summary>
        private void ExecuteCreateTemplateCommand()
        {
            // Checked again at execution time because the state may have changed since the view
            // last queried CanExecute.
            if (CanExecuteCreateTemplateCommand())
            {
                RNamedNullableValueList parametersList = new RNamedNullableValueList();
                // Set before the operation starts so the termination handler can tell which kind
                // of result it receives.
                m_LastServiceStarted = ServiceOperationStarted.CreateTemplate;
                // The create operation gets the document ID and its type ID, the latter passed as
                // a decimal.
                parametersList.Add("ObjectId", Collect.ID);
                parametersList.Add("ObjectType", (decimal)Collect.TypeID);
                // The returned operation is kept so OnChildModalActivityTerminate can tell whether
                // a result belongs to an operation started here.
                m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_CreateTemplateOperation.ID, parametersList);
            }
        }

        /// <summary>Команда "Редактировать шаблон"</summary>
        public ICommand EditTemplateCommand
        {
            get
            {
                if (m_EditTemplateCommand == null)
                {
                    m_EditTemplateCommand = new RDelegateCommand(ExecuteEditTemplateCommand, CanExecuteEditTemplateCommand);
                }
                return m_EditTemplateCommand;
            }
        }

        /// <summary>Метод проверки доступности команды "Редактировать шаблон"</summary>
        /// <returns></returns>
        private bool CanExecuteEditTemplateCommand()
        {
            //доступна если: Создан Шаблон и Есть типовая операция редактирования шаблона
            bool retVal = false;
            // Mirrors the create check but requires an existing template, so Create and Edit are
            // never both enabled at once.
            retVal = (IsEditObject || IsNewObject) //форма находится в режиме создания или редактирования объекта
                && m_EditTemplateOperation != null && m_bEditTemplateOperationHasRight
                && Template != null; //шаблон создан
            return retVal;
        }
        /// <summary>Метод обработки выполнения команды "Редактировать шаблон"</summary>
        private void ExecuteEditTemplateCommand()
        {
            if (CanExecuteEditTemplateCommand())
            {
                RNamedNullableValueList parametersList = new RNamedNullableValueList();
                m_LastServiceStarted = ServiceOperationStarted.EditTemplate;
                // Edit and view identify the template by its ID under the key "ИДШаблона".
                parametersList.Add("ИДШаблона", Template.ID);
                m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_EditTemplateOperation.ID, parametersList);
            }
        }

        /// <summary>Команда "Просмотреть шаблон"</summary>
        public ICommand ViewTemplateCommand
        {
            get
            {
                if (m_ViewTemplateCommand == null)
                {
                    m_ViewTemplateCommand = new RDelegateCommand(ExecuteViewTemplateCommand, CanExecuteViewTemplateCommand);
                }
                return m_ViewTemplateCommand;
            }
        }

        /// <summary>Метод проверки доступности команды "Просмотреть шаблон"</summary>
        /// <returns></returns>
        private bool CanExecuteViewTemplateCommand()
        {
            //доступна если: Создан Шаблон и Есть типовая операция просмотра шаблона
            bool retVal = false;
            // Unlike the other commands, viewing does not depend on edit mode; it needs only the
            // operation, the right and a template.
            retVal = m_ViewTemplateOperation != null && m_bViewTemplateOperationHasRight
                && Template != null; //шаблон создан
            return retVal;
        }
        /// <summary>Метод обработки выполнения команды "Просмотреть шаблон"</summary>
        private void ExecuteViewTemplateCommand()
        {
            if (CanExecuteViewTemplateCommand())
            {
                RNamedNullableValueList parametersList = new RNamedNullableValueList();
                m_LastServiceStarted = ServiceOperationStarted.ViewTemplate;
                parametersList.Add("ИДШаблона", Template.ID);
                m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_ViewTemplateOperation.ID, parametersList);
            }
        }

        /// <summary>Команда "Выбрать шаблон"</summary>
        public ICommand SelectTemplateCommand
        {
            get
            {
                if (m_SelectTemplateCommand == null)
                {
                    m_SelectTemplateCommand = new RDelegateCommand(ExecuteSelectTemplateCommand, CanExecuteSelectTemplateCommand);
                }
                return m_SelectTemplateCommand;
            }
        }

        /// <summary>Метод проверки доступности команды "Выбрать шаблон"</summary>
        /// <returns></returns>
        private bool CanExecuteSelectTemplateCommand()
        {
            bool retVal = false;
            // Selection is allowed whether or not a template exists. An existing one is replaced
            // in CreateTemplateBySelected.
            retVal = (IsEditObject || IsNewObject) //форма находится в режиме создания или редактирования объекта
                && m_SelectTemplateOperation != null && m_bSelectTemplateOperationHasRight;
            return retVal;
        }
        /// <summary>Метод обработки выполнения команды "Выбрать шаблон"</summary>
        private void ExecuteSelectTemplateCommand()
        {
            if (CanExecuteSelectTemplateCommand())
            {
                RNamedNullableValueList parametersList = new RNamedNullableValueList();
                m_LastServiceStarted = ServiceOperationStarted.SelectTemplate;
                // Passes the document type as clienttype and 1 as SelectObject, both as decimals.
                parametersList.Add("clienttype", (decimal)Collect.TypeID);
                parametersList.Add("SelectObject", 1m);
                m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_SelectTemplateOperation.ID, parametersList);
            }
        }

        /// <summary>Выполняются при закрытии дочерней модальной операции</summary>
        /// <param name="activity">Закрываемая дочерняя операция</param>
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            try
            {
                // Takes the pending operation and clears the field in one atomic step, so a result
                // is handled at most once. When no operation is pending, the result is ignored.
                IBankOperation operation = Interlocked.Exchange(ref m_LastBankOperation, null); //Изменяем атомарно
                if (operation != null)
                {
                    IActivityResult result = activity.Result;
                    // Only an OK result carrying a non-null value is processed. Otherwise the
                    // recorded kind is left as is, and the next Execute overwrites it.
                    if (result.Status == ActivityResultStatus.OK)
                    {
                        IBankOperationResult bankOperationResult = result.ResultObject as IBankOperationResult;
                        if (bankOperationResult != null && bankOperationResult.Value != null)
                        {
                            switch (m_LastServiceStarted)
                            {
                                case ServiceOperationStarted.CreateTemplate:
                                    // Created or edited templates are stored by the service
                                    // operation, so the document only drops its cached template
                                    // and the view is told that Template changed.
                                    Collect.ResetPaymentTemplate();
                                    CallVirtMainThreadMethod(null);
                                    break;
                                case ServiceOperationStarted.EditTemplate: 
                                    Collect.ResetPaymentTemplate();
                                    CallVirtMainThreadMethod(null);
                                    break;
                                // The result value is the ID of the chosen template from the
                                // directory.
                                case ServiceOperationStarted.SelectTemplate:
                                    // With no current template, the old ID is 0.
                                    long oldSelectedTemplateID = 0;
                                    if (Template != null)
                                    {
                                        oldSelectedTemplateID = Convert.ToInt64(Template.ID);
                                    }
                                    long newSelectedTemplateID = Convert.ToInt64(bankOperationResult.Value);
                                    // Re-selecting the template already attached does nothing. For
                                    // example, if the current template is 15, selecting 15 is
                                    // skipped and selecting 22 copies it in.
                                    if (newSelectedTemplateID != oldSelectedTemplateID)
                                    {
                                        CreateTemplateBySelected(newSelectedTemplateID);
                                    }
                                    break;
                            }
                            // Reached for View as well, which has no case of its own: viewing
                            // changes nothing, and only the pending state is cleared.
                            m_LastServiceStarted = ServiceOperationStarted.None;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures, including those re-thrown from CreateTemplateBySelected, are shown to
                // the user instead of escaping. The base handler below runs in every case.
                ShowErrors(ex);
            }
            base.OnChildModalActivityTerminate(activity);
        }

        /// <summary>
        /// Действия по созданию шаблона из справочника шаблонов
        /// </summary>
        /// <param name="selectedTemplateID"></param>
        private void CreateTemplateBySelected(long selectedTemplateID)
        {
            // Becomes true only when the transaction commits; any failure leaves through the
            // re-throw instead.
            bool retVal = false;
            //Копируем шаблон из справочника в шаблон документа перевода
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Serializes work on this provider instance while the load, delete and save run.
                lock (provider)
                {
                    try
                    {
                        // Loads the directory template, then marks it new with ID 0 and sets the
                        // document as its owner. Saving therefore inserts an owned copy and leaves
                        // the original untouched.
                        IRetailPaymentTemplate newTemplate = REnvironment.Current.BusinessObjectFactory.CreateObject<IRetailPaymentTemplate>(selectedTemplateID, ObjectUsingMode.Edit);
                        newTemplate.Load(provider);
                        newTemplate.New = true;
                        ((RObject)newTemplate).ID = 0;
                        newTemplate.Owner = Collect;

                        //сохраняем шаблон в БД
                        provider.BeginTransaction(ScriptState);
                        //если в шаблон документа уже был создан шаблон, то удалим его
                        IRetailPaymentTemplate templateInCollect = Collect.PaymentTemplate;
                        // Only a previously attached template is deleted; with none, the copy is
                        // simply saved.
                        if (templateInCollect != null)
                        {
                            templateInCollect.Delete(provider);
                        }
                        newTemplate.Save(provider);
                        provider.Commit();

                        retVal = true;
                    }
                    catch (Exception ex)
                    {
                        // Rolls back only if the transaction was actually started. The exception
                        // is logged, then re-thrown to the caller's catch.
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        REnvironment.Current.Protocol.PutExceptionMessage(ex);
                        throw;
                    }
                }
            }
            // Runs after the provider is disposed. The document reloads its template on the next
            // read, and the view is notified.
            if (retVal == true)
            {
                Collect.ResetPaymentTemplate();
                CallVirtMainThreadMethod(null);
            }
        }

        /// <summary>Метод, выполняемый в основном потоке формы</summary>
        /// <param name="obj">Параметр</param>
        protected override void VirtMainThreadMethod(object obj)
        {
            // Base processing runs first, then the Template change is raised so bound controls
            // re-read it from the document.
            base.VirtMainThreadMethod(obj);

            RaisePropertyChanged(() => Template);
        }

        /// <summary>
        /// Номер карты миграции заявителя
        /// </summary>
        public string ApplicantMigrationCard
        {
            get
            {
                string retVal = null;
                // Returns null unless the applicant is a natural person who has an active identity
                // document whose type ID is 21.
                if (Collect.Applicant != null)
                {
                    INatural applApplicant = Collect.Applicant as INatural;
                    if (applApplicant != null)
                    {
                        // When several matching documents exist, only the first active one is
                        // used.
                        INaturalIdentDoc delivery = applApplicant.ActiveIdentDocs.FirstOrDefault(p => p.Type.ID == 21);
                        if (delivery != null)
                        {
                            retVal = delivery.FullDocumentInfo;
                        }
                    }
                }
                return retVal;
            }
        }
        #endregion
    }

}
