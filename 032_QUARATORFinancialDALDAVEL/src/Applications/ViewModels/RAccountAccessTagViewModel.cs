/*
 * Lets the user review and change the access tag of each account referenced by the current
 * script's operation documents, either for one selected account or for all of them in group mode.
 * The account list is built lazily from the documents and shared by every command. The calculate
 * commands ask accounts to compute their tag through a pooled save provider, and the group set
 * command copies one chosen tag to all accounts. Changes stay on the account objects until the OK
 * save, where each account writes its tag through the save provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Financial;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	public class RAccountAccessTagViewModel : RBaseEditablePhaseViewModel
	{
		#region Commands

		private ICommand objCalcAccountAccessTagCommand;

		private ICommand objShowGroupModeCommand;

		private ICommand objHideGroupModeCommand;

		private ICommand objCalcForAllAccountAccessTagCommand;

		private ICommand objSetForAllAccountAccessTagCommand;

		#endregion

		#region Fields

		private List<RAccount> objAccounts;

		private RAccount objAccount;

		private bool bIsShowGroupMode;

		private bool bIsStartGroupModeProcess;

		private IStandardCollectionItem objAccountAccessTagForGroupSet;
		
		#endregion

		#region Constructors

		/// <summary>
		/// OK goes through the base confirmation framework, which asks "Save changes?" before
		/// VirtOnSave runs.
		/// </summary>
		public RAccountAccessTagViewModel(IActivity activity)
			: base(activity)
		{
			this.UseStandardUserConfirmFramework = true;
			this.ConfirmQuestionOnOk = true;
			this.QuestionTitleOnOk = "Сохранить изменения?";
		}

		#endregion

		#region Bindings

		/// <summary>
		/// Each command object is created on first read and then reused. Both calculate commands
		/// share the same availability check.
		/// </summary>
		public ICommand CalcAccountAccessTagCommand
		{
			get
			{
				if (this.objCalcAccountAccessTagCommand == null)
					this.objCalcAccountAccessTagCommand = new RDelegateCommand(() => { this.OnCalcAccountAccessTagCommand(); }, () => CanCalcAccountAccessTagCommand());
				return this.objCalcAccountAccessTagCommand;
			}
		}

		public ICommand ShowGroupModeCommand
		{
			get
			{
				if (this.objShowGroupModeCommand == null)
					this.objShowGroupModeCommand = new RDelegateCommand(() => { this.OnShowGroupModeCommand(); }, () => CanShowGroupModeCommand());
				return this.objShowGroupModeCommand;
			}
		}

		public ICommand HideGroupModeCommand
		{
			get
			{
				if (this.objHideGroupModeCommand == null)
					this.objHideGroupModeCommand = new RDelegateCommand(() => { this.OnHideGroupModeCommand(); });
				return this.objHideGroupModeCommand;
			}
		}

		public ICommand CalcForAllAccountAccessTagCommand
		{
			get
			{
				if (this.objCalcForAllAccountAccessTagCommand == null)
					this.objCalcForAllAccountAccessTagCommand = new RDelegateCommand(() => { this.OnCalcForAllAccountAccessTagCommand(); }, () => CanCalcAccountAccessTagCommand());
				return this.objCalcForAllAccountAccessTagCommand;
			}
		}

		public ICommand SetForAllAccountAccessTagCommand
		{
			get
			{
				if (this.objSetForAllAccountAccessTagCommand == null)
					this.objSetForAllAccountAccessTagCommand = new RDelegateCommand(() => { this.OnSetForAllAccountAccessTagCommand(); }, () => CanSetForAllAccountAccessTagCommand());
				return this.objSetForAllAccountAccessTagCommand;
			}
		}

		public List<RAccount> Accounts
		{
			get
			{
				if (this.objAccounts == null)
				{
					// Several documents can point to the same account, so ids are de-duplicated:
					// documents with ids 5, 7, 5 yield two accounts. Every document is cast to
					// IDraftOperationDocument.
					var accountIds = this.ScriptState.OperationDocuments.Select(entry => ((IDraftOperationDocument)entry).PrimaryObjectID).Distinct().ToList();
					this.objAccounts = accountIds.Select(entry => new RAccount(entry)).OrderBy(entry => entry.Name).ToList();

					// The first account by name becomes the initial selection, so the first read
					// of Accounts also sets Account and raises its change notification.
					this.Account = this.objAccounts[0];
				}

				return this.objAccounts;
			}
		}

		public RAccount Account
		{
			get { return this.objAccount; }
			set
			{
				this.objAccount = value;
				this.NotifyPropertyChanged(() => this.Account);
			}
		}

		/// <summary>
		/// Fetched from the user collection pool on each read rather than stored here.
		/// </summary>
		public IUserCollection AccountAccessTags
		{
			get
			{
				return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AccessTagToAccount);
			}
		}

		public bool IsShowGroupMode
		{
			get { return this.bIsShowGroupMode; }
			set
			{
				this.bIsShowGroupMode = value;
				this.NotifyPropertyChanged(() => this.IsShowGroupMode);
			}
		}

		public bool IsStartGroupModeProcess
		{
			get { return this.bIsStartGroupModeProcess; }
			set
			{
				this.bIsStartGroupModeProcess = value;
				this.NotifyPropertyChanged(() => this.IsStartGroupModeProcess);
			}
		}

		public IStandardCollectionItem AccountAccessTagForGroupSet
		{
			get { return this.objAccountAccessTagForGroupSet; }
			set
			{
				this.objAccountAccessTagForGroupSet = value;
				this.NotifyPropertyChanged(() => this.AccountAccessTagForGroupSet);
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Null until the first check. After that, the configuration value is not read again for
		/// the life of this view model.
		/// </summary>
		private bool? bCanCalcAccountAccessTagCommand;

		private bool CanCalcAccountAccessTagCommand()
		{
			if (!this.bCanCalcAccountAccessTagCommand.HasValue)
			{
				// Starts as false so that a failed or zero read leaves both calculate commands
				// disabled. Any nonzero value enables them.
				this.bCanCalcAccountAccessTagCommand = false;
				int iFeedback;
				try
				{
					iFeedback = REnvironment.Current.BankConfigReader.GetNumberValue(
						RBankConfigSectionTypes.OperOut,
						"USE_ACCESS_TAG_TO_ACCOUNT");
				}
				catch (System.Exception)
				{
					iFeedback = 0;
				}

				if (iFeedback != 0)
					this.bCanCalcAccountAccessTagCommand = true;
			}

			return this.bCanCalcAccountAccessTagCommand.Value;
		}

		private void OnCalcAccountAccessTagCommand()
		{
			// The provider is disposed as soon as the tag is computed. The result is kept in
			// ObjectTag until the OK save.
			using (var objSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
				this.Account.ObjectTag = this.Account.AccessTagValueCalc(objSaveProvider);
		}

		private bool CanShowGroupModeCommand()
		{
			// Reading Accounts here builds the list if needed. Group mode is offered only when
			// there are at least two accounts.
			return this.Accounts.Count() > 1;
		}

		private void OnShowGroupModeCommand()
		{
			this.IsShowGroupMode = true;
		}

		private void OnCalcForAllAccountAccessTagCommand()
		{
			// The flag stays true while all accounts are recalculated with one shared provider.
			// Afterwards, the chosen group tag is cleared.
			this.IsStartGroupModeProcess = true;
			using (var objSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				foreach (var objAccount in this.Accounts)
					objAccount.ObjectTag = objAccount.AccessTagValueCalc(objSaveProvider);
			}
			this.AccountAccessTagForGroupSet = null;
			this.IsStartGroupModeProcess = false;
		}

		private void OnSetForAllAccountAccessTagCommand()
		{
			this.IsStartGroupModeProcess = true;
			// CanSetForAllAccountAccessTagCommand keeps this from running with no chosen tag.
			// Clearing the choice afterwards disables the command again.
			foreach (var objAccount in this.Accounts)
				objAccount.ObjectTag = this.AccountAccessTagForGroupSet.ID;
			this.AccountAccessTagForGroupSet = null;
			this.IsStartGroupModeProcess = false;
		}

		private void OnHideGroupModeCommand()
		{
			this.IsShowGroupMode = false;
		}

		private bool CanSetForAllAccountAccessTagCommand()
		{
			return this.AccountAccessTagForGroupSet != null;
		}

		#endregion

		#region Save trigger methods

		protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
		{
			// Each account's tag is written through the caller's provider before the base save
			// runs.
			foreach (var objAccount in this.Accounts)
				objAccount.AccessTagValueSet(provider);
			base.VirtOnSave(provider, okCommandParam);
		}

		#endregion
	}
}
