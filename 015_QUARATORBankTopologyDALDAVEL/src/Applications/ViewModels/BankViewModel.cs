/*
 * Backs the bank edit form: it opens an existing bank or a new one from the operation documents,
 * lets the user add, delete and pick intermediary banks, validates the bank and its dependents,
 * and either saves or deletes them through one save provider. Mode comes from the activity and
 * drives the button captions, whether OK is shown and whether saving means writing or deleting.
 * The selected intermediary bank is the shared state that the commands' enable rules and the
 * bank-selection dialog act on. Mode 4 turns OK into a deletion that needs a Yes.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.BankTopology.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using System.Windows.Input;
using QUARATOR.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.Address;
using QUARATOR.Controls.Xaml;
using QUARATOR.BankTopology.DALDAVEL.Applications.Views;
using System.Windows;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    internal class BankViewModel : RBaseEditablePhaseViewModel
    {
        public BankViewModel(IActivity activity)
            : base(activity)
        {
            // OK raises no framework question here; OnOkCommand asks its own question, and only in
            // mode 4.
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;

            this.activity = (BankActivity)activity;
            // A missing mode falls back to 1, which hides OK and labels the close button Закрыть,
            // so without a mode the form offers only closing.
            Mode = this.activity.Mode.IsNull ? 1 : this.activity.Mode.Value.Value;
            // Read-only only when the flag is present and true; a null flag leaves the form
            // editable.
            IsReadOnly = !this.activity.IsReadOnly.IsNull && this.activity.IsReadOnly.Value.Value;
            IsNew = ScriptState.OperationDocuments.Count == 0;

            // Exactly one document means an existing bank, loaded by that document's primary
            // object ID; zero or several documents both give a fresh bank.
            if (ScriptState.OperationDocuments.Count == 1)
            {
                Decimal primaryObjectId = ScriptState.OperationDocuments[0].PrimaryObjectID;
                Bank = new RBank(primaryObjectId);
            }
            else
            {
                Bank = new RBank(true);
            }
        }

        private BankActivity activity { get; set; }
        /// <summary>
        /// Compared against 1 and 4 by the captions, OnValidate, OnOkCommand and VirtOnSave.
        /// </summary>
        private Decimal Mode { get; set; }

        private RIntermediaryBank _SelectedIntermediaryBank;
        /// <summary>
        /// Setting it also notifies the two derived flags, so bindings on them refresh whenever the
        /// grid selection changes.
        /// </summary>
        public RIntermediaryBank SelectedIntermediaryBank
        {
            get { return _SelectedIntermediaryBank; }
            set
            {
                _SelectedIntermediaryBank = value;
                RaisePropertyChanged("SelectedIntermediaryBank");
                RaisePropertyChanged("IsEditMode_SelectedIntermediaryBank");
                RaisePropertyChanged("IsNew_SelectedIntermediaryBank");
            }
        }

        /// <summary>
        /// Exposes the static servicing-currency collection for binding.
        /// </summary>
        public RCurrencyCollection CurrencyCollection
        {
            get { return RCurrencyCollection.CurrencyServicingCollection; }
        }

        public RBank Bank { get; set; }

        public Boolean IsReadOnly { get; set; }
        public Boolean IsEditMode
        {
            get { return !IsReadOnly; }
        }
        /// <summary>
        /// True only when the form is editable and a row is selected.
        /// </summary>
        public Boolean IsEditMode_SelectedIntermediaryBank
        {
            get { return !IsReadOnly && SelectedIntermediaryBank != null; }
        }

        /// <summary>
        /// True only when a row is selected and that intermediary's New flag is set.
        /// </summary>
        public Boolean IsNew_SelectedIntermediaryBank
        {
            get { return SelectedIntermediaryBank != null && SelectedIntermediaryBank.New; }
        }

        public Boolean IsNew { get; set; }

        /// <summary>
        /// Hidden in mode 1 only; every other mode shows OK.
        /// </summary>
        public Boolean ShowOkCommand
        {
            get { return Mode != 1; }
        }

        /// <summary>
        /// Mode 4 turns OK into the delete button; any other mode labels it as saving.
        /// </summary>
        public String OkCommandCaption
        {
            get
            {
                if (Mode == 4)
                    return "Удалить";
                return "Сохранить";
            }
        }

        /// <summary>
        /// Mode 1 closes; any other mode cancels.
        /// </summary>
        public String CloseCommandCaption
        {
            get
            {
                if (Mode == 1)
                    return "Закрыть";
                return "Отмена";
            }
        }

        private ICommand _SetBankCommand;

        /// <summary>
        /// Created once on first read. It is enabled only while the selected intermediary is new,
        /// so it runs only with a selected row, which OnChildModalActivityTerminate writes the
        /// chosen bank into.
        /// </summary>
        public ICommand SetBankCommand
        {
            get
            {
                if (_SetBankCommand == null)
                    _SetBankCommand = new RDelegateCommand(() => SetBankCommandExecute(), () => SetBankCommandCanExecute2());
                return _SetBankCommand;
            }
        }

        private ICommand _AddIntermediaryBankCommand;

        public ICommand AddIntermediaryBankCommand
        {
            get
            {
                if (_AddIntermediaryBankCommand == null)
                    _AddIntermediaryBankCommand = new RDelegateCommand(() => AddIntermediaryBankCommandExecute(), () => AddIntermediaryBankCommandCanExecute());
                return _AddIntermediaryBankCommand;
            }
        }

        private ICommand _DeleteIntermediaryBankCommand;

        /// <summary>
        /// Uses SetBankCommandCanExecute as its enable rule: editable form and a row selected.
        /// </summary>
        public ICommand DeleteIntermediaryBankCommand
        {
            get
            {
                if (_DeleteIntermediaryBankCommand == null)
                    _DeleteIntermediaryBankCommand = new RDelegateCommand(() => DeleteIntermediaryBankCommandExecute(), () => SetBankCommandCanExecute());
                return _DeleteIntermediaryBankCommand;
            }
        }

        /// <summary>
        /// Creates a new intermediary owned by this bank, appends it, then selects the last row of
        /// the grid named gridIntermediaryBanks in BankView, expected to be the appended entry; the
        /// name must match the view or FindName returns null. Example: two rows before the add give
        /// three rows and SelectedIndex 2.
        /// </summary>
        private void AddIntermediaryBankCommandExecute()
        {
            RIntermediaryBank intermediaryBank = new RIntermediaryBank(true);
            intermediaryBank.Owner = Bank;

            Bank.AddIntermediaryBank(intermediaryBank);
            BankView view = (BankView)activity.View;
            RDataGrid dataGridbank = (RDataGrid)view.FindName("gridIntermediaryBanks");
            dataGridbank.SelectedIndex = dataGridbank.Items.Count - 1;
        }

        /// <summary>
        /// Clearing the selection after removal notifies the derived flags, which disables the
        /// commands that need a selected row.
        /// </summary>
        private void DeleteIntermediaryBankCommandExecute()
        {
            Bank.DeleteIntermediaryBank(SelectedIntermediaryBank);
            SelectedIntermediaryBank = null;
        }

        protected virtual Boolean AddIntermediaryBankCommandCanExecute()
        {
            return IsEditMode;
        }

        /// <summary>
        /// Opens the BanksList report as a modal child dialog; the chosen bank is applied in
        /// OnChildModalActivityTerminate, not here.
        /// </summary>
        private void SetBankCommandExecute()
        {
            SelectObjectOnReportActivity subActivity = new SelectObjectOnReportActivity(ScriptState);
            subActivity.ReportName = new StringWrapper("BanksList");
            IActivityParameters parameters = new ActivityParameters();
            StartChildActivityWithWait(subActivity, "Выбор банка", parameters);
        }

        /// <summary>
        /// Acts only on an OK result from the report dialog with a chosen ID: the bank with that ID
        /// is loaded and assigned as Intermediary2 of the selected intermediary. The base handler
        /// runs in every case.
        /// </summary>
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            if (activity.Result.Status == ActivityResultStatus.OK && activity is SelectObjectOnReportActivity)
            {
                SelectObjectOnReportActivity sactivity = (SelectObjectOnReportActivity)activity;
                if (sactivity.IdSelectedObject.Value != null)
                {
                    Decimal objectDecimal = sactivity.IdSelectedObject.Value.Value;
                    RBank bankbar = (RBank)RBank.GetBank(objectDecimal);
                    SelectedIntermediaryBank.Intermediary2 = bankbar;
                }
            }
            base.OnChildModalActivityTerminate(activity);
        }

        protected virtual Boolean SetBankCommandCanExecute2()
        {
            return IsNew_SelectedIntermediaryBank;
        }

        protected virtual Boolean SetBankCommandCanExecute()
        {
            return (IsEditMode && (SelectedIntermediaryBank != null));
        }

        /// <summary>
        /// On closing, warnings alone are discarded, while real errors are replaced by a single
        /// USER_CANCEL entry; with no ScriptState or no errors nothing changes.
        /// </summary>
        protected override void OnCloseCommand()
        {
            if (ScriptState != null && ScriptState.ErrorCollection.Count > 0)
            {
                if (ScriptState.ErrorCollection.ContainsOnlyWarnings)
                {
                    ScriptState.ErrorCollection.Clear();
                }
                else
                {
                    ScriptState.ErrorCollection.Clear();
                    ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
                }
            }
            base.OnCloseCommand();
        }

        /// <summary>
        /// Mode 4 skips every check here, so this method adds nothing for a deletion. Otherwise
        /// missing bank fields only raise warnings, while the address, contact and intermediary
        /// validators can raise both errors and warnings.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            if (Mode == 4)
                return;

            //обработка ошибочных данных банка
            if (Bank.Name == null || Bank.Name == "")
                SetWarning("", "Не задано наименование банка");
            if (Bank.INN == null || Bank.INN == "")
                SetWarning("", "Не задан ИНН банка");
            if (Bank.BIK == null || Bank.BIK == "")
                SetWarning("", "Не задан БИК банка");
            if (Bank.LoroAccount == null || Bank.LoroAccount == "")
                SetWarning("", "Не задан корсчет банка");
            if (Bank.EnglishName == null || Bank.EnglishName == "")
                SetWarning("", "Не задано наименование банка на английском языке");

            // Each validator returns its own collection; entries are forwarded with their code and
            // parameters by kind, so an entry flagged neither as error nor as warning is dropped.
            RErrorCollection errorCollection = Bank.Addresses.ValidateAddresses();
            foreach (RError error in errorCollection)
            {
                if (error.IsError)
                    SetError(error.Code, error.Parameters);
                if (error.IsWarning)
                    SetWarning(error.Code, error.Parameters);
            }

            errorCollection = Bank.ContactInfoCollection.ValidateContacts();
            foreach (RError error in errorCollection)
            {
                if (error.IsError)
                    SetError(error.Code, error.Parameters);
                if (error.IsWarning)
                    SetWarning(error.Code, error.Parameters);
            }

            //обработка ошибочных данных банков-посредников
            foreach (RIntermediaryBank indirectBank in Bank.IntermediaryBanks)
            {
                errorCollection = indirectBank.Validate();
                foreach (RError error in errorCollection)
                {
                    if (error.IsError)
                        SetError(error.Code, error.Parameters);
                    if (error.IsWarning)
                        SetWarning(error.Code, error.Parameters);
                }
            }
        }

        /// <summary>
        /// In mode 4 the base OK handling runs only after Yes, and the dialog defaults to No; other
        /// modes go straight to the base.
        /// </summary>
        protected override void OnOkCommand()
        {
            if (Mode == 4)
            {
                MessageBoxResult result = MessageBox.Show("Удалить выбранный банк?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                if (result == MessageBoxResult.Yes)
                {
                    base.OnOkCommand();
                }
            }
            else
            {
                base.OnOkCommand();
            }
        }

        /// <summary>
        /// Mode 4 deletes addresses, contacts and intermediary banks before the bank itself, so the
        /// bank record is removed last; other modes save the bank first, then its intermediaries,
        /// addresses and contacts. The base call follows either branch.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, Object okCommandParam)
        {
            if (Mode == 4)
            {
                Bank.DeleteAddresses(provider);
                Bank.DeleteContactInfo(provider);
                Bank.DeleteIntermediaryBanks(provider);
                Bank.Delete(provider);
            }
            else
            {
                Bank.Save(provider);
                Bank.SaveIntermediaryBanks(provider);
                Bank.Addresses.Save(provider);
                Bank.ContactInfoCollection.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }
    }
}
