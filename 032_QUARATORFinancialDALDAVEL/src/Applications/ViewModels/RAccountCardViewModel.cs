/*
 * Backs an account card. It wraps one account in _RAccountWrapper and exposes commands that open
 * related bank operations (documents, remains, client, agreement, printing) with parameters built
 * from that account. It also offers next and previous navigation through the owning
 * RAccountCardActivity's view. Typical operations are looked up from the system preferences on
 * first use and cached in the u_ fields. IsPhysClient, based on the owner's type, selects the
 * client operation, its parameter shape and the agreement launch path. OK saves the account in a
 * transaction after an optional confirmation, and the card closes only if that save commits.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.Agree;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.Financial.DALDAVEL.Presentation;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	public class RAccountCardViewModel : RBaseEditablePhaseViewModel
	{
		private ITypicalOperation u_DocsOperation;
		private ITypicalOperation u_AccountRemainsOperation;
		private ITypicalOperation u_ClientOperation;
		private ITypicalOperation u_AgreeOperation;
		private ITypicalOperation u_PrintAccountOperation;

		/// <summary>
		/// True only when the activity is an RAccountCardActivity whose view holds more than one
		/// entry in acncLst. Any other activity hides navigation.
		/// </summary>
		public bool ShowNavigation
		{
			get
			{
				var card = this.Activity as RAccountCardActivity;
				if (card != null)
				{
					var view = card._view;
					var cnt = view.acncLst.Count;
					return cnt > 1;

				}
				return false;
			}
		}

		public _RAccountWrapper AccountWrapper { get; private set; }

		public RAccountCardViewModel(IActivity activity, RAccount account)
			: base(activity)
		{
			// The wrapper receives this view model as well as the account.
			this.AccountWrapper = new _RAccountWrapper(account, this);
		}

		private ICommand _nextCommand;
		public ICommand NextCommand
		{
			get
			{
				if (_nextCommand == null)
				{
					_nextCommand = new RDelegateCommand(() => pr_NextCommand());
				}
				return _nextCommand;
			}
		}

		/// <summary>
		/// Asks the activity's view to show the next account. Does nothing when the activity is of
		/// another type.
		/// </summary>
		void pr_NextCommand()
		{
			var card = this.Activity as RAccountCardActivity;
			if (card != null)
			{
				var view = card._view;
				view.ShowAccount(true);
			}
		}

		private ICommand _prevCommand;
		public ICommand PrevCommand
		{
			get
			{
				if (_prevCommand == null)
				{
					_prevCommand = new RDelegateCommand(() => pr_PrevCommand());
				}
				return _prevCommand;
			}
		}

		/// <summary>
		/// Same as pr_NextCommand, but passes false to move back.
		/// </summary>
		void pr_PrevCommand()
		{
			var card = this.Activity as RAccountCardActivity;
			if (card != null)
			{
				var view = card._view;
				view.ShowAccount(false);
			}
		}

		private ICommand _ACGNCommand;
		public ICommand ACGNCommand
		{
			get
			{
				if (_ACGNCommand == null)
				{
					_ACGNCommand = new RDelegateCommand(() => pr_ACGNCommand());
				}
				return _ACGNCommand;
			}
		}

		/// <summary>
		/// Opens RAcgnService as a modal dialog bound to this view model. The call blocks until the
		/// dialog closes.
		/// </summary>
		void pr_ACGNCommand()
		{
			var _v = new RAcgnService();
			_v.DataContext = this;
			_v.ShowDialog();
		}

		private ICommand _DocsCommand;
		public ICommand DocsCommand
		{
			get
			{
				if (_DocsCommand == null)
				{
					_DocsCommand = new RDelegateCommand(() => pr_DocsCommand());
				}
				return _DocsCommand;
			}
		}

		public ITypicalOperation DocsOperation
		{
			get
			{
				if (u_DocsOperation == null)
				{
					// Looked up once and cached in u_DocsOperation.
					u_DocsOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.EditAccount);
				}
				return u_DocsOperation;
			}
		}

		public RNamedNullableValueListBase DocsOperationParameters
		{
			get
			{
				// A new list is built on every read. The account id is cast to int and passed as
				// text under ACNClist.
				RNamedNullableValueListBase _rnnvl = new RNamedNullableValueList();
				_rnnvl.Add(new RNamedNullableValue("ACNClist", new StringWrapper(((int)AccountWrapper.N67Account.ID).ToString())));
				return _rnnvl;
			}
		}

		void pr_DocsCommand()
		{
			this.OperationEngineHelper.StartBankOperation(this.DocsOperation, this.DocsOperationParameters);
		}

		private ICommand _AccountRemainsCommand;
		public ICommand AccountRemainsCommand
		{
			get
			{
				if (_AccountRemainsCommand == null)
				{
					_AccountRemainsCommand = new RDelegateCommand(() => pr_AccountRemainsCommand());
				}
				return _AccountRemainsCommand;
			}
		}

		public ITypicalOperation AccountRemainsOperation
		{
			get
			{
				return u_AccountRemainsOperation;
			}
		}

		public RNamedNullableValueListBase AccountRemainsOperationParameters
		{
			get
			{
				RNamedNullableValueListBase _rnnvl = new RNamedNullableValueList();
				_rnnvl.Add(new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(0)));
				return _rnnvl;
			}
		}

		void pr_AccountRemainsCommand()
		{
			// The account goes in as the primary object of a single draft operation document. That
			// document is passed with the script's ODDT and the fixed value 1633.
			List<IDraftOperationDocument> _IDODList = new List<IDraftOperationDocument>();
			RDraftOperationDocument _RDODoc = new RDraftOperationDocument();
			_RDODoc.PrimaryObjectID = AccountWrapper.N67Account.ID;
			_IDODList.Add(_RDODoc);

			this.OperationEngineHelper.StartBankOperation(ScriptState.ODDT
				, 1633
				, _IDODList
				, this.AccountRemainsOperationParameters);
		}

		private ICommand _ClientCommand;
		public ICommand ClientCommand
		{
			get
			{
				if (_ClientCommand == null)
				{
					_ClientCommand = new RDelegateCommand(() => pr_ClientCommand());
				}
				return _ClientCommand;
			}
		}

		void pr_ClientCommand()
		{
			// Errors from starting the client operation, of either exception type, are shown to
			// the user instead of propagating.
			try
			{
				//логика работы с физ\юр клиентом до тех пор, пока все юр клиенты не станут физ
				this.OperationEngineHelper.StartBankOperation(this.PhysClientOperation, this.ClientOperationParameters);
			}
			catch (RGeneralException ex)
			{
				this.ShowErrors(ex);
			}
			catch (Exception ex)
			{
				this.ShowErrors(ex);
			}
		}

		public ITypicalOperation PhysClientOperation
		{
			get
			{
				// Cached on first read, so the choice between EditClient and EditCustomer follows
				// IsPhysClient at that moment.
				if (u_ClientOperation == null)
				{
					if (this.IsPhysClient)
					{
						u_ClientOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.EditClient);
					}
					else
					{
						u_ClientOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.EditCustomer);
					}
				}
				return u_ClientOperation;
			}
		}

		public RNamedNullableValueListBase ClientOperationParameters
		{
			get
			{

				// Matches the operation chosen by PhysClientOperation. For a client owner, the id
				// is passed as text under clientlist. Otherwise, it is passed as a number under
				// LID.
				RNamedNullableValueListBase _rnnvl;

				//логика работы с физ\юр клиентом до тех пор, пока все юр клиенты не станут физ
				if (this.IsPhysClient)
				{
					_rnnvl = new RNamedNullableValueList();
					_rnnvl.Add(new RNamedNullableValue("clientlist", new StringWrapper(this.AccountWrapper.Client.ID.ToString())));
					return _rnnvl;
				}
				else
				{
					_rnnvl = new RNamedNullableValueList();
					_rnnvl.Add(new RNamedNullableValue("LID", new NumberWrapper(this.AccountWrapper.Client.ID)));
					return _rnnvl;
				}

			}
		}

		private ICommand _AgreeCommand;
		public ICommand AgreeCommand
		{
			get
			{
				if (_AgreeCommand == null)
				{
					_AgreeCommand = new RDelegateCommand(() => pr_AgreeCommand());
				}
				return _AgreeCommand;
			}
		}

		public ITypicalOperation AgreeOperation
		{
			get
			{
				if (u_AgreeOperation == null)
				{
					u_AgreeOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.EditAgreeNew);
				}
				return u_AgreeOperation;
			}
		}

		public RNamedNullableValueListBase AgreeOperationParameters
		{
			get
			{
				RNamedNullableValueListBase _rnnvl = new RNamedNullableValueList();
				_rnnvl.Add(new RNamedNullableValue("Id", new NumberWrapper(this.AccountWrapper.Agree.ID)));
				_rnnvl.Add(new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(0)));
				_rnnvl.Add(new RNamedNullableValue("SelectObject", new NumberWrapper(0))); //Выбор для модального режима
				return _rnnvl;
			}
		}

		void pr_AgreeCommand()
		{
			// Client-owned accounts open the cached EditAgreeNew operation with
			// AgreeOperationParameters. Other accounts start the fixed value 1641 with their own
			// list holding the agreement id and two zero flags.
			if (this.IsPhysClient)
			{
				this.OperationEngineHelper.StartBankOperation(this.AgreeOperation, this.AgreeOperationParameters);
			}
			else
			{
				RNamedNullableValueListBase _rnnvl = new RNamedNullableValueList();
				_rnnvl.Add(new RNamedNullableValue("ИдДоговора", new NumberWrapper(this.AccountWrapper.Agree.ID)));
				_rnnvl.Add(new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(0))); // Выбор для модального режима
				_rnnvl.Add(new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(0)));
				this.OperationEngineHelper.StartBankOperation(1641, _rnnvl);
			}
		}

		private ICommand _PrintAccountCommand;
		public ICommand PrintAccountCommand
		{
			get
			{
				if (_PrintAccountCommand == null)
				{
					_PrintAccountCommand = new RDelegateCommand(() => pr_PrintAccountCommand());
				}
				return _PrintAccountCommand;
			}
		}

		public ITypicalOperation PrintAccountOperation
		{
			get
			{
				return u_PrintAccountOperation;
			}
		}

		public RNamedNullableValueListBase PrintAccountOperationParameters
		{
			get
			{
				RNamedNullableValueListBase _rnnvl = new RNamedNullableValueList();
				// The account id is embedded into a key=value string ending in a semicolon; for
				// example, id 42 gives "Код счета=42;".
				_rnnvl.Add(new RNamedNullableValue("ParametersString", new StringWrapper("Код счета=" + AccountWrapper.N67Account.ID + ";")));
				_rnnvl.Add(new RNamedNullableValue("ReportName", new StringWrapper("Vypiska")));
				return _rnnvl;
			}
		}

		void pr_PrintAccountCommand()
		{
			// Started by the fixed value 1271 with the parameters built above.
			this.OperationEngineHelper.StartBankOperation(
					1271
				, this.PrintAccountOperationParameters
				);
		}

		public bool IsPhysClient
		{
			get
			{
				// The account counts as a client's when its owner's type id equals
				// RObjectStandardTypes.ClientAgreement. This drives the client and agreement
				// branches.
				return AccountWrapper.N67Account.Owner.TypeID == (long)RObjectStandardTypes.ClientAgreement;
			}
		}

		protected override Boolean OnCanOkCommand()
		{
			Boolean bIsCanOkCommand = base.OnCanOkCommand();
			// OK is enabled only if the base allows it and the wrapped account reports unsaved
			// changes.
			bIsCanOkCommand = bIsCanOkCommand && this.AccountWrapper.N67Account.NeedToSave;
			return bIsCanOkCommand;
		}

		protected override void OnOkCommand()
		{
			Boolean bIsNeedToSave = true;
			// When the wrapper has pending changes, the user must confirm. Answering No, which is
			// also the default button, skips the save and keeps the card open.
			if (this.AccountWrapper.NeedToSave)
			{
				var msbwhy = MessageBox.Show("Изменить описание назначения счета " + this.AccountWrapper.N67Account.Name + "?", "Подтверждение", System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
				if (msbwhy == MessageBoxResult.No)
				{
					bIsNeedToSave = false;
				}
			}
			if (bIsNeedToSave)
			{
				using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					try
					{
						// The save runs in a transaction tied to the script state. On
						// RGeneralException it is rolled back, the errors are shown, and base OK
						// is skipped so the card stays open.
						provider.BeginTransaction(this.ScriptState);
						this.AccountWrapper.N67Account.Save(provider);
						provider.Commit();
						MessageBox.Show("Изменение описания назначения счета " + this.AccountWrapper.N67Account.Name + " успешно сохранено!");
					}
					catch (RGeneralException roe)
					{
						provider.Rollback();
						bIsNeedToSave = false;
						this.ShowErrors(roe.ErrorCollection);
					}
				}
			}
			// Base OK runs only after the save has been committed.
			if (bIsNeedToSave)
			{
				base.OnOkCommand();
			}
		}

		public void refreshBinding()
		{
			// Raises change notifications with a null name, then for the wrapper and its
			// CurrencyStr, so bound controls reread them.
			this.RaisePropertyChanged(null);
			this.RaisePropertyChanged(() => this.AccountWrapper);
			this.RaisePropertyChanged(() => this.AccountWrapper.CurrencyStr);
		}

	}
}
