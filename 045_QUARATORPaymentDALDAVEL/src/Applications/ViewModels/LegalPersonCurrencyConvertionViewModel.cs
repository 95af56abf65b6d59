/*
 * Drives a form that prepares a non-cash currency conversion order for a legal entity. It holds a
 * primary conversion document, the debit and credit accounts and sums, a course and a choice of
 * course source, and posts the operation through the accounting process. The constructor takes the
 * document ID, the debit account ID and the work mode from the activity. Initialize then loads
 * currencies, takes the organisation from the debit account's agreement and picks the conversion
 * direction. Editing a debit sum, a credit sum or the course reshuffles three priorities, and the
 * lowest one marks the value to be derived. The calculate command saves the primary document,
 * zeroes that value, saves an operation document with its parameters and runs the posting process,
 * whose named results refill the sums, course, commission and course difference; Save checks the
 * rest and actualizes, and closing removes the postings and the primary document when an operation
 * document exists.
 */
#region Using

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.Database;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.ScriptExecute;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления для формы "формирования распоряжения для осуществления безналичной конвертационной операции"
    /// </summary>
    public class LegalPersonCurrencyConvertionViewModel : ContextMenuViewModel
    {
        #region Fields

        /// <summary>
        /// Режим модели представления
        /// </summary>
        private decimal m_DecWorkMode;

        /// <summary>
        /// Текущий документ
        /// </summary>
        private RLegalConversionOperation m_CurrentDocument;

        /// <summary>
        /// Идентификатор первичного документа
        /// </summary>
        private decimal m_CurrentDocumentID;

        /// <summary>
        /// Текущая валюта списания
        /// </summary>
        private ICurrency m_CurrentDebitCurrency;

        /// <summary>
        /// Текущая валюта зачисления
        /// </summary>
        private ICurrency m_CurrentCreditCurrency;

        /// <summary>
        /// Текущая сумма списания на основе конверсионной операции.
        /// </summary>
        private ISum m_CurrentDebitSumm;

        /// <summary>
        /// Текущая сумма зачисления на основе конверсионной операции.
        /// </summary>
        private ISum m_CurrentCreditSumm;

        /// <summary>
        /// Курс зачисления
        /// </summary>
        private decimal m_DocumentCourse;

        /// <summary>
        /// Размер комиссии
        /// </summary>
        private decimal m_Comission;

        /// <summary>
        /// Разница по курсу между датой осуществления конверсионной операции и передачей распоряжения
        /// </summary>
        private decimal m_CourseDifference;

        /// <summary>
        /// Приоритет суммы списания при расчёте
        /// </summary>
        private decimal m_DebitSummPrioricy = 2;

        /// <summary>
        /// Приоритет суммы зачисления при расчёте
        /// </summary>
        private decimal m_CreditSummPrioricy;

        /// <summary>
        /// Приоритет курса при расчёте
        /// </summary>
        private decimal m_CoursePrioricy = 1;

        /// <summary>
        /// Идентификатор счёта списания
        /// </summary>
        private decimal m_DebitAccountID;

        /// <summary>
        /// Перечень счетов списания
        /// </summary>
        private ObservableCollection<IAccount> m_DebitAccountsCollection;

        /// <summary>
        /// Перечень счетов зачисления
        /// </summary>
        private ObservableCollection<IAccount> m_CreditAccountsCollection;

        /// <summary>
        /// Юридическая организация
        /// </summary>
        private RLegal m_JuridicalOrganization;

        /// <summary>
        /// Перечень валют для выбора
        /// </summary>
        private ObservableCollection<ICurrency> m_DebitCurrencyCollection;

        /// <summary>
        /// Перечень разрешённых для зачисления валют
        /// </summary>
        private ObservableCollection<ICurrency> m_CreditCurrencyCollection;

        /// <summary>
        /// Полный перечень валют
        /// </summary>
        private RCurrencyCollection m_WholeCurrencyCollection;

        /// <summary>
        /// Тип конверсионной операции
        /// </summary>
        private PaymentConversionOperationTypes m_CurrentConversionOperationType;

        /// <summary>
        /// Признак использования курса, установленного банком
        /// </summary>
        private bool m_IsBankCourseEnabled = true;

        /// <summary>
        /// Признак использования курса центрального банка
        /// </summary>
        private bool m_IsCentralBankCourseEnabled;

        /// <summary>
        /// Флаг, обозначающий, что параметры устанавливаются по результатам расчёта
        /// </summary>
        private bool m_IsNoParameterSelectedAfterCalculating;

        /// <summary>
        /// Количество раз, которое QUARATOR считал
        /// </summary>
        private decimal m_CalculatingAttemptsCount;

        #endregion

        #region Constructor

        /// <summary>
        /// Конструктор
        /// </summary>
        public LegalPersonCurrencyConvertionViewModel(IActivity activity)
            : base(activity)
        {
            // Each of the three activity values falls back to -1 when its wrapper or its inner
            // value is null. A work mode of -1 matches none of the mode properties, and an ID of
            // -1 fails the "> 0" checks that load the document or the debit account.
            LegalPersonCurrencyConvertionActivity a = (LegalPersonCurrencyConvertionActivity)Activity;
            m_CurrentDocumentID = a.DocumentID == null || a.DocumentID.Value == null ? -1 : a.DocumentID.Value.Value;
            m_DebitAccountID = a.DebitAccountID == null || a.DebitAccountID.Value == null ? -1 : a.DebitAccountID.Value.Value;
            m_DecWorkMode = a.WorkMode == null || a.WorkMode.Value == null ? -1 : a.WorkMode.Value.Value;

            // Initialize reads DebitAccount, which in new mode loads the account by
            // m_DebitAccountID, so the IDs must be stored above before this call.
            Initialize();

            Title = "Безналичная конверсионная операция";
        }

        #endregion

        /// <summary>
        /// Первоначальная инициализация переменных представления
        /// </summary>
        private void Initialize()
        {
            // The full currency collection is created and loaded once per view model, before the
            // debit account is read.
            m_WholeCurrencyCollection = new RCurrencyCollection();
            m_WholeCurrencyCollection.Load();

            // The organisation comes from the owner of the debit account's agreement only when a
            // debit account ID was passed. Setting it through the JuridicalOrganization setter
            // also rebuilds both account lists.
            if (m_DebitAccountID > 0)
            {
                JuridicalOrganization = DebitAgree.Owner as RLegal;
            }

            // A debit account in the resident currency makes the operation native-to-foreign, and
            // any other currency makes it foreign-to-native. The setter rebuilds the account lists
            // again.
            if (DebitAccount.Currency == RCurrency.ResidentCurrency)
            {
                CurrentConversionOperationType = PaymentConversionOperationTypes.ConvertionNativeToForeign;
            }
            else
            {
                CurrentConversionOperationType = PaymentConversionOperationTypes.ConvertionForeignToNative;
            }
        }

        #region Properties

        /// <summary>
        /// Является ли модель представления для формирования нового списка
        /// </summary>
        public bool IsNewMode
        {
            // Work mode values 0 to 3 select new, show, new-as-copy and delete. The mode is fixed
            // once by the constructor.
            get { return m_DecWorkMode == 0; }
        }

        /// <summary>
        /// Является ли модель представления в режиме просмотра
        /// </summary>
        public bool IsShowMode
        {
            get { return m_DecWorkMode == 1; }
        }

        /// <summary>
        /// Является ли модель представления для создания копии
        /// </summary>
        public bool IsNewAsCopyMode
        {
            get { return m_DecWorkMode == 2; }
        }

        /// <summary>
        /// Является ли модель представления в режиме удаления
        /// </summary>
        public bool IsDeleteMode
        {
            get { return m_DecWorkMode == 3; }
        }

        /// <summary>
        /// Тип конверсионной операции
        /// </summary>
        public PaymentConversionOperationTypes CurrentConversionOperationType
        {
            get
            {
                return m_CurrentConversionOperationType;
            }

            set
            {
                // Changing the direction rebuilds the debit and credit account lists before
                // listeners are notified.
                m_CurrentConversionOperationType = value;

                reformDebitAccountsCollection();
                reformCreditAccountsCollection();

                RaisePropertyChanged(() => CurrentConversionOperationType);
            }
        }

        /// <summary>
        /// Документ
        /// </summary>
        public RLegalConversionOperation CurrentDocument
        {
            get
            {
                // The document is built only on the first read. When the mode is not new and no
                // positive document ID was passed, the getter keeps returning null.
                if (m_CurrentDocument == null)
                {
                    // A document is created lazily in new mode. In the other modes the document
                    // passed in is loaded; a copy is then made new, so saving it creates another
                    // document.
                    if (IsNewMode)
                    {
                        //создадим новый документ
                        m_CurrentDocument = RBusinessObjectFactory.Current.CreateObject(888) as RLegalConversionOperation;
                        // A new document is marked as new and filled from the environment: the
                        // operation date as creation date, the settlement bank reloaded by its ID,
                        // the current department, and the current user as both creator and
                        // inspector.
                        m_CurrentDocument.New = true;
                        m_CurrentDocument.CreateDate = REnvironment.Current.OperDate;
                        m_CurrentDocument.Direction = RemittanceDirection.Inside;
                        m_CurrentDocument.TransferType = RemittanceTransferType.TransferSystem;
                        m_CurrentDocument.Order = 6;
                        m_CurrentDocument.Bank = RBusinessObjectFactory.Current.GetObject(REnvironment.Current.SettlementBank.ID, typeof(RBank)) as RBank;
                        m_CurrentDocument.Department = REnvironment.Current.Department;
                        m_CurrentDocument.Creator = REnvironment.Current.User;
                        m_CurrentDocument.Inspector = REnvironment.Current.User;
                    }
                    else if (m_CurrentDocumentID > 0)
                    {
                        // The stored document is loaded by its ID. In new-as-copy mode
                        // CreateNewAsCopy is called on it before it is first returned.
                        m_CurrentDocument = RBusinessObjectFactory.Current.CreateObject(m_CurrentDocumentID, 888) as RLegalConversionOperation;
                        if (IsNewAsCopyMode)
                        {
                            m_CurrentDocument.CreateNewAsCopy();
                        }
                    }
                }

                return m_CurrentDocument;
            }

            set
            {
                m_CurrentDocument = value;
                RaisePropertyChanged(() => CurrentDocument);
            }
        }

        public RBaseRemittanceContractor Client
        {
            // Reads and writes the payer through the field rather than the lazy CurrentDocument
            // property, so it relies on the document having been created already.
            get { return m_CurrentDocument.Payer; }

            set
            {
                m_CurrentDocument.Payer = value;
                RaisePropertyChanged(()=>Client);
            }
        }

        public DateTime? DocumentOperationDayDate
        {
            get { return CurrentDocument.Date; }

            set
            {
                // A null date is stored as the default DateTime value through GetValueOrDefault.
                m_CurrentDocument.Date = value.GetValueOrDefault();
                RaisePropertyChanged(() => DocumentOperationDayDate);
            }
        }

        /// <summary>
        /// Доступна ли актуализация документа
        /// </summary>
        public bool IsActualizationEnabled
        {
            // Becomes true only after a calculation that got through the posting step, because the
            // counter is incremented at the very end of a successful calculate.
            get { return m_CalculatingAttemptsCount > 0; }
        }

        /// <summary>
        /// Есть ли у пользователя право на изменение курса документа вручную
        /// </summary>
        public bool HasUserRightToChangeCourseByHand
        {
            get
            {
                // The right is looked up on every access from the typical operation for changing
                // the course of a legal conversion operation. IsByHandCourseEnabled combines it
                // with the two course-source flags.
                IRightSubject op = (IRightSubject)REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.OtherOperationsChangeCourseOfLegalConvertionOperation);
                return op.HasRight;
            }
        }

        #region Client

        /// <summary>
        /// Юридическая организация, с которой проводится операция
        /// </summary>
        public RLegal JuridicalOrganization
        {
            get { return m_JuridicalOrganization; }

            set
            {
                // Setting the organisation notifies the name and INN bindings and then rebuilds
                // both account lists.
                m_JuridicalOrganization = value;
                RaisePropertyChanged(() => JuridicalOrganization);
                RaisePropertyChanged(() => JuridicalOrganizationName);
                RaisePropertyChanged(() => JuridicalOrganizationINN);

                reformCreditAccountsCollection();
                reformDebitAccountsCollection();
            }
        }

        /// <summary>
        /// Название юридического лица
        /// </summary>
        public string JuridicalOrganizationName
        {
            get { return JuridicalOrganization == null ? string.Empty : JuridicalOrganization.Name; }
            set
            {
                // Typing a name or INN with no organisation selected creates an empty RLegal
                // through the property setter, which also rebuilds the account lists.
                // chooseLegalPerson uses these two values as its search filter.
                if (JuridicalOrganization == null)
                {
                    JuridicalOrganization = new RLegal();
                }
                JuridicalOrganization.Name = value;
                RaisePropertyChanged(() => JuridicalOrganizationName);
            }
        }

        /// <summary>
        /// ИНН юридического лица
        /// </summary>
        public string JuridicalOrganizationINN
        {
            get { return JuridicalOrganization == null ? string.Empty : JuridicalOrganization.INN; }
            set
            {
                if (JuridicalOrganization == null)
                {
                    JuridicalOrganization = new RLegal();
                }
                JuridicalOrganization.INN = value;
                RaisePropertyChanged(() => JuridicalOrganizationINN);
            }
        }

        #endregion

        #region Countragent

        /// <summary>
        /// Договор по списываемому счёту
        /// </summary>
        public RLegalAgree DebitAgree
        {
            get
            {
                // The agreement is reached through the owner of the debit account and wrapped in a
                // new RLegalAgree built with the second argument 109. Each read therefore creates
                // a new object.
                RAccount agree = DebitAccount as RAccount;
                RBaseAgree baseAgree = agree.Owner as RBaseAgree;
                return new RLegalAgree(baseAgree.ID, 109);
            }
        }

        /// <summary>
        /// Договор, по которому осуществляется зачисление по конверсионной операции
        /// </summary>
        public RBaseAgree CreditAgree
        {
            get
            {
                // Unlike DebitAgree, the credit agreement is the account owner itself, cast to
                // RBaseAgree.
                return (CreditAccount as RAccount).Owner as RBaseAgree;
            }
        }

        /// <summary>
        /// Дата распоряжения
        /// </summary>
        public DateTime? DisposalCreateDate
        {
            get { return CurrentDocument.AccountingTransactionDate; }

            set
            {
                m_CurrentDocument.AccountingTransactionDate = value;
                RaisePropertyChanged(() => DisposalCreateDate);
            }
        }

        /// <summary>
        /// Номер распоряжения
        /// </summary>
        public string DisposalNumber
        {
            get { return CurrentDocument.Number; }

            set
            {
                // The number is stored trimmed, so " A-15 " becomes "A-15". savePrimaryDoc refuses
                // to save when the number is null or empty.
                CurrentDocument.Number = value.Trim();
                RaisePropertyChanged(() => DisposalNumber);
            }
        }

        /// <summary>
        /// Счет отправителя.
        /// </summary>
        public IAccount DebitAccount
        {
            get
            {
                // In new mode, the debit account passed through the activity is loaded into the
                // document on the first read, while the document's account still has ID 0. In
                // other modes the loaded document's account is returned as it is.
                if (IsNewMode && m_DebitAccountID > 0)
                {
                    if (CurrentDocument.DebitAccount.ID == 0)
                    {
                        CurrentDocument.DebitAccount = RBusinessObjectFactory.Current.GetObject(m_DebitAccountID, RObjectStandardTypes.Account) as IAccount;
                    }
                }

                return CurrentDocument.DebitAccount;
            }

            set
            {
                CurrentDocument.DebitAccount = value;

                // The selected currency is looked up by ID in DebitCurrencyCollection, so it is
                // null when that collection holds no match. It then becomes the currency of the
                // debit sum.
                CurrentDebitCurrency = DebitCurrencyCollection.FirstOrDefault(cur => cur.ID == CurrentDocument.DebitAccount.Currency.ID);
                CurrentDebitSumm.Currency = CurrentDebitCurrency;

                RaisePropertyChanged(() => DebitAccount);
                RaisePropertyChanged(() => DebitAccountRest);
                RaisePropertyChanged(() => RestSumWithCurrencySymbol);

                // The central bank course depends on both account currencies, so it is announced
                // again after either account changes.
                RaisePropertyChanged(() => CentralBankCourse);
            }
        }

        /// <summary>
        /// Счёт получателя
        /// </summary>
        public IAccount CreditAccount
        {
            get { return CurrentDocument.CreditAccount; }

            set
            {
                CurrentDocument.CreditAccount = value;

                // The credit side mirrors the debit setter: the currency is matched by ID in
                // CreditCurrencyCollection and assigned to the credit sum.
                CurrentCreditCurrency = CreditCurrencyCollection.FirstOrDefault(cur => cur.ID == CurrentDocument.CreditAccount.Currency.ID);
                CurrentCreditSumm.Currency = CurrentCreditCurrency;

                RaisePropertyChanged(() => CreditAccount);

                RaisePropertyChanged(() => CentralBankCourse);
            }
        }

        /// <summary>
        /// Перечень отправителей
        /// </summary>
        public ObservableCollection<IAccount> DebitAccountsCollection
        {
            get
            {
                // The list is created empty on the first read and filled by the rebuild method.
                // Later rebuilds reuse this same instance.
                if (m_DebitAccountsCollection == null)
                {
                    m_DebitAccountsCollection = new ObservableCollection<IAccount>();
                    reformDebitAccountsCollection();
                }

                return m_DebitAccountsCollection;
            }

            set
            {
                m_DebitAccountsCollection = value;
                RaisePropertyChanged(() => DebitAccountsCollection);
            }
        }

        /// <summary>
        /// Перечень получателей
        /// </summary>
        public ObservableCollection<IAccount> CreditAccountsCollection
        {
            get
            {
                if (m_CreditAccountsCollection == null)
                {
                    m_CreditAccountsCollection = new ObservableCollection<IAccount>();
                    reformCreditAccountsCollection();
                }

                return m_CreditAccountsCollection;
            }

            set
            {
                m_CreditAccountsCollection = value;
                RaisePropertyChanged(() => CreditAccountsCollection);
            }
        }

        #endregion

        #region Sums

        /// <summary>
        /// Остаток текущего счёта.
        /// </summary>
        public ISum DebitAccountRest
        {
            get
            {
                // Read from the debit account every time. The DebitAccount setter announces it
                // again together with its text form.
                return DebitAccount.Rest;
            }
        }

        /// <summary>
        /// Выбранная валюта счета отправителя
        /// </summary>
        public ICurrency CurrentDebitCurrency
        {
            get
            {
                return m_CurrentDebitCurrency;
            }

            set
            {
                m_CurrentDebitCurrency = value;
                RaisePropertyChanged(() => CurrentDebitCurrency);
            }
        }

        /// <summary>
        /// Выбранная валюта счета получателя
        /// </summary>
        public ICurrency CurrentCreditCurrency
        {
            get
            {
                return m_CurrentCreditCurrency;
            }

            set
            {
                m_CurrentCreditCurrency = value;
                RaisePropertyChanged(() => CurrentCreditCurrency);
            }
        }

        /// <summary>
        /// Коллекция доступных валют операции
        /// </summary>
        public ObservableCollection<ICurrency> DebitCurrencyCollection
        {
            get
            {
                if (m_DebitCurrencyCollection == null)
                {
                    m_DebitCurrencyCollection = new ObservableCollection<ICurrency>();
                    reformDebitCurrenciesCollection();
                }

                return m_DebitCurrencyCollection;
            }

            set
            {
                m_DebitCurrencyCollection = value;
                RaisePropertyChanged(() => DebitCurrencyCollection);
            }
        }

        /// <summary>
        /// Коллекция разрешенных для зачисления валют
        /// </summary>
        public ObservableCollection<ICurrency> CreditCurrencyCollection
        {
            get
            {
                if (m_CreditCurrencyCollection == null)
                {
                    m_CreditCurrencyCollection = new ObservableCollection<ICurrency>();
                    reformCreditCurrenciesCollection();
                }

                return m_CreditCurrencyCollection;
            }

            set
            {
                m_CreditCurrencyCollection = value;
                RaisePropertyChanged(() => CreditCurrencyCollection);
            }
        }

        /// <summary>
        /// Текущая сумма в валюте счета отправителя
        /// </summary>
        public ISum CurrentDebitSumm
        {
            get
            {
                if (m_CurrentDebitSumm == null)
                {
                    m_CurrentDebitSumm = new RSum();
                }

                return m_CurrentDebitSumm;
            }

            set
            {
                m_CurrentDebitSumm = value;

                RaisePropertyChanged(() => CurrentDebitSumm);
            }
        }

        /// <summary>
        /// Текущее числовое значение суммы в валюте счета отправителя
        /// </summary>
        public decimal? CurrentDebitSummAmount
        {
            get
            {
                return CurrentDebitSumm.Amount;
            }

            set
            {
                // Setting a debit amount reprioritises it as the latest input and re-evaluates
                // whether the account rest covers it.
                CurrentDebitSumm.Amount = value;
                changeDebitSummPriorityRecalculatedParameter();

                RaisePropertyChanged(() => DecIsCurrentAccountRestNotEnough);
                RaisePropertyChanged(() => CurrentDebitSummAmount);
            }
        }

        /// <summary>
        /// Текущая сумма в валюте счета получателя
        /// </summary>
        public ISum CurrentCreditSumm
        {
            get
            {
                if (m_CurrentCreditSumm == null)
                {
                    m_CurrentCreditSumm = new RSum();
                }

                return m_CurrentCreditSumm;
            }

            set
            {
                m_CurrentCreditSumm = value;

                RaisePropertyChanged(() => CurrentCreditSumm);
            }
        }

        /// <summary>
        /// Текущее числовое значение суммы в валюте счета получателя
        /// </summary>
        public decimal? CurrentCreditSummAmount
        {
            get
            {
                return CurrentCreditSumm.Amount;
            }

            set
            {
                // A non-zero credit amount becomes the top priority. A zero or null amount leaves
                // the priorities unchanged.
                CurrentCreditSumm.Amount = value;
                changeCreditSummPriorityRecalculatedParameter();

                RaisePropertyChanged(() => CurrentCreditSummAmount);
            }
        }

        /// <summary>
        /// Курс зачисления
        /// </summary>
        public decimal DocumentCourse
        {
            get
            {
                return m_DocumentCourse;
            }

            set
            {
                // Any non-zero course becomes the top priority. calculate and
                // initializeCalculatingParameters write m_DocumentCourse directly when the
                // priorities must stay as they are.
                m_DocumentCourse = value;
                changeCoursePriorityRecalculatedParameter();

                RaisePropertyChanged(() => DocumentCourse);
            }
        }

        /// <summary>
        /// Комиссия
        /// </summary>
        public decimal Comission
        {
            get
            {
                return m_Comission;
            }

            set
            {
                // The negative flag and the text with the rouble suffix are derived from this
                // value, so they are notified together with it.
                m_Comission = value;

                RaisePropertyChanged(() => DecIsNegativeComission);
                RaisePropertyChanged(() => Comission);
                RaisePropertyChanged(() => ComissionWithSymbol);
            }
        }

        /// <summary>
        /// Разница по курсу между датой актуализации и датой подготовки распоряжения
        /// </summary>
        public decimal CourseDifference
        {
            get
            {
                return m_CourseDifference;
            }

            set
            {
                m_CourseDifference = value;

                RaisePropertyChanged(() => DecIsNegativeCourseDifference);
                RaisePropertyChanged(() => CourseDifference);
                RaisePropertyChanged(() => CourseDifferenceWithSymbol);
            }
        }

        /// <summary>
        /// Курс центрального банка
        /// </summary>
        public decimal CentralBankCourse
        {
            get
            {
                // The course is fetched on every read from the national amount adapter, for the
                // debit currency against the credit currency on the operation date. It is rounded
                // to 7 decimal places, e.g. 92.12345678 becomes 92.1234568.
                RGetNationalAmountAdapter getCentralBankCourse = new RGetNationalAmountAdapter(DebitAccount.Currency.ID, REnvironment.Current.OperDate, CreditAccount.Currency.ID);
                getCentralBankCourse.Execute();
                return Math.Round((decimal)getCentralBankCourse.Course, 7);
            }
        }

        /// <summary>
        /// Изменение разницы курса с символом валюты
        /// </summary>
        public string CourseDifferenceWithSymbol
        {
            // CourseDifference and Comission are shown with a fixed rouble suffix, while the rest
            // uses RestSumCurrencySymbol.
            get { return CourseDifference + " р."; }
        }

        /// <summary>
        /// Символ валюты остатка
        /// </summary>
        public string RestSumCurrencySymbol
        {
            get
            {
                string result = string.Empty;
                // Three short names map to fixed symbols. Any other currency shows the second
                // character of its full name, e.g. a name "Abc" gives "b".
                switch (DebitAccount.Currency.ShortName)
                {
                    case "RUR":
                        result = "p.";
                        break;
                    case "EUR":
                        result = "€";
                        break;
                    case "USD":
                        result = "$";
                        break;
                    default:
                        result = DebitAccount.Currency.Name.Substring(1, 1);
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// Остаток на счете с символом валюты
        /// </summary>
        public string RestSumWithCurrencySymbol
        {
            // The text joins the raw rest amount and the symbol, e.g. 150.00 on a USD account
            // gives "150.00 $".
            get { return DebitAccount.Rest.Amount + " " + RestSumCurrencySymbol; }
        }

        /// <summary>
        /// Комиссия с символом валюты
        /// </summary>
        public string ComissionWithSymbol
        {
            get { return Comission + " р."; }
        }

        /// <summary>
        /// Десятичное представление наличия отрицательной разницы по курсу
        /// </summary>
        public decimal DecIsNegativeCourseDifference
        {
            // The Dec properties expose flags as the decimals 1 or 0. Their setters ignore the
            // value and only raise the change notification.
            get { return CourseDifference < 0 ? 1 : 0; }
            set { RaisePropertyChanged(() => DecIsNegativeCourseDifference); }
        }

        /// <summary>
        /// Десятичное представление наличия отрицательной комиссии
        /// </summary>
        public decimal DecIsNegativeComission
        {
            get { return Comission < 0 ? 1 : 0; }
            set { RaisePropertyChanged(() => DecIsNegativeComission); }
        }

        /// <summary>
        /// Количество средств на счёте не хватает для проведения операции
        /// </summary>
        public decimal DecIsCurrentAccountRestNotEnough
        {
            get
            {
                decimal result = 0;
                // Both amounts are nullable, so the lifted comparison is false and the flag is 0
                // whenever either amount is null. A rest of 100 against a debit sum of 150 gives
                // 1.
                decimal? intAccountRest = DebitAccount.Rest.Amount;
                decimal? IntDocSumm = CurrentDebitSummAmount;
                result = intAccountRest < IntDocSumm ? 1 : 0;
                return result;
            }

            set
            {
                RaisePropertyChanged(() => DecIsCurrentAccountRestNotEnough);
            }
        }

        /// <summary>
        /// Десятичное представление признака, что сумма зачисления была рассчитана ввиду приоритета списания и курса
        /// </summary>
        public decimal DecIsRecalculatedCreditSummAmount
        {
            // Each recalculated flag is 1 for the value whose priority is 0. While
            // initializeCalculatingParameters writes its results,
            // m_IsNoParameterSelectedAfterCalculating forces the flag to 0.
            get { return m_CreditSummPrioricy == 0 && !m_IsNoParameterSelectedAfterCalculating ? 1 : 0; }

            set
            {
                RaisePropertyChanged(() => DecIsRecalculatedCreditSummAmount);
            }
        }

        /// <summary>
        /// Десятичное представление признака, что курс был рассчитана ввиду приоритета списания и зачисления
        /// </summary>
        public decimal DecIsRecalculatedDocumentCourse
        {
            get { return m_CoursePrioricy == 0 && !m_IsNoParameterSelectedAfterCalculating ? 1 : 0; }

            set
            {
                RaisePropertyChanged(() => DecIsRecalculatedDocumentCourse);
            }
        }

        /// <summary>
        /// Десятичное представление признака, что сумма списания была рассчитана ввиду приоритета зачисления и курса
        /// </summary>
        public decimal DecIsRecalculatedDebitSummAmount
        {
            get { return m_DebitSummPrioricy == 0 && !m_IsNoParameterSelectedAfterCalculating ? 1 : 0; }

            set
            {
                RaisePropertyChanged(() => DecIsRecalculatedDebitSummAmount);
            }
        }

        #endregion

        #region Check boxes

        /// <summary>
        /// Доступен ли для ручного ввода курс конверсионной операции
        /// </summary>
        public bool IsByHandCourseEnabled
        {
            // Manual entry is possible only when neither the bank course nor the central bank
            // course is chosen and the user holds the right.
            get { return !m_IsBankCourseEnabled && !m_IsCentralBankCourseEnabled && HasUserRightToChangeCourseByHand; }
        }

        /// <summary>
        /// Выбран ли тип курса для действия по установленному банком
        /// </summary>
        public bool IsBankCourseEnabled
        {
            get
            {
                return m_IsBankCourseEnabled;
            }

            set
            {
                m_IsBankCourseEnabled = value;

                // The two course sources exclude each other: turning one on sets the other to
                // false. That inner call passes false, so it does not call back.
                if (value)
                {
                    IsCentralBankCourseEnabled = false;
                }

                RaisePropertyChanged(() => IsBankCourseEnabled);
                RaisePropertyChanged(() => IsByHandCourseEnabled);
            }
        }

        /// <summary>
        /// Выбран ли курс центрального банка
        /// </summary>
        public bool IsCentralBankCourseEnabled
        {
            get
            {
                return m_IsCentralBankCourseEnabled;
            }

            set
            {
                m_IsCentralBankCourseEnabled = value;

                if (value)
                {
                    IsBankCourseEnabled = false;
                }

                RaisePropertyChanged(() => IsCentralBankCourseEnabled);
                RaisePropertyChanged(() => IsByHandCourseEnabled);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Команда просмотра информации о юридическом лице
        /// </summary>
        public ICommand ViewLegalPersonInformationCommand => new RDelegateCommand(() => viewLegalPersonInformation());

        /// <summary>
        /// Команда выбора юридического лица
        /// </summary>
        public ICommand СhooseLegalPersonCommand => new RDelegateCommand(() => chooseLegalPerson());

        /// <summary>
        /// Команда закрытия формы
        /// </summary>
        public ICommand СloseFormCommand => new RDelegateCommand(() => OnCloseCommand());

        /// <summary>
        /// Команда расчёта суммы
        /// </summary>
        public ICommand CalculateCommand => new RDelegateCommand(() => calculate());

        /// <summary>
        /// Команда сохранения проводок
        /// </summary>
        public ICommand SaveCommand => new RDelegateCommand(() => saveAccountings());

        #endregion

        #endregion Properties

        #region Methods

        #region Reformatting collections

        /// <summary>
        /// Обновление перечня валют списания
        /// </summary>
        private void reformDebitCurrenciesCollection()
        {
            if (CurrentConversionOperationType == PaymentConversionOperationTypes.None)
            {
                return;
            }
        }

        /// <summary>
        /// Обновление перечня валют зачисления
        /// </summary>
        private void reformCreditCurrenciesCollection()
        {
            if (CurrentConversionOperationType == PaymentConversionOperationTypes.None)
            {
                return;
            }
        }

        /// <summary>
        /// Обновление перечня счетов списания
        /// </summary>
        private void reformDebitAccountsCollection()
        {
            if (JuridicalOrganization != null)
            {
                DebitAccountsCollection.Clear();
            }
        }

        /// <summary>
        /// Обновление перечня счетов зачисления
        /// </summary>
        private void reformCreditAccountsCollection()
        {
        }

        #endregion 

        #region Commands Methods

        /// <summary>
        /// Выполнение команды просмотра информации о юридическом лице
        /// </summary>
        private void viewLegalPersonInformation()
        {
            // Opens the legal-entity view as a child operation, passing the organisation ID under
            // the parameter LID. Nothing happens when no organisation is selected, and errors are
            // shown rather than thrown.
            if (JuridicalOrganization != null)
            {
                try
                {
                    RNamedNullableValueListBase ParamList = new RNamedNullableValueList();
                    ParamList.Add(new RNamedNullableValue("LID", new NumberWrapper(JuridicalOrganization.ID)));
                    StartChildOperation(TypicalOperationSystemName.ViewLegal, null, ParamList);
                }
                catch (RGeneralException exception)
                {
                    ShowErrors(exception.ErrorCollection);
                }
                catch (Exception exception)
                {
                    // Exceptions outside RGeneralException are wrapped in one built from their
                    // full text, so ShowErrors always receives an error collection.
                    ShowErrors(new RGeneralException(exception.ToString()).ErrorCollection);
                }
            }
        }

        /// <summary>
        /// Выполнение команды выбора юридического лица
        /// </summary>
        private void chooseLegalPerson()
        {
            try
            {
                // The child list opens in selection mode, with a report filter built from the
                // current name between asterisks and the INN. chooseLegalPersonActivity_Terminated
                // receives the chosen ID.
                RNamedNullableValueListBase paramList = new RNamedNullableValueList();
                paramList.Add(new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true)));
                paramList.Add(new RNamedNullableValue("ПараметрыОтчета", new StringWrapper($"OW_JPNM=*{JuridicalOrganizationName}*;T84CINN={JuridicalOrganizationINN}")));
                StartChildOperation(TypicalOperationSystemName.PersonFormListNaturalFaceLegalPerson, chooseLegalPersonActivity_Terminated, paramList);
            }
            catch (RGeneralException exception)
            {
                ShowErrors(exception.ErrorCollection);
            }
            catch (Exception exception)
            {
                ShowErrors(new RGeneralException(exception.ToString()).ErrorCollection);
            }
        }

        /// <summary>
        /// Выполнение действий после окончания работы дочерней операции
        /// </summary>
        /// <param name="sender">Экземпляр вызывающей активити</param>
        private void chooseLegalPersonActivity_Terminated(IActivity sender)
        {
            // The organisation changes only on an Ok result with a positive ID. The ID is read
            // from the bank operation result and converted to decimal.
            if (sender.Result.Status == ActivityResultStatus.Ok)
            {
                decimal ID =
                    System.Convert.ToDecimal((((IBankOperationResult)(sender.Result.ResultObject)).Value));
                if (ID > 0)
                {
                    // The update goes through the application dispatcher, so the property changes
                    // and list rebuilds run on the UI thread. The ID is read as an RLegalAgree
                    // with the second argument 99, and its owner is loaded as a legal client.
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            RLegalAgree client = new RLegalAgree(ID, 99);
                            JuridicalOrganization = RBusinessObjectFactory.Current.GetObject(client.Owner.ID,
                                RObjectStandardTypes.LegalClient) as RLegal;
                        }));
                }
            }
        }

        #endregion 

        #region Common Methods

        /// <summary>
        /// Расчёт
        /// </summary>
        private void calculate()
        {
            try
            {
                // A calculation needs at least one non-zero sum and both dates. A null amount
                // counts as empty, just like zero.
                if ((CurrentDebitSumm.Amount == 0 || CurrentDebitSumm.Amount == null) && (CurrentCreditSumm.Amount == 0 || CurrentCreditSumm.Amount == null))
                {
                    throw new RGeneralException("Оба поля суммы конверсионной операции не заполнены. Расчёт невозможен.");
                }

                if (DocumentOperationDayDate == null)
                {
                    throw new RGeneralException("Поле даты конверсионной операции не заполнено. Расчёт невозможен.");
                }

                if (DisposalCreateDate == null)
                {
                    throw new RGeneralException("Поле даты распоряжения по конверсионной операции не заполнено. Расчёт невозможен.");
                }

                if (ScriptState.OperationDocuments.Count > 0)
                {
                    // Postings from an earlier calculation are removed first, so recalculating
                    // does not leave the previous set in place.
                    RAccountingProcess.RemoveAccountingTransactions(REnvironment.Current.SaveProviderPool.GetProvider(), ScriptState.OperationDocuments[0], ScriptState.PHID);
                }

                if (IsCentralBankCourseEnabled)
                {
                    // When the central bank course is chosen, the field is overwritten directly
                    // rather than through DocumentCourse. The priorities set by the user's inputs
                    // therefore stay unchanged.
                    m_DocumentCourse = CentralBankCourse;
                }

                // The order matters here. The primary document is saved with the top-priority sum
                // before recalculateIndicators zeroes the value to be derived, and the operation
                // document then links to the saved document's ID.
                savePrimaryDoc();

                recalculateIndicators();

                // saveOperDoc rethrows its errors, so a failed save stops this method before the
                // posting step.
                saveOperDoc();

                // The posting process returns the derived values, which are copied back before the
                // counter grows. An exception before this point leaves the counter and
                // IsActualizationEnabled unchanged.
                RAccountingProcessResult calcResult = RAccountingProcess.MakeAccountingTransactions(REnvironment.Current.SaveProviderPool.GetProvider(), ScriptState.OperationDocuments[0], ScriptState.PHID, true);

                initializeCalculatingParameters(calcResult);
                m_CalculatingAttemptsCount += 1;

                RaisePropertyChanged(() => IsActualizationEnabled);
            }
            catch (RGeneralException exception)
            {
                // Any failing step ends the calculation, and its error is shown. Steps after it
                // are skipped.
                ShowErrors(exception);
            }
            catch (Exception exception)
            {
                ShowErrors(new RGeneralException("Ошибка при расчёте.", exception));
            }
        }

        /// <summary>
        /// Инициализация вычисленных параметров
        /// </summary>
        /// <param name="calcResult">Результат рассчёта</param>
        private void initializeCalculatingParameters(RAccountingProcessResult calcResult)
        {
            // The results are matched by their typical sum names. A name that is not found counts
            // as absent, and a default is used below.
            RAccountingSumOrFactor debitSum = calcResult.AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "SummD");
            RAccountingSumOrFactor creditSum = calcResult.AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "SummC");
            RAccountingSumOrFactor course = calcResult.AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "KURS");
            RAccountingSumOrFactor centralBankCcourse = calcResult.AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "KURSDT");
            RAccountingSumOrFactor comission = calcResult.AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "Comission");

            // The sums and the course are written to their fields, bypassing the setters, so the
            // results do not reshuffle the priorities. The flag keeps the recalculated markers at
            // 0 while these notifications are raised.
            m_IsNoParameterSelectedAfterCalculating = true;
            // A missing debit or credit result becomes a zero sum in that account's currency, and
            // a missing course becomes 1.
            m_CurrentDebitSumm = debitSum != null ? debitSum.Sum : new RSum(DebitAccount.Currency, 0);
            RaisePropertyChanged(() => CurrentDebitSummAmount);
            m_CurrentCreditSumm = creditSum != null ? creditSum.Sum : new RSum(CreditAccount.Currency, 0);
            RaisePropertyChanged(() => CurrentCreditSummAmount);
            m_DocumentCourse = course != null ? course.Factor.Value : 1;
            RaisePropertyChanged(() => DocumentCourse);
            m_IsNoParameterSelectedAfterCalculating = false;

            // Commission and course difference go through their setters, so their negative flags
            // and display texts are notified.
            Comission = comission != null ? comission.Sum.Amount.Value : 0;

            CourseDifference = centralBankCcourse != null ? centralBankCcourse.Sum.Amount.Value : 0;
        }

        /// <summary>
        /// Сохранить первичный документ
        /// </summary>
        private void savePrimaryDoc()
        {
            IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();

            // The number is checked before the transaction starts, so a missing number throws
            // without touching the database.
            if (DisposalNumber == null || DisposalNumber == string.Empty)
            {
                throw new RGeneralException("Номер распоряжения для осуществления конверсионной операции не задан. Расчёт невозможен.");
            }

            try
            {
                // The save runs in a transaction bound to ScriptState and is committed at once,
                // before the operation document is saved in its own transaction.
                saveProvider.BeginTransaction(ScriptState);

                // The document sum is the debit sum when debit outranks credit, otherwise the
                // credit sum. With the starting priorities of 2 for debit and 0 for credit, the
                // debit sum is saved.
                CurrentDocument.Sum = m_DebitSummPrioricy > m_CreditSummPrioricy ? CurrentDebitSumm as RSum : CurrentCreditSumm as RSum;
                CurrentDocument.Save(saveProvider);
                saveProvider.Commit();
            }
            catch (Exception ex)
            {
                // Any failure rolls back and is rethrown wrapped, so calculate stops and shows the
                // error.
                saveProvider.Rollback();
                throw new RGeneralException("Ошибка заведения первичного документа", ex);
            }
        }

        /// <summary>
        /// Убрать информацию по операции из первичного и операционного документов
        /// </summary>
        private void clearPrimaryDocInfo()
        {
            // Nothing is done when ScriptState holds no operation document.
            if (ScriptState.OperationDocuments.Count > 0)
            {
                IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();

                try
                {
                    // Postings are removed before the transaction begins, so on failure the
                    // rollback runs only if the transaction has actually started.
                    RAccountingProcess.RemoveAccountingTransactions(REnvironment.Current.SaveProviderPool.GetProvider(), ScriptState.OperationDocuments[0], ScriptState.PHID);

                    saveProvider.BeginTransaction(ScriptState);

                    CurrentDocument.Delete(saveProvider);
                    saveProvider.Commit();
                }
                catch (Exception ex)
                {
                    if (saveProvider.IsTransactionActive)
                    {
                        saveProvider.Rollback();
                    }

                    throw new RGeneralException("Ошибка удаления первичного документа", ex);
                }
            }
        }

        /// <summary>
        /// Создание параметров операционного документа по конверсионной операции
        /// </summary>
        private void createOpDocParameters()
        {
            // ~ICRS carries the course as text when a manual or central bank course applies, and
            // "0" otherwise. ~IMDE holds the conversion type as a number, and saveOperDoc uses its
            // presence to tell that the parameters already exist.
            ScriptState.OperationDocuments[0].Parameters.Add("~ICRS", IsByHandCourseEnabled || IsCentralBankCourseEnabled? DocumentCourse.ToString(): "0");
            ScriptState.OperationDocuments[0].Parameters.Add("~IMDE", (decimal)CurrentConversionOperationType);

            // On first creation, a zero debit amount writes ~IDCS 0 with the debit currency;
            // otherwise ~IDCS 1 is written with the credit currency. ~ISMM is the matching amount
            // divided by the credit currency's CRCF, e.g. 1000 with a CRCF of 100 gives 10.
            if (CurrentDebitSumm.Amount.Value == 0)
            {
                ScriptState.OperationDocuments[0].Parameters.Add("~IDCS", 0m);
                ScriptState.OperationDocuments[0].Parameters.Add("~ICRR", DebitAccount.Currency.ID);
                ScriptState.OperationDocuments[0].Parameters.Add("~ISMM", ((decimal)CurrentDebitSumm.Amount / CurrentCreditSumm.Currency.CRCF));
            }
            else
            {
                ScriptState.OperationDocuments[0].Parameters.Add("~IDCS", 1m);
                ScriptState.OperationDocuments[0].Parameters.Add("~ICRR", CreditAccount.Currency.ID);
                ScriptState.OperationDocuments[0].Parameters.Add("~ISMM", ((decimal)CurrentCreditSumm.Amount / CurrentCreditSumm.Currency.CRCF));
            }
        }

        /// <summary>
        /// Изменение параметров операционного документа по конверсионной операции
        /// </summary>
        private void reinitializeOpDocParameters()
        {
            ((StringWrapper)ScriptState.OperationDocuments[0].Parameters["~ICRS"].Value).Value = IsByHandCourseEnabled || IsCentralBankCourseEnabled ? DocumentCourse.ToString() : "0";
            ((NumberWrapper)ScriptState.OperationDocuments[0].Parameters["~IMDE"].Value).Value = (decimal)CurrentConversionOperationType;

            // On later calculations the branch follows the priorities instead of the debit amount.
            // When debit ranks below credit, the debit amount and currency are used with ~IDCS 0;
            // otherwise the credit ones are used with ~IDCS 1, and the existing wrappers are
            // updated in place.
            if (m_DebitSummPrioricy < m_CreditSummPrioricy)
            {
                ((NumberWrapper)ScriptState.OperationDocuments[0].Parameters["~IDCS"].Value).Value = 0;
                ((NumberWrapper)ScriptState.OperationDocuments[0].Parameters["~ICRR"].Value).Value = DebitAccount.Currency.ID;
                ((NumberWrapper)ScriptState.OperationDocuments[0].Parameters["~ISMM"].Value).Value = (decimal)CurrentDebitSumm.Amount / CurrentCreditSumm.Currency.CRCF;
            }
            else
            {
                ((NumberWrapper)ScriptState.OperationDocuments[0].Parameters["~IDCS"].Value).Value = 1;
                ((NumberWrapper)ScriptState.OperationDocuments[0].Parameters["~ICRR"].Value).Value = CreditAccount.Currency.ID;
                ((NumberWrapper)ScriptState.OperationDocuments[0].Parameters["~ISMM"].Value).Value = (decimal)CurrentCreditSumm.Amount / CurrentCreditSumm.Currency.CRCF;
            }
        }

        /// <summary>
        /// Заполнение и сохранение проводочного документа
        /// </summary>
        private void saveOperDoc()
        {
            IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();

            try
            {
                saveProvider.BeginTransaction(ScriptState);

                // A draft operation document is created from the bank operation's typical
                // operation document only on the first save. Later calls reuse
                // OperationDocuments[0].
                if (ScriptState.OperationDocuments.Count == 0)
                {
                    RDraftOperationDocument draftDoc = new RDraftOperationDocument();
                    draftDoc.TypicalOperationDocumentID = ScriptState.BankOperation.TypicalOperationDocumentID.Value;

                    ScriptState.CreateOperationDocument(draftDoc);
                }

                // The presence of ~IMDE decides between adding the parameters and updating them,
                // so a second calculation edits the same parameter objects.
                if (ScriptState.OperationDocuments[0].Parameters["~IMDE"] == null)
                {
                    createOpDocParameters();
                }
                else
                {
                    reinitializeOpDocParameters();
                }

                // The operation document links the debit agreement as primary object, the credit
                // account's owner as secondary object and the primary document as its source. This
                // is why savePrimaryDoc must run first.
                ScriptState.OperationDocuments[0].PrimaryObjectID = DebitAgree.ID;
                ScriptState.OperationDocuments[0].PrimaryObjectBaseTypeID = DebitAgree.TypeID;
                ScriptState.OperationDocuments[0].SecondaryObjectID = (CreditAccount as RAccount).Owner.ID;
                ScriptState.OperationDocuments[0].SecondaryObjectBaseTypeID = (CreditAccount as RAccount).Owner.TypeID;
                ScriptState.OperationDocuments[0].PrimaryObjectDivisionID = ScriptState.OWID;
                ScriptState.OperationDocuments[0].TypicalOperationDocumentID = ScriptState.BankOperation.TypicalOperationDocumentID.Value;
                ScriptState.OperationDocuments[0].SourceDocumentID = CurrentDocument.ID;

                (ScriptState.OperationDocuments[0] as ROperationDocument).Save(saveProvider);

                saveProvider.Commit();
            }
            catch (Exception ex)
            {
                saveProvider.Rollback();

                // The error is thrown, so the caller stops.
                throw new RGeneralException("Ошибка сохранения операционного документа", ex);
            }
        }

        #endregion 

        #region Commands Methods

        /// <summary>
        /// Выполнение команды, перекрывающей закрытие окна
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Closing is routed through closeForm so that the postings and the primary document
            // are cleared first.
            closeForm();
        }

        /// <summary>
        /// Выполнить закрытие
        /// </summary>
        private void closeForm()
        {
            // If clearing throws, the exception leaves this method before base.OnCloseCommand is
            // reached.
            clearPrimaryDocInfo();
            base.OnCloseCommand();
        }

        /// <summary>
        /// Выполнение команды сохранения
        /// </summary>
        private void saveAccountings()
        {
            try
            {
                // The rest check uses the same flag that the form shows. With enough funds, the
                // stored postings are actualized.
                if (DecIsCurrentAccountRestNotEnough == 1)
                {
                    throw new RGeneralException("Операция невозможна. Недостаточно средств на счёте.");
                }

                actualize();
            }
            catch (RGeneralException exception)
            {
                ShowErrors(exception);
            }
            catch (Exception exception)
            {
                ShowErrors(new RGeneralException("Ошибка при актуализации.", exception));
            }
        }

        /// <summary>
        /// Актуализация
        /// </summary>
        private void actualize()
        {
            // Actualizes the postings of the first operation document under the script's OPID and
            // then runs the Ok command. This needs an earlier calculate to have created that
            // document.
            RAccountingProcess.Actual(REnvironment.Current.SaveProviderPool.GetProvider(), ScriptState.OperationDocuments[0], ScriptState.OPID, 1);

            OnOkCommand();
        }

        /// <summary>
        /// Пересчитать показатели
        /// </summary>
        private void recalculateIndicators()
        {
            // Only the value with priority 0 is zeroed, so the posting process derives it from the
            // other two, and the checks stop at the first match. Zeroing through the setters does
            // not change the priorities, because each priority method ignores a zero value.
            if (m_CreditSummPrioricy == 0)
            {
                CurrentCreditSummAmount = 0;
                return;
            }

            if (m_DebitSummPrioricy == 0)
            {
                CurrentDebitSummAmount = 0;
                return;
            }

            if (m_CoursePrioricy == 0)
            {
                DocumentCourse = 0;
            }
        }

        /// <summary>
        /// Пересмотреть рассчитываемые параметры после изменения поля
        /// </summary>
        private void changedPairRecalculatedParameters()
        {
            // All three markers are announced again, because a single input can shift every
            // priority.
            RaisePropertyChanged(() => DecIsRecalculatedCreditSummAmount);
            RaisePropertyChanged(() => DecIsRecalculatedDocumentCourse);
            RaisePropertyChanged(() => DecIsRecalculatedDebitSummAmount);
        }

        /// <summary>
        /// Пересмотреть приоритет суммы списания при расчёте
        /// </summary>
        private void changeDebitSummPriorityRecalculatedParameter()
        {
            // The priorities always form the set 2, 1 and 0. The value just entered takes 2, the
            // higher of the other two takes 1, and the lower one takes 0 and is calculated. From
            // debit 2, credit 0, course 1, entering a debit keeps that order, and a zero or null
            // amount changes nothing.
            if (m_CurrentDebitSumm.Amount != 0 && m_CurrentDebitSumm.Amount != null)
            {
                m_DebitSummPrioricy = 2;
                m_CreditSummPrioricy = m_CreditSummPrioricy >= m_CoursePrioricy ? 1 : 0;
                m_CoursePrioricy = m_CreditSummPrioricy >= m_CoursePrioricy ? 0 : 1;
            }

            changedPairRecalculatedParameters();
        }

        /// <summary>
        /// Пересмотреть приоритет суммы зачисления при расчёте
        /// </summary>
        private void changeCreditSummPriorityRecalculatedParameter()
        {
            // Example: from debit 2, credit 0, course 1, entering a credit gives credit 2, debit 1
            // and course 0, so the course is then derived from the two sums.
            if (m_CurrentCreditSumm.Amount != 0 && m_CurrentCreditSumm.Amount != null)
            {
                m_CreditSummPrioricy = 2;
                m_DebitSummPrioricy = m_DebitSummPrioricy >= m_CoursePrioricy ? 1 : 0;
                m_CoursePrioricy = m_DebitSummPrioricy >= m_CoursePrioricy ? 0 : 1;
            }

            changedPairRecalculatedParameters();
        }

        /// <summary>
        /// Пересмотреть приоритет курса при расчёте
        /// </summary>
        private void changeCoursePriorityRecalculatedParameter()
        {
            // Example: from debit 1, credit 2, course 0, entering a course gives course 2, credit
            // 1 and debit 0, so the debit sum is then derived. A zero course leaves the priorities
            // unchanged.
            if (m_DocumentCourse != 0)
            {
                m_CoursePrioricy = 2;
                m_DebitSummPrioricy = m_CreditSummPrioricy > m_DebitSummPrioricy ? 0 : 1;
                m_CreditSummPrioricy = m_CreditSummPrioricy > m_DebitSummPrioricy ? 1 : 0;
            }

            changedPairRecalculatedParameters();
        }

        #endregion

        #endregion
    }
}
