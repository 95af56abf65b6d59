namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	using System;
	using System.Linq;
	using System.ComponentModel;

	using QUARATOR.Business.Money;
	using QUARATOR.Business.Financial;
	using QUARATOR.Business.BankTopology;

	using QUARATOR.Common;
	using QUARATOR.Core;

	using QUARATOR.Collection;

	using QUARATOR.Financial.Account.Services;
	using QUARATOR.ViewModel.Core;


	/// <summary>
	/// Класс модели представления редактируемого счета
	/// </summary>
	public class EditableAccountViewModel : ObservableObject
	{
		/// <summary>
		/// Класс объекта Счет
		/// </summary>
		private RAccount m_Account;

		/// <summary>
		/// Получатель доступных консолидированных счетов
		/// </summary>
		AvailableConsolidatedAccountsGetter m_AvailableConsolidatedAccountsGetter;

		/// <summary>
		/// Признак можно подгружать доступные подчиненные счета для выбранной модели
		/// </summary>
		private bool m_bCanQueryConsolidatedAccounts;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="account">Счет</param>
		/// <param name="mode">Режим редактирования</param>
		public EditableAccountViewModel(RAccount account, ViewModelEditMode mode)
		{
			m_Account = account;

			EditMode = mode;

			// Changes made on the account itself are forwarded through m_Account_PropertyChanged,
			// so bound views refresh even when this view model did not make the edit.
			m_Account.PropertyChanged += m_Account_PropertyChanged;
		}

		/// <summary>
		/// Свойство - признак режима чтения
		/// </summary>
		public bool IsReadonly { get { return EditMode == ViewModelEditMode.ReadOnly; } }

		/// <summary>
		/// Свойство - признак режима редактирования
		/// </summary>
		public bool IsEditMode { get { return !IsReadonly; } }

		private bool isNew;

		/// <summary>
		/// Свойство - признак нового счета
		/// </summary>
		public bool IsNew {
			get
			{
				return isNew;
			}
			set
			{
				isNew = value;

				RaisePropertyChanged(() => IsNew);
			}
		}

		private bool isToDelete;

		/// <summary>
		///  Свойство - признак фиктивного удаления счета
		/// </summary>
		public bool IsToDelete
		{
			get
			{
				return isToDelete;
			}
			set
			{
				isToDelete = value;
				// The account's Deleted flag is written together with the field, so the view state
				// and the account stay in step.
				m_Account.Deleted = value;

				RaisePropertyChanged(() => IsToDelete);
			}
		}

		/// <summary>
		/// Режим редактирования
		/// </summary>
		public ViewModelEditMode EditMode { get; set; }

		#region Properties

		/// <summary>
		/// Номер счета
		/// </summary>
		public string AccountNumber
		{
			get
			{
				return m_Account.Name;
			}
			set
			{
				m_Account.Name = value;
				RaisePropertyChanged(() => AccountNumber);
			}
		}

		/// <summary>
		/// Номер подчиненного счета
		/// </summary>
		public string ConsolidatedAccountNumber
		{
			get
			{
				// No consolidated account gives an empty string rather than null. This value is
				// computed, so setters that change the consolidated account must also raise its
				// change.
				if (m_Account.ConsolidatedAccount != null)
				{
					return m_Account.ConsolidatedAccount.Name;
				}

				return String.Empty;
			}
		}

		private ObservableCollectionWithViewFactory<IAccountType> userAccountTypes;

		/// <summary>
		/// Типы пользовательских счетов
		/// </summary>
		public ObservableCollectionWithViewFactory<IAccountType> UserAccountTypes
        {
            get
            {
                // Built once on first read and cached. Only account types whose MemberType equals
                // 110 are offered.
                if (userAccountTypes == null)
                {
                    userAccountTypes = new ObservableCollectionWithViewFactory<IAccountType>(
                        from accounttype in RAccountTypeCollection.AccountTypeCollection
                        where accounttype.MemberType == 110
                        select accounttype);
                }
                return userAccountTypes;
            }
        }

		/// <summary>
		/// Вид счета
		/// </summary>
		public IAccountType AccountType
		{
			get
			{
				// Returns null when the account's type is not an IAccountType.
				if (m_Account.AccountType is IAccountType)
				{
					return m_Account.AccountType as IAccountType;
				}

				return null;
			}
			set
			{
				m_Account.AccountType = value;
				RaisePropertyChanged(() => AccountType);
			}
		}

		/// <summary>
		/// Валюта счета
		/// </summary>
		public ICurrency AccountCurrency
		{
			get
			{
				return m_Account.Currency;
			}
			set
			{
				m_Account.Currency = value;
				RaisePropertyChanged(() => AccountCurrency);
			}
		}

		/// <summary>
		/// Балансовый счет
		/// </summary>
		public string MetricValue
		{
			get
			{
				return m_Account.MetricValue;
			}
			set
			{
				m_Account.MetricValue = value;
				RaisePropertyChanged(() => MetricValue);
			}
		}

		/// <summary>
		/// Дата начала действия
		/// </summary>
		public DateTime? StartDate
		{
			get
			{
				return m_Account.StartDate;
			}
			set
			{
				m_Account.StartDate = value;
				RaisePropertyChanged(() => StartDate);
			}
		}

		/// <summary>
		/// Дата закрытия счета
		/// </summary>
		public DateTime? CloseDate
		{
			get
			{
				return m_Account.CloseDate;
			}
			set
			{
				m_Account.CloseDate = value;
				RaisePropertyChanged(() => CloseDate);
			}
		}

		/// <summary>
		/// Подчиненный счет
		/// </summary>
		public IConsolidatedAccount ConsolidatedAccount
		{
			get
			{
				return m_Account.ConsolidatedAccount;
			}
			set
			{
				m_Account.ConsolidatedAccount = value;
				RaisePropertyChanged(() => ConsolidatedAccount);
				// ConsolidatedAccountNumber is derived from ConsolidatedAccount, so it is raised
				// as well.
				RaisePropertyChanged(() => ConsolidatedAccountNumber);
			}
		}

		/// <summary>
		/// Банк отправителя
		/// </summary>
		public IBank SettlementBank
		{
			get
			{
				return m_Account.SettlementBank;
			}
			set
			{
				m_Account.SettlementBank = value;
				RaisePropertyChanged(() => SettlementBank);
			}
		}

		/// <summary>
		/// Комментарии по счету
		/// </summary>
		public string AccountComment
		{
			get
			{
				return m_Account.Comment;
			}
			set
			{
				m_Account.Comment = value;
				RaisePropertyChanged(() => AccountComment);
			}
		}

		/// <summary>
		/// Доступные подчиненные счета
		/// </summary>
		public ObservableCollectionWithViewFactory<IConsolidatedAccount> AvailableConsolidatedAccounts
		{
			get
			{
				// Every read builds a new collection. Once querying is enabled, each read also
				// creates a new getter and loads it again. The Empty entry is appended after the
				// loaded items.
				if (m_bCanQueryConsolidatedAccounts)
				{
					m_AvailableConsolidatedAccountsGetter = new AvailableConsolidatedAccountsGetter(m_Account.GetAccountService());
					m_AvailableConsolidatedAccountsGetter.Load();
					m_AvailableConsolidatedAccounts = new ObservableCollectionWithViewFactory<IConsolidatedAccount>(m_AvailableConsolidatedAccountsGetter);
					m_AvailableConsolidatedAccounts.Add(RConsolidatedAccount.Empty);
				}
				else
				{
					// Until querying is enabled, the selector holds exactly one entry: the current
					// consolidated account, or the Empty entry when there is none.
					m_AvailableConsolidatedAccounts = new ObservableCollectionWithViewFactory<IConsolidatedAccount>();
					if (ConsolidatedAccount != null)
					{
						m_AvailableConsolidatedAccounts.Add(ConsolidatedAccount);
					}
					else
					{
						m_AvailableConsolidatedAccounts.Add(RConsolidatedAccount.Empty);
					}
				}

				return m_AvailableConsolidatedAccounts;
			}
		}

		/// <summary>
		/// Свойство - признак генерации номера счета
		/// </summary>
		public bool AccountNumberGenerated { get; set; }

		#endregion

		/// <summary>
		/// Установка признака удаления
		/// </summary>
		/// <param name="deleted">Удален</param>
		public void SetAccountDeleted(bool deleted)
		{
			// Changes only the account's flag. IsToDelete keeps its value, and no change is
			// raised.
			m_Account.Deleted = deleted;
		}

		/// <summary>
		/// Возвращает объект Счет
		/// </summary>
		/// <returns>Счет</returns>
		public IAccount GetAccount()
		{
			return m_Account;
		}

		/// <summary>
		/// Сгенерировать номер счета
		/// </summary>
		/// <param name="pConnection">Провайдер сохранения</param>
		/// <param name="errorCollection">Коллекция ошибок</param>
		/// <returns>Истина-успешное выполнение, Ложь-ошибка при генерации номера счета</returns>
		public bool GenerateAccountNumber(IRSaveProvider pConnection, out RErrorCollection errorCollection)
		{
			String sDescription;

			// With no number yet, a full number is generated through the provider. With an
			// existing number, only a key is generated from it.
			if (String.IsNullOrEmpty(AccountNumber))
			{
				sDescription = m_Account.GenerateAccountNumber(pConnection,
					out errorCollection);
			}
			else
			{
				sDescription = m_Account.GenerateAccountKey(out errorCollection);
			}
			
			// An empty result leaves Name unchanged and returns false. errorCollection always
			// comes from the account call.
			if (!String.IsNullOrEmpty(sDescription))
			{
				m_Account.Name = sDescription;
                RaisePropertyChanged(() => AccountNumber);
                RaisePropertyChanged(() => ConsolidatedAccountNumber);

				RefreshAvailableConsolidatedAccounts();

				return true;
			}

			return false;
		}

		/// <summary>
		/// Обновляет доступные подчиннные счета для выбора
		/// </summary>
		private void RefreshAvailableConsolidatedAccounts()
		{
			// The flag is only ever set to true. From here on, every read of
			// AvailableConsolidatedAccounts queries the account service.
			m_bCanQueryConsolidatedAccounts = true;
			RaisePropertyChanged(() => AvailableConsolidatedAccounts);
		}

		/// <summary>
		/// Проверка заполнения счета
		/// </summary>
		/// <returns>Результат проверки счета</returns>
		public IErrorCollection Validate(IRSaveProvider provider)
		{
			return m_Account.Validate(provider);
		}

		/// <summary>
		/// Обработчик изменение указаного объекта Счет
		/// </summary>
		/// <param name="sender">Объект-инициатор события</param>
		/// <param name="e">Аргументы события</param>
		private void m_Account_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Property names not listed here, such as Name or MetricValue, are not forwarded.
			switch (e.PropertyName)
			{
				case CONST_MODEL_HELPER.ACCOUNTTYPE:
					this.RaisePropertyChanged(() => this.AccountType);
					break;
				case CONST_MODEL_HELPER.CURRENCY:
					this.RaisePropertyChanged(() => AccountCurrency);
					// A currency change also reloads the consolidated accounts that can be chosen.
					RefreshAvailableConsolidatedAccounts();
					break;
				case CONST_MODEL_HELPER.STARTDATE:
					this.RaisePropertyChanged(() => this.StartDate);
					break;
				case CONST_MODEL_HELPER.CLOSEDATE:
					this.RaisePropertyChanged(() => this.CloseDate);
					break;
				case CONST_MODEL_HELPER.CONSOLIDATEDACCOUNT:
					this.RaisePropertyChanged(() => this.ConsolidatedAccount);
					break;
				case CONST_MODEL_HELPER.BANKTOPOLOGY_SETTLEMENTBANK:
					this.RaisePropertyChanged(() => this.SettlementBank);
					break;
				case CONST_MODEL_HELPER.COMMENT:
					this.RaisePropertyChanged(() => this.AccountComment);
					break;
			}
		}

		private ObservableCollectionWithViewFactory<IConsolidatedAccount> m_AvailableConsolidatedAccounts;

	}
}
