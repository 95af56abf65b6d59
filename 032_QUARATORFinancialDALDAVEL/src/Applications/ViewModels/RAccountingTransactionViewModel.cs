/*
 * Builds and saves accounting entries for a bank operation, in the work mode taken from the
 * starting activity: new adjustment entries, or reversal or deletion entries for the operation's
 * preloaded documents. The constructor checks department access to both accounts of each preloaded
 * entry, then fills TransactionCollection according to WorkMode. Adding an entry later either
 * creates a blank adjustment or starts a selection typical operation, whose termination handler
 * loads and appends the chosen entry. SelectedTransaction is the shared state most bindings read,
 * and setting it resets the tab index to -1 so the getter picks a tab again. On OK, Execute
 * validates, deletes the bank operation's existing operation documents, then saves each entry in
 * its own provider transaction with a new operation document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Collections.ObjectModel;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Web.DataContracts;
using QUARATOR.Core.OperationEngine;

using QUARATOR.Controls;

using QUARATOR.Business.Accounting;
using QUARATOR.Business.Financial;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Address;
using QUARATOR.Business.Core.Geography;
using QUARATOR.Business.Accounting.RWS;
using QUARATOR.Business.Accounting.Service;
using QUARATOR.BankOperation;
using QUARATOR.BusinessFactory;

using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Activity.OperationEngine.Applications.Activities;

using QUARATOR.TypeManager;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Core.SpecialControls;
using QUARATOR.Unity.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// Модель представления для создания корректирующих и сторнирующих проводок
	/// </summary>
	public class RAccountingTransactionViewModel
		: RBaseEditablePhaseViewModel
	{
		/// <summary>
		/// Конструктор модели представления
		/// </summary>
		/// <param name="activity">Активность</param>
		public RAccountingTransactionViewModel(IActivity activity)
			: base(activity)
		{
			// The activity is cast with `as` and dereferenced at once, so any activity other than
			// RAccountingTransactionActivity ends in a NullReferenceException. WorkMode is set
			// first because every branch below reads it.
			this.WorkMode = (activity as RAccountingTransactionActivity).WorkMode;
			// scriptState belongs to the activity. Each of its OperationDocuments is expected to
			// carry an RAccountingTransaction as PrimaryObject, and the direct casts below throw
			// otherwise.
			var scriptState = (activity as RAccountingTransactionActivity).ScriptState;
			// проверка наличия доступа ко всем аналитическим счетам выбранных проводок.
			foreach (QUARATOR.Business.BankOperation.IOperationDocument operationDocument in scriptState.OperationDocuments)
			{
				try
				{
					// Checks the debit account, then the credit account. CheckAccessToAccount
					// throws RGeneralException when the department service returns 0.
					this.CheckAccessToTransaction((RAccountingTransaction)operationDocument.PrimaryObject);
				}
				catch (RGeneralException ex)
				{
					// A denied account shows the errors, copies them into ScriptState and
					// terminates the activity; the foreach and the mode branches below still run
					// afterwards.
					this.ShowErrors(ex.ErrorCollection);
					this.ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
					this.Activity.Terminate();
				}
			}

			// Adjustment modes start with one blank adjustment entry and do not wrap the preloaded
			// documents. The two reversal modes turn each preloaded document into a reversal
			// entry.
			if ((this.WorkMode == AccountingTransactionWorkModeType.AdjustmentTransactions) ||
				(this.WorkMode == AccountingTransactionWorkModeType.AdjustmentTransactionsByAnalyticalAccounts))
			{
				this.CreateTransaction();
			}
			else if ((this.WorkMode == AccountingTransactionWorkModeType.ReverseTransactions) ||
				(this.WorkMode == AccountingTransactionWorkModeType.AdjustmentThroughTheReversal))
			{
				foreach (QUARATOR.Business.BankOperation.IOperationDocument operationDocument in scriptState.OperationDocuments)
				{
					// Each preloaded document becomes a viewer in the reversal role with save mode
					// Reverse, dated with the bank operation's OperDate.
					AccountingTransactionViewer transaction = new AccountingTransactionViewer(
						AccountingTransactionRole.ReverseTransaction,
						(RAccountingTransaction)operationDocument.PrimaryObject,
						this.WorkMode,
						RAccountingTransactionSaveMode.Reverse,
						this.ScriptState.BankOperation.OperDate);
					this.TransactionCollection.Add(transaction);
					//проверяем наличие сторнирующей проводки
					IsHasReverseTransactionsAdapter __IsHasReverseTransactionsAdapter = new IsHasReverseTransactionsAdapter(transaction.PrimaryTransaction.ID,
						transaction.PrimaryTransaction.TypicalAccountingTransactionDocument.ID);

					// The adapter is queried by the original entry's ID and its typical document
					// ID. An existing reversal only raises a warning; the entry stays in the list.
					__IsHasReverseTransactionsAdapter.Execute();
					if (__IsHasReverseTransactionsAdapter.IsHasReverseTransactions)
					{
						MessageBox.Show("По выбранному документу уже существуют сторнирующие проводки!", "Предупреждение", MessageBoxButton.OK);
					}
				}
				// Selecting the first entry fires the notification chain in SelectedTransaction's
				// setter; with no documents the selection stays null.
				this.SelectedTransaction = this.TransactionCollection.Any() ? this.TransactionCollection.First() : null;
			}
			else if (this.WorkMode == AccountingTransactionWorkModeType.DeleteAccountingTransactions)
			{
				foreach (QUARATOR.Business.BankOperation.IOperationDocument operationDocument in scriptState.OperationDocuments)
				{
					// Deletion uses the reversal role too, but with save mode Delete. Execute
					// checks that save mode to send the entry through the account-owner branch.
					AccountingTransactionViewer transaction = new AccountingTransactionViewer(
						AccountingTransactionRole.ReverseTransaction,
						(RAccountingTransaction)operationDocument.PrimaryObject,
						this.WorkMode,
						RAccountingTransactionSaveMode.Delete,
						this.ScriptState.BankOperation.OperDate);
					this.TransactionCollection.Add(transaction);
				}
				this.SelectedTransaction = this.TransactionCollection.Any() ? this.TransactionCollection.First() : null;
			}
		}

		AccountingTransactionWorkModeType workMode;
		/// <summary>
		/// Режим работы операции
		/// </summary>
		public AccountingTransactionWorkModeType WorkMode
		{
			get
			{
				return this.workMode;
			}
			set
			{
				this.workMode = value;

				this.RaisePropertyChanged(() => this.WorkMode);
			}
		}

		/// <summary>
		/// Включена ли вкладка
		/// </summary>
		public bool TabsIsEnabled
		{
			get
			{
				// Derived from the selection and has no change notification of its own, so
				// SelectedTransaction's setter raises it.
				return (this.SelectedTransaction != null);
			}
		}

		AccountingTransactionViewerCollection transactionCollection;
		/// <summary>
		/// Список проводок, сторнирование или корректирование
		/// </summary>
		public AccountingTransactionViewerCollection TransactionCollection
		{
			get
			{
				// Created lazily so the constructor and bindings never read null. If the setter
				// stores null, the next read creates a new empty collection without raising a
				// change.
				if (transactionCollection == null)
				{
					transactionCollection = new AccountingTransactionViewerCollection();
				}
				return transactionCollection;
			}
			set
			{
				this.transactionCollection = value;

				this.RaisePropertyChanged(() => this.TransactionCollection);
			}
		}

		/// <summary>
		/// Элементы панели инструментов
		/// </summary>
		public ObservableCollection<object> ToolBarItems
		{
			get
			{
				// Builds a new collection, and new command objects, on every read.
				return new ObservableCollection<object>()
				{
					new RViewModelMenuItem()
					{
						Icon = QUARATOR.Controls.Images.Plus16X16BitmapImage,
						ToolTip = "Добавить",
						ItemCommand = this.AddTransactionCommand
					},
					 new RViewModelMenuItem()
					{
						Icon = QUARATOR.Controls.Images.Delete16X16BitmapImage,
						ToolTip = "Удалить",
						ItemCommand = this.DeleteTransactionCommand
					},
					new RViewModelSeparator(),
					new RViewModelMenuItem()
					{
						Icon = QUARATOR.Controls.Images.Create16X16BitmapImage,
						ToolTip = "Создать корректирующую проводку",
						ItemCommand = this.CreateTransactionCommand
					}
				};
			}
		}

		AccountingTransactionViewer selectedTransaction;
		/// <summary>
		/// Выбранная проводка
		/// </summary>
		public AccountingTransactionViewer SelectedTransaction
		{
			get
			{
				return this.selectedTransaction;
			}
			set
			{
				this.selectedTransaction = value;

				this.RaisePropertyChanged(() => this.SelectedTransaction);

				// Raised after the selection itself so bindings that read the debit, credit,
				// exchange-difference accounts and sums through the selected viewer refresh for
				// the new entry.
				this.RaisePropertyChanged(() => this.SelectedTransaction.Debit);
				this.RaisePropertyChanged(() => this.SelectedTransaction.DebitSum);
				this.RaisePropertyChanged(() => this.SelectedTransaction.DebitCurrency);
				this.RaisePropertyChanged(() => this.SelectedTransaction.Credit);
				this.RaisePropertyChanged(() => this.SelectedTransaction.CreditSumAmount);
				this.RaisePropertyChanged(() => this.SelectedTransaction.ExchangeDifference);
				this.RaisePropertyChanged(() => this.SelectedTransaction.ExchangeDifferenceSumAmount);

				this.RaisePropertyChanged(() => this.TabsIsEnabled);
				this.RaisePropertyChanged(() => this.SelectedTransactionIsReverse);
				this.RaisePropertyChanged(() => this.SelectedTransactionIsAdjustment);

				// Each command getter returns a new RDelegateCommand, so raising these makes
				// bindings fetch commands whose can-execute reflects the new selection.
				this.RaisePropertyChanged(() => this.AddTransactionCommand);
				this.RaisePropertyChanged(() => this.DeleteTransactionCommand);
				this.RaisePropertyChanged(() => this.ViewStatementCommand);
				this.RaisePropertyChanged(() => this.CreateTransactionCommand);

				// Set to true on every selection change; nothing in this class sets it back to
				// false.
				this.NeedToResetAccountSelector = true;
				// -1 tells the TabControlSelectedIndex getter to choose the tab again. The setter
				// raises a change, so the view re-reads the index and the getter picks the tab by
				// role.
				this.TabControlSelectedIndex = -1;
			}
		}

		/// <summary>
		/// Выбранная проводка сторнирующая
		/// </summary>
		public bool SelectedTransactionIsReverse
		{
			get
			{
				return ((this.SelectedTransaction != null)
					&& (this.SelectedTransaction.Role == AccountingTransactionRole.ReverseTransaction));
			}
			// The value is derived from SelectedTransaction.Role, so an assigned value is
			// discarded.
			set
			{
			}
		}

		/// <summary>
		/// Выбранная проводка корректирующая
		/// </summary>
		public bool SelectedTransactionIsAdjustment
		{
			get
			{
				return ((this.SelectedTransaction != null)
					&& (this.SelectedTransaction.Role == AccountingTransactionRole.AdjustmentTransaction));
			}
			// The value is derived from the role, so an assigned value is discarded.
			set
			{
			}
		}

		/// <summary>
		/// Public backing field; writing it directly skips the change notification the property
		/// raises.
		/// </summary>
		public int tabControlSelectedIndex;
		/// <summary>
		/// Закладки проводок
		/// </summary>
		public int TabControlSelectedIndex
		{
			get
			{
				// With -1 and a selection, reversal entries open on tab 3 and others on tab 0. With
				// -1 and no selection the index becomes 0; any other stored value is kept.
				if (tabControlSelectedIndex == -1 && SelectedTransaction != null)
				{
					// Example: selecting a reversal entry stores -1, and the next read stores and
					// returns 3. An adjustment entry gives 0 instead.
					tabControlSelectedIndex = (SelectedTransaction.Role == AccountingTransactionRole.ReverseTransaction) ? 3 : 0;
				}
				else if (tabControlSelectedIndex == -1)
				{
					tabControlSelectedIndex = 0;
				}
				return tabControlSelectedIndex;
			}
			set
			{
				this.tabControlSelectedIndex = value;

				this.RaisePropertyChanged(() => this.TabControlSelectedIndex);
			}
		}

		/// <summary>
		/// Счет по дебету
		/// </summary>
		public IBaseAccount SelectedTransactionDebit
		{
			get
			{
				// This wrapper and the two below expose the selected entry's accounts. With no
				// selection, get returns null and set only raises the change.
				if (this.SelectedTransaction != null)
				{
					return this.SelectedTransaction.Debit;
				}
				return null;
			}
			set
			{
				if (this.SelectedTransaction != null)
				{
					this.SelectedTransaction.Debit = value;
				}

				this.RaisePropertyChanged(() => this.SelectedTransactionDebit);
			}
		}

		/// <summary>
		/// Счет по кредиту
		/// </summary>
		public IBaseAccount SelectedTransactionCredit
		{
			get
			{
				if (this.SelectedTransaction != null)
				{
					return this.SelectedTransaction.Credit;
				}
				return null;
			}
			set
			{
				if (this.SelectedTransaction != null)
				{
					this.SelectedTransaction.Credit = value;
				}

				this.RaisePropertyChanged(() => this.SelectedTransactionCredit);
			}
		}

		/// <summary>
		/// Счет по курсовой разнице
		/// </summary>
		public IBaseAccount SelectedTransactionExchangeDifference
		{
			get
			{
				if (this.SelectedTransaction != null)
				{
					return SelectedTransaction.ExchangeDifference;
				}
				return null;
			}
			set
			{
				if (this.SelectedTransaction != null)
				{
					this.SelectedTransaction.ExchangeDifference = value;
				}

				this.RaisePropertyChanged(() => this.SelectedTransactionExchangeDifference);
			}
		}

		/// <summary>
		/// Внутренний метод выполнения
		/// </summary>
		private void Execute()
		{
			// success turns false when the user declines the validation errors or a save stops the
			// loop; only a true value reaches the base OK handling.
			bool success = true;

			this.ErrorCollection.Clear();
			// Validation errors are collected in the base class's temporary error collection.
			// ShowErrors' return value decides whether saving goes on.
			IErrorCollection errorCollection = this.GetTemporaryErrors;
			errorCollection.AddRange(TransactionCollection.Validate());
			if (errorCollection.Count > 0)
			{
				success = this.ShowErrors(errorCollection);
			}
			if (success)
			{
				IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();

				// The bank operation's existing operation documents are deleted in one provider
				// transaction before new ones are written. Each OK run therefore replaces the
				// documents rather than adding to them.
				if (this.ScriptState.BankOperation.OperationDocuments.Count > 0)
				{
					saveProvider.BeginTransaction(this.ScriptState);
					foreach (ROperationDocument document in this.ScriptState.BankOperation.OperationDocuments)
					{
						document.Delete(saveProvider);
					}
					saveProvider.Commit();
				}

				// Saved entries are collected here and removed only after the foreach over
				// TransactionCollection has finished.
				List<AccountingTransactionViewer> removeItemCollection = new List<AccountingTransactionViewer>();

				foreach (AccountingTransactionViewer transaction in this.TransactionCollection)
				{
					bool needToShowErrors;
					try
					{
						// Each entry gets its own provider transaction, so entries committed
						// before a failure stay saved.
						saveProvider.BeginTransaction(this.ScriptState);
						// A reversal entry that is not a delete gets an operation document
						// pointing at the original entry: the typical document ID as base type and
						// the entry ID as object.
						if ((transaction.Role == AccountingTransactionRole.ReverseTransaction) && (transaction.NewTransaction.SaveMode != RAccountingTransactionSaveMode.Delete))
						{
							ROperationDocument operationDocument = new ROperationDocument(this.ScriptState.BankOperation);
							operationDocument.New = true;
							operationDocument.PrimaryObjectBaseTypeID = Convert.ToInt64(transaction.PrimaryTransaction.TypicalAccountingTransactionDocument.ID);
							operationDocument.PrimaryObjectID = transaction.PrimaryTransaction.ID;
							operationDocument.Save(saveProvider);
							transaction.Save(saveProvider, operationDocument);
						}
						else if ((transaction.Role == AccountingTransactionRole.AdjustmentTransaction) || (transaction.NewTransaction.SaveMode == RAccountingTransactionSaveMode.Delete))
						{
							// Adjustments and deletes get a document keyed by account owners:
							// debit owner as primary object, credit owner as secondary. A null
							// owner type or ID becomes 0.
							ROperationDocument operationDocument = new ROperationDocument(this.ScriptState.BankOperation);
							operationDocument.New = true;
							operationDocument.PrimaryObjectBaseTypeID = Convert.ToInt64(transaction.Debit.OwnerTypeID ?? 0);
							operationDocument.PrimaryObjectID = transaction.Debit.OwnerId ?? 0;
							operationDocument.PrimaryObjectDivisionID = transaction.Debit.OwnerDepartment.ID;
							operationDocument.SecondaryObjectBaseTypeID = Convert.ToInt64(transaction.Credit.OwnerTypeID ?? 0);
							operationDocument.SecondaryObjectID = transaction.Credit.OwnerId ?? 0;
							operationDocument.SecondaryObjectDivisionID = transaction.Credit.OwnerDepartment.ID;
							operationDocument.Save(saveProvider);
							transaction.Save(saveProvider, operationDocument);
						}
						saveProvider.Commit();
						removeItemCollection.Add(transaction);
					}
					catch (RGeneralException ex)
					{
						needToShowErrors = this.ShowErrors(ex.ErrorCollection, ex.Message);
						if (needToShowErrors)
						{
							// If ShowErrors returns true and GetOnlyErrorsCollection is empty, the
							// entry is committed and counted as saved. Any real error, or a false
							// result, rolls the entry back and stops further saves.
							if (ex.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
							{
								success = false;
								saveProvider.Rollback();
								break;
							}
							else
							{
								saveProvider.Commit();
								removeItemCollection.Add(transaction);
							}
						}
						else
						{
							success = false;
							saveProvider.Rollback();
							break;
						}
					}
					catch (Exception ex)
					{
						// Any other exception rolls back the current entry and stops the loop.
						// Entries committed earlier remain saved and are the only ones removed
						// from the list.
						success = false;
						saveProvider.Rollback();
						this.ShowErrors(ex);
						break;
					}
				}

				foreach (AccountingTransactionViewer transaction in removeItemCollection)
				{
					this.TransactionCollection.Remove(transaction);
				}

				// All entries before the one that stopped the loop were saved, so the first
				// remaining entry is the failed one. If everything saved, the list is empty and
				// the selection becomes null.
				this.SelectedTransaction = this.TransactionCollection.Any() ? this.TransactionCollection.First() : null;
			}
			if (success)
			{
				// Base OK handling runs only when no entry stopped the loop. After a break the
				// view model stays open with the unsaved entries.
				base.OnOkCommand();
			}
		}

		private void AddTransaction()
		{
			// Adjustment modes add a blank entry; reversal, adjustment-through-reversal and delete
			// modes open the entry selection. Any other mode does nothing.
			switch (WorkMode)
			{
				case AccountingTransactionWorkModeType.AdjustmentTransactions: this.CreateTransaction(); break;
				case AccountingTransactionWorkModeType.AdjustmentTransactionsByAnalyticalAccounts: this.CreateTransaction(); break;
				case AccountingTransactionWorkModeType.ReverseTransactions: this.SelectTransaction(); break;
				case AccountingTransactionWorkModeType.AdjustmentThroughTheReversal: this.SelectTransaction(); break;
				case AccountingTransactionWorkModeType.DeleteAccountingTransactions: this.SelectTransaction(); break;
			}
		}

		private void SelectTransaction()
		{
			RNamedNullableValueListBase operationParameters = new RNamedNullableValueList();
			//ВыбиратьОбъект
			RNamedNullableValue value = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
			operationParameters.Add(value);

			// Selection runs asynchronously in a separate typical operation with the select-object
			// flag set to true; the chosen entry arrives in selectTransaction_Terminated.
			ExecuteTypicalOperation(TypicalOperationSystemName.SelectAccountingTransactions, operationParameters, selectTransaction_Terminated);
		}

		private void selectTransaction_Terminated(IActivity sender)
		{
			if (sender.Result.Status == ActivityResultStatus.Succeeded)
			{
				// A null result value becomes 0. Only positive IDs are handled, so a cancelled or
				// empty selection adds nothing.
				decimal transactionID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value ?? 0);
				if (transactionID > 0)
				{
					// Duplicates are found by the original entry's ID; a repeat shows an error and
					// returns without adding.
					foreach (AccountingTransactionViewer transaction in this.TransactionCollection)
					{
						if (transaction.PrimaryTransaction.ID == transactionID)
						{
							MessageBox.Show("Этот документ уже выбран для сторнировки!", "Ошибка", MessageBoxButton.OK);
							return;
						}
					}

					if ((this.WorkMode == AccountingTransactionWorkModeType.ReverseTransactions) || (this.WorkMode == AccountingTransactionWorkModeType.AdjustmentThroughTheReversal))
					{
						this.SetTransaction(transactionID, RAccountingTransactionSaveMode.Reverse);
					}
					else if (this.WorkMode == AccountingTransactionWorkModeType.DeleteAccountingTransactions)
					{
						this.SetTransaction(transactionID, RAccountingTransactionSaveMode.Delete);
					}

					// SetTransaction selects the new entry only on success. If loading or the
					// access check failed, the selection does not match this ID and the reversal
					// warning is skipped.
					if ((this.SelectedTransaction == null) || (this.SelectedTransaction.PrimaryTransaction.ID != transactionID))
					{
						return;
					}

					//проверяем наличие сторнирующей проводки
					IsHasReverseTransactionsAdapter __IsHasReverseTransactionsAdapter = new IsHasReverseTransactionsAdapter(this.SelectedTransaction.PrimaryTransaction.ID,
					this.SelectedTransaction.PrimaryTransaction.TypicalAccountingTransactionDocument.ID);

					__IsHasReverseTransactionsAdapter.Execute();
					if (__IsHasReverseTransactionsAdapter.IsHasReverseTransactions)
					{
						MessageBox.Show("По выбранному документу уже существуют сторнирующие проводки!", "Предупреждение", MessageBoxButton.OK);
					}
				}
			}
		}

		private void SetTransaction(decimal id, RAccountingTransactionSaveMode saveMode)
		{
			try
			{
				// The entry is loaded by ID through the factory. Access is checked before the
				// viewer is built, so a denied account is reported by the catch and nothing is
				// added.
				RAccountingTransaction accountingTransaction = RBusinessObjectFactory.Current.GetObject(id, typeof(RAccountingTransaction)) as RAccountingTransaction;
				accountingTransaction.Load();

				this.CheckAccessToTransaction(accountingTransaction);
				AccountingTransactionViewer transaction = new AccountingTransactionViewer(
					AccountingTransactionRole.ReverseTransaction,
					accountingTransaction,
					this.WorkMode,
                    saveMode,
					this.ScriptState.BankOperation.OperDate);
				this.TransactionCollection.Add(transaction);
				this.SelectedTransaction = transaction;
			}
			catch (Exception ex)
			{
				this.ShowErrors(ex);
			}

		}

		private void CreateTransaction()
		{
			this.CreateTransaction(null);
		}

		private void CreateTransaction(RAccountingTransaction reverseTransaction)
		{
			RAccountingTransaction accountingTransaction;
			AccountingTransactionViewer transaction;
			// With an entry passed in from CreateTransactionCommand, the adjustment viewer wraps
			// that same RAccountingTransaction object. Without one, a new entry is created with
			// defaults.
			if(reverseTransaction != null)
			{
				accountingTransaction = reverseTransaction;
				transaction = new AccountingTransactionViewer(
					AccountingTransactionRole.AdjustmentTransaction,
					accountingTransaction,
					this.WorkMode,
                    RAccountingTransactionSaveMode.Save,
					this.ScriptState.BankOperation.OperDate);
			}
			else
			{
				accountingTransaction = RBusinessObjectFactory.Current.CreateObject(typeof(RAccountingTransaction))
						   as RAccountingTransaction;
				// A new entry takes the bank operation's OperDate as both operation date and value
				// date, has both flags set, and gets conversion rate 1.
				accountingTransaction.OperDate = this.ScriptState.BankOperation.OperDate;
				accountingTransaction.New = true;

				transaction = new AccountingTransactionViewer(
					AccountingTransactionRole.AdjustmentTransaction,
					accountingTransaction,
					this.WorkMode,
                    RAccountingTransactionSaveMode.Save,
					this.ScriptState.BankOperation.OperDate);
				transaction.ValueDate = this.ScriptState.BankOperation.OperDate;
				transaction.IsExportedToABS = true;
				transaction.IsGroupByConsolidatedAccount = true;
				transaction.PrimaryTransaction.RateOfConvertion = 1;
			}
			this.TransactionCollection.Add(transaction);
			this.SelectedTransaction = transaction;
		}

		private void DeleteTransaction()
		{
			this.TransactionCollection.Remove(this.SelectedTransaction);
			// After deleting, the last remaining entry is selected, or null if the list is empty.
			// DeleteTransactionCanExecute keeps this from running with no selection.
			this.SelectedTransaction = this.TransactionCollection.Any() ? this.TransactionCollection.Last() : null;
		}

		bool needToResetAccountSelector;
		/// <summary>
		/// Нужно ли очистить выбранные счета для проводки?
		/// </summary>
		public bool NeedToResetAccountSelector
		{
			get
			{
				return this.needToResetAccountSelector;
			}
			set
			{
				this.needToResetAccountSelector = value;

				this.RaisePropertyChanged(() => this.NeedToResetAccountSelector);
			}
		}

		public DepartmentLevelVisibility DepartmentLevelAccess
		{
			get
			{
				return this.ScriptState.BankOperation.TypicalOperation.DepartmentLevel;
			}
		}

		private bool CheckAccessToTransaction(RAccountingTransaction transaction)
		{
			// The credit account is checked only when the debit check returns true.
			bool result = this.CheckAccessToAccount(transaction.DebitAccount);
			if (result)
			{
				result = this.CheckAccessToAccount(transaction.CreditAccount);
			}
			return result;
		}

		private bool CheckAccessToAccount(IBaseAccount account)
		{
			// The service is given the account owner's department ID and the typical operation's
			// department level. A result of 0 throws; any other value converts to true, so this
			// method either returns true or throws.
			RIsComParentService __RIsComParentService = new RIsComParentService(account.OwnerDepartment.ID, this.ScriptState.BankOperation.TypicalOperation.DepartmentLevel);
			__RIsComParentService.Execute();
			if (__RIsComParentService.Result == 0)
			{
				throw new RGeneralException("Нет доступа к счету " + account.Name);
			}
			return Convert.ToBoolean(__RIsComParentService.Result);
		}

		/// <summary>
		/// Empty; ViewStatementCanExecute always returns false, so its command never runs.
		/// </summary>
		private void ViewStatement()
		{
		}

		/// <summary>
		/// Выполнить типовую операцию
		/// </summary>
		/// <param name="operationCode">Код типовой операции</param>
		/// <param name="operationParameters">Коллекция параметров типовой операции</param>
		/// <param name="handlerTerminate">Обработчик завершения операции</param>
		private void ExecuteTypicalOperation(TypicalOperationSystemName operationCode, RNamedNullableValueListBase operationParameters, Action<IActivity> handlerTerminate)
		{
			// An unknown operation code yields null; nothing starts and the termination handler is
			// never called.
			ITypicalOperation typicalOperation = RTypicalOperation.GetOperation(operationCode);
			if (typicalOperation != null)
			{
				RNamedNullableValueListBase parameters;
				// A null or empty parameter list is replaced with a new empty list.
				if ((operationParameters != null) && (operationParameters.Count > 0))
				{
					parameters = operationParameters;
				}
				else
				{
					parameters = new RNamedNullableValueList();
				}

				IOperationEngineActivity operationEngineActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
				// The handler is subscribed before Start so it receives the termination of the
				// operation started here.
				operationEngineActivity.Terminated += new TerminateEventHandler(handlerTerminate);
				operationEngineActivity.Start(typicalOperation, parameters);
			}
		}

		#region Commands
		protected override bool OnCanOkCommand()
		{
			// OK is enabled only while at least one entry is listed.
			return (TransactionCollection.Count > 0);
		}

		protected override void OnOkCommand()
		{
			this.Execute();
		}

		public ICommand AddTransactionCommand
		{
			get
			{
				return new RDelegateCommand(
						() => { this.AddTransaction(); },
						() => { return this.AddTransactionCanExecute(); });
			}
		}

		bool AddTransactionCanExecute()
		{
			// Adding is always allowed; what it does depends on WorkMode.
			return true;
		}


		public ICommand DeleteTransactionCommand
		{
			get
			{
				return new RDelegateCommand(
						() => { this.DeleteTransaction(); },
						() => { return this.DeleteTransactionCanExecute(); });
			}
		}

		bool DeleteTransactionCanExecute()
		{
			// Deleting needs a selection, because DeleteTransaction removes SelectedTransaction.
			return (SelectedTransaction != null);
		}


		public ICommand ViewStatementCommand
		{
			get
			{
				return new RDelegateCommand(
						() => { this.ViewStatement(); },
						() => { return this.ViewStatementCanExecute(); });
			}
		}

		bool ViewStatementCanExecute()
		{
			return false;
		}


		public ICommand CreateTransactionCommand
		{
			get
			{
				// Wraps the selected reversal's PrimaryTransaction in a new adjustment viewer.
				// Allowed only in AdjustmentThroughTheReversal mode with a reversal entry
				// selected.
				return new RDelegateCommand(
						() => { this.CreateTransaction(this.SelectedTransaction.PrimaryTransaction); },
						() => { return this.CreateTransactionCanExecute(); });
			}
		}

		bool CreateTransactionCanExecute()
		{
			return ((this.WorkMode == AccountingTransactionWorkModeType.AdjustmentThroughTheReversal) &&
				(this.SelectedTransaction != null) &&
				(this.SelectedTransaction.Role == AccountingTransactionRole.ReverseTransaction));
		}

		/// <summary>
		/// Выбор счета по дебету, кредиту и курсовой разнице корректирующей проводки; the sum keeps
		/// its amount in the chosen account's currency, as the memorial order's account selection does.
		/// </summary>
		public ICommand SelectDebitCommand
		{
			get
			{
				// Example: a debit sum with amount 100 and a newly chosen account in another
				// currency gives a new RSum in that account's currency with amount 100. The
				// account is then set through the wrapper, which raises its change.
				return new RDelegateCommand(
						() => { this.SelectAccount(account => { this.SelectedTransaction.PrimaryTransaction.DebitSum = new RSum(account.Currency) { Amount = this.SelectedTransaction.DebitSumAmount }; this.SelectedTransactionDebit = account; }); },
						() => { return this.SelectedTransactionIsAdjustment; });
			}
		}

		public ICommand SelectCreditCommand
		{
			get
			{
				// Rebuilds the credit sum in the chosen account's currency, keeping the current
				// credit amount, then sets the account through the wrapper so the change is
				// raised.
				return new RDelegateCommand(
						() => { this.SelectAccount(account => { this.SelectedTransaction.PrimaryTransaction.CreditSum = new RSum(account.Currency) { Amount = this.SelectedTransaction.CreditSumAmount }; this.SelectedTransactionCredit = account; }); },
						() => { return this.SelectedTransactionIsAdjustment; });
			}
		}

		public ICommand SelectExchangeDifferenceCommand
		{
			get
			{
				return new RDelegateCommand(
						() => { this.SelectAccount(account => { this.SelectedTransaction.PrimaryTransaction.ExchangeRateDifferenceSum = new RSum(account.Currency); this.SelectedTransactionExchangeDifference = account; }); },
						() => { return this.SelectedTransactionIsAdjustment && this.SelectedTransaction.ExchangeDifferenceIsEnabled; });
			}
		}

		/// <summary>
		/// Runs the account selection and hands the chosen account on; a cancelled or empty choice
		/// changes nothing.
		/// </summary>
		private void SelectAccount(Action<IBaseAccount> setAccount)
		{
			RNamedNullableValueListBase operationParameters = new RNamedNullableValueList();
			// Started with the SelectObject flag set to true; the chosen account comes back
			// through the termination handler below.
			operationParameters.Add(new RNamedNullableValue("SelectObject", new BoolWrapper(true)));
			ExecuteTypicalOperation(TypicalOperationSystemName.SelectAccount, operationParameters, sender =>
			{
				if (sender.Result.Status == ActivityResultStatus.Succeeded)
				{
					// A null result value becomes 0, so a cancelled or empty choice never calls
					// setAccount.
					decimal accountID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value ?? 0);
					if (accountID > 0)
					{
						// The object is read through the factory and cast with `as`, so a
						// non-account result passes null to setAccount.
						setAccount(RBusinessObjectFactory.Current.GetObject(accountID, typeof(IBaseAccount)) as IBaseAccount);
					}
				}
			});
		}

		#endregion
	}
}
