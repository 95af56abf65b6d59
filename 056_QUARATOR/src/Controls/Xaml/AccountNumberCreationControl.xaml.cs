/*
 * Builds a bank account number in two steps and checks it. GenerateNumberCommand fills a shared
 * account business object from the bound properties and asks it for a number from a template.
 * GenerateKeyCommand asks the same object to recompute the control key of the entered number with
 * the BIK. Whenever AccountNumber or BIK changes, a callback checks the key through the account
 * manager. It then publishes ValidAccountNumber and adds or removes the error on AccountNumber.
 * Setting BalanceAccountNumber looks up an accounting plan pattern, which serves as the template
 * when AccountNumberTemplate is empty.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.ABS.Interfaces;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Логика взаимодействия для AccountNumberCreationControl.xaml
    /// </summary>
    public partial class AccountNumberCreationControl : RObservableContentControl
    {
        /// <summary>
        /// Created lazily by the Account property and then kept, so every later generation reuses
        /// the same object and the fields assigned to it earlier.
        /// </summary>
        private IAccount account;
        private IAccountManager accountManager;
        /// <summary>
        /// Accepts only strings of nine or more digits and nothing else, e.g. "408178101" passes
        /// while "40817-810" and "12345" fail.
        /// </summary>
        readonly Regex accountNumberReg = new Regex(@"^\d{9,}$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Pattern found in the accounting plan for BalanceAccountNumber. GenerateNumber and
        /// CanGenerateNumber fall back to it when AccountNumberTemplate is empty.
        /// </summary>
        string balanceAccountNumberTemplate;

        public AccountNumberCreationControl()
        {            
            InitializeComponent();
        }

        #region DependencyProperty

        /// <summary>
        /// Binds two-way by default, so a generated or keyed number written here flows back to the
        /// bound source. Every change reruns the key validation.
        /// </summary>
        public static readonly DependencyProperty AccountNumberProperty = DependencyProperty.Register(
        "AccountNumber", typeof(string), typeof(AccountNumberCreationControl), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, AccountNumberValidationUpdated));

        public string AccountNumber
        {
            get { return (string)GetValue(AccountNumberProperty); }
            set { SetValue(AccountNumberProperty, value); }
        }

        /// <summary>
        /// A change of BIK also reruns the validation, because the key check depends on both the
        /// number and the BIK.
        /// </summary>
        public static readonly DependencyProperty BIKProperty = DependencyProperty.Register(
            "BIK", typeof(string), typeof(AccountNumberCreationControl), new PropertyMetadata(AccountNumberValidationUpdated));

        public string BIK
        {
            get { return (string)GetValue(BIKProperty); }
            set { SetValue(BIKProperty, value); }
        }

        public static readonly DependencyProperty AccountNumberTemplateProperty = DependencyProperty.Register(
            "AccountNumberTemplate", typeof(string), typeof(AccountNumberCreationControl));

        public string AccountNumberTemplate
        {
            get { return (string)GetValue(AccountNumberTemplateProperty); }
            set { SetValue(AccountNumberTemplateProperty, value); }
        }

        public static readonly DependencyProperty BalanceAccountNumberProperty = DependencyProperty.Register(
        "BalanceAccountNumber", typeof(string), typeof(AccountNumberCreationControl), new PropertyMetadata(BalanceAccountNumberUpdated));

        public string BalanceAccountNumber
        {
            get { return (string)GetValue(BalanceAccountNumberProperty); }
            set { SetValue(BalanceAccountNumberProperty, value); }
        }

        public static readonly DependencyProperty CurrencyIDProperty = DependencyProperty.Register(
        "CurrencyID", typeof(decimal?), typeof(AccountNumberCreationControl));

        public decimal? CurrencyID
        {
            get { return (decimal?)GetValue(CurrencyIDProperty); }
            set { SetValue(CurrencyIDProperty, value); }
        }

        public static readonly DependencyProperty SettlementBankIDProperty = DependencyProperty.Register(
        "SettlementBankID", typeof(decimal?), typeof(AccountNumberCreationControl));

        public decimal? SettlementBankID
        {
            get { return (decimal?)GetValue(SettlementBankIDProperty); }
            set { SetValue(SettlementBankIDProperty, value); }
        }

        public static readonly DependencyProperty OwnerIDProperty = DependencyProperty.Register(
        "OwnerID", typeof(decimal?), typeof(AccountNumberCreationControl));

        public decimal? OwnerID
        {
            get { return (decimal?)GetValue(OwnerIDProperty); }
            set { SetValue(OwnerIDProperty, value); }
        }

        public static readonly DependencyProperty OwnerTypeIDProperty = DependencyProperty.Register(
        "OwnerTypeID", typeof(long?), typeof(AccountNumberCreationControl));

        public long? OwnerTypeID
        {
            get { return (long?)GetValue(OwnerTypeIDProperty); }
            set { SetValue(OwnerTypeIDProperty, value); }
        }

        public static readonly DependencyProperty AccountTypeIDProperty = DependencyProperty.Register(
        "AccountTypeID", typeof(decimal?), typeof(AccountNumberCreationControl));

        public decimal? AccountTypeID
        {
            get { return (decimal?)GetValue(AccountTypeIDProperty); }
            set { SetValue(AccountTypeIDProperty, value); }
        }

        /// <summary>
        /// Equals AccountNumber only while its key checks as valid. Otherwise it holds an empty
        /// string.
        /// </summary>
        public static readonly DependencyProperty ValidAccountNumberProperty = DependencyProperty.Register(
        "ValidAccountNumber", typeof(string), typeof(AccountNumberCreationControl));

        public string ValidAccountNumber
        {
            get { return (string)GetValue(ValidAccountNumberProperty); }
            set { SetValue(ValidAccountNumberProperty, value); }
        }

        #endregion


        #region Properties
        /// <summary>
        /// On first access creates the account through the business factory and flags it New.
        /// GenerateKey and GenerateNumber share this one instance.
        /// </summary>
        private IAccount Account
        {
            get 
            {
                if (account == null)
                {
                    account = RBusinessObjectFactory.Current.CreateObject<IAccount>();
                    account.New = true;
                }
                return account; 
            }
        }

        private IAccountManager AccountManager
        {
            get
            {
                if (accountManager == null)
                {
                    accountManager = RBusinessObjectFactory.Current.CreateObject<IAccountManager>();                    
                }
                return accountManager;
            }
        }
        #endregion Properties

        #region Events

        /// <summary>
        /// Acts only on a non-empty value, and an empty one leaves the previous template in place.
        /// The template is cleared before the lookup, so if the helper returns null it stays empty.
        /// CanGenerateNumber then fails unless AccountNumberTemplate is set.
        /// </summary>
        private static void BalanceAccountNumberUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as AccountNumberCreationControl;
            if (ctl != null && !string.IsNullOrEmpty(ctl.BalanceAccountNumber))
            {
                ctl.balanceAccountNumberTemplate = string.Empty;

                var repAccountPlan = ServiceLocator.Instance.Resolve<IAccountingPlanAccountHelper>();
                var accList = repAccountPlan.GetIIAccountFromNumber(ctl.BalanceAccountNumber);
                if (accList != null)
                {
                    ctl.balanceAccountNumberTemplate = accList.AccountNodeNumberPattern;
                    ctl.RaisePropertyChanged("AccountNumberTemplate");
                }
            }
        }

        /// <summary>
        /// The key is checked only when the number has nine or more digits and the BIK is
        /// non-empty. An error is added only for a non-empty number that did not pass. For example,
        /// "12345" with any BIK shows the error, while an empty number clears it and leaves
        /// ValidAccountNumber empty.
        /// </summary>
        private static void AccountNumberValidationUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as AccountNumberCreationControl;
            if (ctl != null)
            {
                bool isKeyValid = false;                
                if (!string.IsNullOrEmpty(ctl.AccountNumber) && ctl.CanGenerateKey() && !string.IsNullOrEmpty(ctl.BIK))
                {
                    isKeyValid = ctl.AccountManager.CheckAccountKey(ctl.AccountNumber, ctl.BIK, true);
                }
                ctl.ValidAccountNumber = isKeyValid ? ctl.AccountNumber : string.Empty;

                ctl.RaisePropertyChanged("ValidAccountNumber");
                ctl.RemoveError("AccountNumber");
                if (string.IsNullOrEmpty(ctl.ValidAccountNumber) && !string.IsNullOrEmpty(ctl.AccountNumber))
                {
                    ctl.AddError("AccountNumber", "Ошибка при проверке контрольного ключа счета");
                }
            }
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Генерация ключа номера счета
        /// </summary>
        private void GenerateKey()
        {
            try
            {
                var accountKey =  Account.GenerateAccountKey(AccountNumber, BIK, AccountLocationType.Russian);
                // Assigning the new number triggers AccountNumberValidationUpdated, so
                // ValidAccountNumber and the error are recomputed at once.
                AccountNumber = accountKey;
            }
            catch (Exception ex)
            {
                // On failure the exception text is shown and AccountNumber keeps its previous
                // value.
                MessageBox.Show(ex.ToString(), "Ошибка формирование ключа в номере счета");
            }
        }

        /// <summary>
        /// Генерация номера счета
        /// </summary>
        private void GenerateNumber()
        {
            try
            {
                using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    IErrorCollection errorCollection = new RErrorCollection();
                    // Cleared first, so a failed generation leaves the field empty. The change
                    // also reruns validation, which removes any earlier error.
                    AccountNumber = string.Empty;
                    // Заполняем обязательные поля
                    Account.Currency = REnvironment.Current.SystemPreferences.CurrencyServicingCollection.Find(CurrencyID.Value);
                    Account.SettlementBank = RBusinessObjectFactory.Current.GetObject<QUARATOR.Business.BankTopology.IBank>(SettlementBankID.Value);
                    Account.BalanceAccountNumber = BalanceAccountNumber;
                    // The owner is a bare RObject carrying only the ID and type ID taken from the
                    // bound properties.
                    var owner = new RObject(true);
                    owner.ID = OwnerID.Value;
                    owner.TypeID = OwnerTypeID.Value;
                    Account.Owner = owner;
                    var bankAccountType = RBusinessObjectFactory.Current.CreateObject<QUARATOR.Business.Financial.IAccountType>();
                    bankAccountType.New = true;
                    bankAccountType.ID = AccountTypeID.Value;
                    Account.AccountType = bankAccountType;
                    // An explicit AccountNumberTemplate wins over the pattern derived from the
                    // balance account number.
                    var template = !string.IsNullOrEmpty(AccountNumberTemplate) ? AccountNumberTemplate : balanceAccountNumberTemplate;
                    var accountNumber = Account.GenerateAccountNumber(template, provider, out errorCollection);
                    // Any reported error is rethrown as RGeneralException, so the catch below
                    // shows the error collection and AccountNumber stays empty.
                    if (errorCollection.Count == 0)
                    {
                        AccountNumber = accountNumber;
                    }
                    else
                    {
                        throw new RGeneralException(errorCollection);
                    }

                }
            }
            catch (RGeneralException ex)
            {
                MessageBox.Show(ex.ErrorCollection.ToString(), "Ошибка формирования номера счета");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Ошибка формирования номера счета");
            }
        }


        private bool CanGenerateKey()
        {
            return !string.IsNullOrEmpty(AccountNumber) && accountNumberReg.IsMatch(AccountNumber);
        }

        /// <summary>
        /// BalanceAccountNumber is only checked for null here, so an empty string still passes.
        /// </summary>
        private bool CanGenerateNumber()
        {
            return (!string.IsNullOrEmpty(AccountNumberTemplate) ||
                    !string.IsNullOrEmpty(balanceAccountNumberTemplate)) &&
                   CurrencyID != null &&
                   SettlementBankID != null &&
                   BalanceAccountNumber != null &&
                   OwnerID != null &&
                   OwnerTypeID != null &&
                   AccountTypeID != null;
        }
        #endregion

        #region Commands
        /// <summary>
        /// A new command is built on each read, and its CanExecute reads the control's current
        /// state.
        /// </summary>
        public ICommand GenerateKeyCommand
        {
            get
            {
                return new RDelegateCommand(() => GenerateKey(),
                                            () => CanGenerateKey());
            }
        }
        public ICommand GenerateNumberCommand
        {
            get
            {
                return new RDelegateCommand(() => GenerateNumber(),
                                            () => CanGenerateNumber());
            }
        }
        #endregion
    }
}
