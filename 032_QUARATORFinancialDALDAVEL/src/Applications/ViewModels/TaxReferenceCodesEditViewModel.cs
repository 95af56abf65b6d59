/*
 * Edits two reference lists, tax profit codes and tax deduction codes, for the activity's tax
 * reference and saves them in one provider transaction once the user confirms. Each list is read
 * from TaxReference the first time it is needed, ordered by name, and held in an observable
 * collection that backs a grid. The add commands append new items, and the delete commands drop
 * new items or flag existing ones as Deleted. The deduction grid is filtered by the selected
 * deduction type, and for the selected deduction code DeductionProfitCodes offers a checklist of
 * all profit codes, whose checked entries are written back to that code's ProfitCodes. OK commits
 * pending grid edits, asks for confirmation, runs Save, and on failure rolls back, calls
 * ForceRefresh and shows the errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Financial.TaxAccounting;
using QUARATOR.TypeManager.Business;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Visual.Core;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.Unity.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// Edit-phase view model behind the tax reference codes dialog; editability comes from the base
	/// class's IsCanEditObject.
	/// </summary>
	public class TaxReferenceCodesEditViewModel : RBaseEditablePhaseViewModel
	{
		#region Поля

		/// <summary>
		/// Cached message box service, resolved on first use by MessageBox.
		/// </summary>
		private IMessageBoxService messageBox;
		/// <summary>
		/// Backing flag for the description popup; it is set to true only by
		/// ShowCodeDescriptionCommand.
		/// </summary>
		private bool m_bDoShowTaxCodePopup;
		private ICommand m_ShowCodeDescriptionCommand;
		private RTaxDeductionType m_SelectedTaxDeductionType;
		private ObservableCollectionWithViewFactory<RTaxProfitCode> m_TaxProfitCodes;
		private RTaxProfitCode m_SelectedTaxProfitCode;
		private IList m_SelectedTaxProfitCodes;
		private ICommand m_AddProfitCodeCommand;
		private ICommand m_DeleteProfitCodeCommand;
		private ObservableCollectionWithViewFactory<RTaxDeductionCode> m_TaxDeductionCodes;
		private RTaxDeductionCode m_SelectedTaxDeductionCode;
		private ICommand m_DeductionGridLostFocusCommand;
		/// <summary>
		/// Item whose description the popup shows; both selection setters write it, so whichever
		/// grid changed selection last wins.
		/// </summary>
		private RTuneObject m_SelectedCodeForPopup;
		private IList m_SelectedTaxDeductionCodes;
		private ICommand m_AddDeductionCodeCommand;
		private ICommand m_DeleteDeductionCodeCommand;
		private ICommand m_CheckAllProfitCodesCommand;

		#endregion

		public TaxReferenceCodesEditViewModel(IActivity activity)
			: base(activity)
		{
			// The activity must be a TaxReferenceCodesEditActivity, or this cast throws
			// InvalidCastException; its WorkingMode becomes the edit mode.
			EditMode = ((TaxReferenceCodesEditActivity)activity).WorkingMode;
		}

		#region Свойства диалога

		protected IMessageBoxService MessageBox
		{
			get
			{
				if (messageBox == null)
				{
                    // Resolved from the service locator once, then reused on later reads.
                    messageBox = ServiceLocator.Instance.Resolve<IMessageBoxService>();
				}
				return messageBox;
			}
		}

		/// <summary>
		/// IsEnabled and IsReadOnly are two views of IsCanEditObject, and every add, delete and
		/// check-all CanExecute below tests IsEnabled.
		/// </summary>
		public bool IsEnabled
		{
			get { return IsCanEditObject; }
		}

		public bool IsReadOnly
		{
			get { return !IsCanEditObject; }
		}

		public bool DoShowTaxCodePopup
		{
			get { return m_bDoShowTaxCodePopup; }
			set
			{
				m_bDoShowTaxCodePopup = value;
				RaisePropertyChanged(() => DoShowTaxCodePopup);
			}
		}
        #endregion

		#region Коллекции

		public ICommand ShowCodeDescriptionCommand
		{
			get
			{
				if (m_ShowCodeDescriptionCommand == null)
				{
					// The command parameter names the grid that asks;
					// ShowCodeDescriptionCommandCanExecute switches on it.
					m_ShowCodeDescriptionCommand = new RDelegateCommand(
						(param) => ShowCodeDescriptionCommandExecute(param),
						(param) => ShowCodeDescriptionCommandCanExecute(param));
				}
				return m_ShowCodeDescriptionCommand;
			}
		}

		public IDictionary<RTaxDeductionType, string> TaxDeductionTypes
		{
			// Builds a new dictionary of the enum's values on every read, passing false to the
			// utility as is.
			get { return EnumUtility.GetDictionary<RTaxDeductionType>(false); }
		}

		public RTaxDeductionType SelectedTaxDeductionType
		{
			get
			{
				return m_SelectedTaxDeductionType;
			}
			set
			{
				// The filter is reapplied before the change is raised. Its predicate reads
				// SelectedTaxDeductionType each time it runs, so switching the type at once hides
				// deduction codes of the old type.
				m_SelectedTaxDeductionType = value;
				ApplyDeductionCodesFilter();
				RaisePropertyChanged(() => SelectedTaxDeductionType);
			}
		}

		public ObservableCollection<RTaxProfitCode> TaxProfitCodes
		{
			get
			{
				if (m_TaxProfitCodes == null)
				{
					// Filled once, in name order, from TaxReference.TaxProfitCodes; later reads
					// return this same instance.
					m_TaxProfitCodes = new ObservableCollectionWithViewFactory<RTaxProfitCode>();
					m_TaxProfitCodes.AddRange(TaxReference.TaxProfitCodes.OrderBy(p => p.Name));
				}
				return m_TaxProfitCodes;
			}
		}

		public RTaxProfitCode SelectedTaxProfitCode
		{
			get
			{
				return m_SelectedTaxProfitCode;
			}
			set
			{
                m_SelectedTaxProfitCode = value;
                // A profit code selection also becomes the popup's subject.
                SelectedCodeForPopup = value;
				RaisePropertyChanged(() => SelectedTaxProfitCode);
			}
		}

		public IList SelectedTaxProfitCodes
		{
			get
			{
				return m_SelectedTaxProfitCodes;
			}
			set
			{
				m_SelectedTaxProfitCodes = value;
			}
		}

		public ObservableCollection<object> AdditionalProfitGridToolbarItems
		{
			get
			{
				// A new collection and new menu items are built on each read; the commands inside
				// are cached, so they stay the same instances.
				return new ObservableCollection<object>()
				{
					new RViewModelMenuItem()
					{
						Icon		= Images.Plus32X32BitmapImage,
						Header		= "Добавить",
						ToolTip		= "Добавить",
						ItemCommand = AddProfitCodeCommand
					},
					new RViewModelMenuItem()
					{
						Icon		= Images.Delete32X32BitmapImage,
						Header		= "Удалить",
						ToolTip		= "Удалить",
						ItemCommand = DeleteProfitCodeCommand
					}
				};
			}
		}

		private void AddProfitCodeCommandExecute()
		{
			// Works on the backing field, which stays null until TaxProfitCodes has been read
			// once.
			m_TaxProfitCodes.Add(new RTaxProfitCode(true));
		}

		private bool AddProfitCodeCommandCanExecute()
		{
			return IsEnabled;
		}

        public ICommand AddProfitCodeCommand
        {
		    get
		    {
                if (m_AddProfitCodeCommand == null)
                {
                    m_AddProfitCodeCommand = new RDelegateCommand(
                        () => AddProfitCodeCommandExecute(),
                        () => AddProfitCodeCommandCanExecute());
                }
                return m_AddProfitCodeCommand;
            }
        }

        private void DeleteProfitCodeCommandExecute()
        {
            // A new code is removed from the list, so Save never appends it to TaxReference. An
            // existing code stays in the list, flagged Deleted, and is saved through the
            // NeedToSave loop in Save.
            if (SelectedTaxProfitCode.New)
            {
                TaxProfitCodes.Remove(SelectedTaxProfitCode);
                // The removed item must not stay selected, or later deletes would act on an item
                // no longer in the list.
                SelectedTaxProfitCode = null;
            }
            else
            {
                SelectedTaxProfitCode.Deleted = true;
            }
        }

        private bool DeleteProfitCodeCommandCanExecute()
        {
            // Execute dereferences SelectedTaxProfitCode, so a null selection keeps the command
            // disabled.
            return IsEnabled && (SelectedTaxProfitCode != null);
        }

        public ICommand DeleteProfitCodeCommand
        {
		    get
		    {
		        if (m_DeleteProfitCodeCommand == null)
		        {
		            m_DeleteProfitCodeCommand = new RDelegateCommand(
                        () => DeleteProfitCodeCommandExecute(),
                        () => DeleteProfitCodeCommandCanExecute());
                }
                return m_DeleteProfitCodeCommand;
            }
        }

        private void ApplySortTaxProfitCodes()
        {
            ListCollectionView view = GetProfitCodesListCollectionView();
            view.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
        }

        private ListCollectionView GetProfitCodesListCollectionView()
        {
            // Throws InvalidCastException if the default view is not a ListCollectionView; this is
            // the view that CommitEdit acts on.
            return (ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(TaxProfitCodes);
        }

        public ObservableCollectionWithViewFactory<RTaxDeductionCode> TaxDeductionCodes
		{
			get
			{
                if (m_TaxDeductionCodes == null)
                {
                    m_TaxDeductionCodes = new ObservableCollectionWithViewFactory<RTaxDeductionCode>();
                    // Same lazy, name-ordered fill as TaxProfitCodes, from
                    // TaxReference.TaxDeductionCodes.
                    m_TaxDeductionCodes.AddRange(TaxReference.TaxDeductionCodes.OrderBy(p => p.Name));
                }
                return m_TaxDeductionCodes;
			}
		}

		public RTaxDeductionCode SelectedTaxDeductionCode
		{
			get
			{
				return m_SelectedTaxDeductionCode;
			}
			set
			{
				// Before the selection moves, the checked profit codes are written back to the
				// previous deduction code. Example: with "101" and "205" checked, its ProfitCodes
				// becomes [101, 205]. Convert.ToInt32 throws FormatException for a code name that
				// is not numeric.
				if (m_SelectedTaxDeductionCode != null)
				{
					IEnumerable<int> selectedCodes = from code in DeductionProfitCodes
													 where code.IsChecked == true
													 select Convert.ToInt32(code.ProfitCode);

					m_SelectedTaxDeductionCode.ProfitCodes = selectedCodes.ToList();
				}
				if (m_SelectedTaxDeductionCode != value)
				{
					m_SelectedTaxDeductionCode = value;
					// Flags the checklist as stale; raising DeductionProfitCodes then makes the
					// view read it again, which rebuilds it for the new code.
					m_bDeductionProfitCodesNeedToRefresh = true;
                    SelectedCodeForPopup = value;
					RaisePropertyChanged(() => SelectedTaxDeductionCode);
					RaisePropertyChanged(() => DeductionProfitCodes);
				}
			}
		}

		public ICommand DeductionGridLostFocusCommand
		{
		    get
		    {
                if (m_DeductionGridLostFocusCommand == null)
                {
                    m_DeductionGridLostFocusCommand = new RDelegateCommand(
                        () => DeductionGridLostFocusCommandExecute(),
                        () => DeductionGridLostFocusCommandCanExecute());
                }
                return m_DeductionGridLostFocusCommand;
            }
        }

        /// <summary>
        /// Same write-back as the SelectedTaxDeductionCode setter, so checkbox edits are kept when
        /// the user leaves the grid without changing the selected code.
        /// </summary>
        public void DeductionGridLostFocusCommandExecute()
        {
            if (m_SelectedTaxDeductionCode != null)
            {
                IEnumerable<int> selectedCodes = from code in DeductionProfitCodes
                                                 where code.IsChecked == true
                                                 select Convert.ToInt32(code.ProfitCode);

                m_SelectedTaxDeductionCode.ProfitCodes = selectedCodes.ToList();
            }
        }

        public bool DeductionGridLostFocusCommandCanExecute()
        {
            // Always runnable; the body itself checks for a null selection.
            return true;
        }

        public RTuneObject SelectedCodeForPopup
        {
            get { return m_SelectedCodeForPopup; }
            set
            {
                m_SelectedCodeForPopup = value;
                RaisePropertyChanged(() => SelectedCodeForPopup);
            }
        }

        public IList SelectedTaxDeductionCodes
        {
            get
            {
                return m_SelectedTaxDeductionCodes;
            }
            set
            {
                m_SelectedTaxDeductionCodes = value;
            }
        }

        private ObservableCollection<DeductionProfitCodeViewModel> m_DeductionProfitCodes = new ObservableCollection<DeductionProfitCodeViewModel>();

        private bool m_bDeductionProfitCodesNeedToRefresh = true;

        /// <summary>
        /// Rebuilt only while the refresh flag is set. Each profit code yields one entry, checked
        /// when the selected deduction code holds an int whose ToString equals the code's Name.
        /// Example: ProfitCodes [101] with names "101" and "102" checks only "101"; a name such as
        /// "0101" never matches. With no selection the list is cleared and the flag stays set.
        /// </summary>
        public ObservableCollection<DeductionProfitCodeViewModel> DeductionProfitCodes
        {
            get
            {
                if (m_bDeductionProfitCodesNeedToRefresh)
                {
                    if (SelectedTaxDeductionCode != null)
                    {
                        // The same instance is cleared and refilled, so bindings keep their
                        // collection; profit codes added after this point appear only after the
                        // next rebuild.
                        m_DeductionProfitCodes.Clear();

                        IEnumerable<DeductionProfitCodeViewModel> workCodes = from code in TaxProfitCodes
                                                                              select new DeductionProfitCodeViewModel(
                                                                                  SelectedTaxDeductionCode.ProfitCodes.Any(
                                                                                      exCode => exCode.ToString() == code.Name), code.Name);
                        m_DeductionProfitCodes.AddRange(workCodes);
                        m_bDeductionProfitCodesNeedToRefresh = false;
                    }
                    else
                    {
                        m_DeductionProfitCodes.Clear();
                    }
                }
                return m_DeductionProfitCodes;
            }
        }

        private ObservableCollection<object> m_DeductionProfitCodesMenuItems;
		public ObservableCollection<object> DeductionProfitCodesMenuItems
		{
			get
			{
				if (m_DeductionProfitCodesMenuItems == null)
				{
					// Built once and cached. Both items share CheckAllProfitCodesCommand and
					// differ only in the boolean parameter they pass.
					m_DeductionProfitCodesMenuItems = new ObservableCollection<object>()
					{
						new RViewModelMenuItem()
						{
							Header		        = "Отметить все",
							ItemCommand         = CheckAllProfitCodesCommand,
							ItemCommandParameter = true
						},
						new RViewModelMenuItem()
						{
							Header		        = "Снять все",
							ItemCommand         = CheckAllProfitCodesCommand,
							ItemCommandParameter = false
						}
					};
				}
				return m_DeductionProfitCodesMenuItems;
			}
		}

		public ObservableCollection<object> AdditionalDeductionGridToolbarItems
		{
			get
			{
				return new ObservableCollection<object>()
				{
					new RViewModelMenuItem()
					{
						Icon		= Images.Plus32X32BitmapImage,
						Header		= "Добавить",
						ToolTip		= "Добавить",
						ItemCommand = AddDeductionCodeCommand
					},
					new RViewModelMenuItem()
					{
						Icon		= Images.Delete32X32BitmapImage,
						Header		= "Удалить",
						ToolTip		= "Удалить",
						ItemCommand = DeleteDeductionCodeCommand
					}
				};
			}
        }

		private void AddDeductionCodeCommandExecute()
		{
			// A new code takes the currently selected type, so it passes the active filter and
			// shows at once.
			TaxDeductionCodes.Add(new RTaxDeductionCode(true) { DeductionType = SelectedTaxDeductionType });
		}

		private bool AddDeductionCodeCommandCanExecute()
		{
			return IsEnabled;
		}

        public ICommand AddDeductionCodeCommand
        {
		    get
		    {
                if (m_AddDeductionCodeCommand == null)
                {
                    m_AddDeductionCodeCommand = new RDelegateCommand(
                        () => AddDeductionCodeCommandExecute(),
                        () => AddDeductionCodeCommandCanExecute());
                }
                return m_AddDeductionCodeCommand;
            }
        }

        private void DeleteDeductionCodeCommandExecute()
        {
            // Same rule as for profit codes: new items are dropped and existing ones are flagged
            // Deleted.
            if (SelectedTaxDeductionCode.New)
            {
                TaxDeductionCodes.Remove(SelectedTaxDeductionCode);
                SelectedTaxDeductionCode = null;
            }
            else
            {
                SelectedTaxDeductionCode.Deleted = true;
            }
        }

        private bool DeleteDeductionCodeCommandCanExecute()
        {
            return IsEnabled && (SelectedTaxDeductionCode != null);
        }

        public ICommand DeleteDeductionCodeCommand
        {
		    get
		    {
		        if (m_DeleteDeductionCodeCommand == null)
		        {
		            m_DeleteDeductionCodeCommand = new RDelegateCommand(
                        () => DeleteDeductionCodeCommandExecute(),
                        () => DeleteDeductionCodeCommandCanExecute());
                }
                return m_DeleteDeductionCodeCommand;
            }
        }

        private void CheckAllProfitCodesCommandExecute(object param)
		{
			// The parameter must be a boxed bool, as the two menu items pass; null or another type
			// throws here.
			Boolean check = (Boolean)param;
			// Reading DeductionProfitCodes may rebuild it first. The new checked states reach the
			// deduction code only on the next write-back, when the selection changes or the grid
			// loses focus.
			foreach(var item in DeductionProfitCodes)
			{
				item.IsChecked = check;
			}
		}

		private Boolean CheckAllProfitCodesCommandCanExecute(object param)
		{
            return IsEnabled && (SelectedTaxDeductionCode != null);
		}

        public ICommand CheckAllProfitCodesCommand
        {
		    get
		    {
                if (m_CheckAllProfitCodesCommand == null)
                {
                    m_CheckAllProfitCodesCommand = new RDelegateCommand(
                        (param) => CheckAllProfitCodesCommandExecute(param),
                        (param) => CheckAllProfitCodesCommandCanExecute(param));
                }
                return m_CheckAllProfitCodesCommand;
            }
        }

        private void ApplySortTaxDeductionCodes()
        {
            ListCollectionView view = GetDeductionCodesListCollectionView();
            view.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
        }

        private void ApplyDeductionCodesFilter()
        {
            ListCollectionView view = GetDeductionCodesListCollectionView();
            // Replacing Filter makes the view re-evaluate every item against the current
            // SelectedTaxDeductionType.
            view.Filter = obj =>
            {
                RTaxDeductionCode code = (RTaxDeductionCode)obj;
                return (code.DeductionType == SelectedTaxDeductionType);
            };
        }

        private ListCollectionView GetDeductionCodesListCollectionView()
        {
            return (ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(TaxDeductionCodes);
        }

        #endregion

        #region Команды

        private void Save(IRSaveProvider provider)
        {
            // New local items are appended to the reference list first, so the name check below
            // finds them.
            TaxReference.TaxProfitCodes.AddRange(TaxProfitCodes.Where(obj => obj.New).Select(obj => obj));
            // Any reference entry whose Name no longer appears in the local list is flagged
            // Deleted; the match is by Name only.
            foreach (RTaxProfitCode innerCode in TaxReference.TaxProfitCodes)
            {
                if (TaxProfitCodes.Count(outerCode => outerCode.Name == innerCode.Name) == 0)
                {
                    innerCode.Deleted = true;
                }
            }
            TaxReference.TaxDeductionCodes.AddRange(TaxDeductionCodes.Where(obj => obj.New));

            foreach (RTaxDeductionCode innerCode in TaxReference.TaxDeductionCodes)
            {
                if (TaxDeductionCodes.Count(outerCode => outerCode.Name == innerCode.Name) == 0)
                {
                    innerCode.Deleted = true;
                }
            }

            // Only items in the local collections that report NeedToSave are written, profit codes
            // before deduction codes, all through the same provider.
            foreach (RTaxProfitCode code in TaxProfitCodes.Where(obj => obj.NeedToSave))
            {
                code.Save(provider);
            }

            foreach (var code in TaxDeductionCodes.Where(obj => obj.NeedToSave))
            {
                code.Save(provider);
            }
        }

        protected override void OnOkCommand()
        {
            // Commits any cell still in edit mode so its value takes part in the save.
            GetProfitCodesListCollectionView().CommitEdit();
            GetDeductionCodesListCollectionView().CommitEdit();

            // Answering No returns without saving and without calling the base OK, so nothing is
            // persisted or closed.
            if (MessageBox.Show(@"Сохранить?", @"Подтверждение операции", 
                MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
            {
                using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // The pooled provider is locked for the whole transaction and its retry.
                    lock (provider)
                    {
                        try
                        {
                            provider.BeginTransaction(ScriptState);

                            Save(provider);
                            provider.Commit();
                            base.OnOkCommand();
                        } catch (RGeneralException fe)
                        {
                            // Rolls back only if the transaction is still open, calls
                            // ForceRefresh, and lets ShowErrors decide whether the save is retried
                            // once in a new transaction.
                            if (provider.IsTransactionActive) 
                                provider.Rollback();
                            TaxReference.ForceRefresh();
                            bool reopen = ShowErrors(fe.ErrorCollection);
                            if (reopen) {
                                try {
                                    provider.BeginTransaction(ScriptState);
                                    Save(provider);
                                    provider.Commit();
                                    base.OnOkCommand();
                                }
                                catch (RGeneralException serr) {
                                    // On the retry, real errors in the collection roll back and
                                    // keep the dialog open. If it holds no errors and the
                                    // transaction is still active, the transaction is committed
                                    // and the dialog proceeds as OK.
                                    if (serr.ErrorCollection.GetOnlyErrorsCollection.Count > 0) {
                                        if (provider.IsTransactionActive)
                                            provider.Rollback();
                                        TaxReference.ForceRefresh();
                                        ScriptState.ErrorCollection.Add(serr);
                                        ShowErrors(serr.ErrorCollection);
                                        return;
                                    }
                                    if (provider.IsTransactionActive) {
                                        provider.Commit();
                                        base.OnOkCommand();
                                    }
                                }
                                catch (Exception serr) {
                                    if (provider.IsTransactionActive)
                                        provider.Rollback();
                                    TaxReference.ForceRefresh();
                                    ScriptState.ErrorCollection.Add(serr);
                                    ShowErrors(serr);
                                }
                            }
                            return;
                        }
                        catch (Exception ex)
                        {
                            // Any other failure is rolled back, recorded in ScriptState, refreshed
                            // and shown, and the base OK is not called.
                            if (provider.IsTransactionActive) 
                                provider.Rollback();
                            TaxReference.ForceRefresh();
                            ScriptState.ErrorCollection.Add(ex);
                            ShowErrors(ex);
                        }
                    }
                }
            }
        }

        protected override bool OnCanOkCommand()
        {
            // OK is enabled only when the base allows it and the environment runs in debug mode.
            return base.OnCanOkCommand() && REnvironment.Current.IsDebug;
        }

        protected override void OnCloseCommand()
        {
            // Pending cell edits are committed and TaxReference is refreshed before the base close
            // runs.
            GetProfitCodesListCollectionView().CommitEdit();
            GetDeductionCodesListCollectionView().CommitEdit();
            // ReSharper disable CS0618
            TaxReference.ForceRefresh();
            // ReSharper restore CS0618
            base.OnCloseCommand();
        }
        #endregion
        #region Clones
        private void ShowCodeDescriptionCommandExecute(object param)
        {
            // Only opens the popup; its content comes from SelectedCodeForPopup.
            DoShowTaxCodePopup = true;
        }

        private bool ShowCodeDescriptionCommandCanExecute(object param)
        {
            // A null parameter throws here. "ProfitCode" checks the profit selection, and any
            // other name checks the deduction selection.
            String name = param.ToString();
            switch (name)
            {
                case @"ProfitCode":
                    return SelectedTaxProfitCode != null;
                default:
                    return SelectedTaxDeductionCode != null;
            }
        }
        #endregion

        public delegate void AddProfitCodeCommandExecuteHandler();
    }
}
