/*
 * Edits an arrest document and launches the lookup operations that fill in its debtor, bailiff and
 * bailiff department. The constructor loads the document by ID, and in copy mode turns it into a
 * new unsaved document, optionally with a preset debtor. OnInitialize then resolves the client
 * types and caches the typical operations and their rights, which the command CanExecute methods
 * read. Each select or create command records which operation it started in m_LastServiceStarted
 * and m_LastBankOperation. OnChildModalActivityTerminate uses those two fields to apply the
 * returned ID to the document. VirtOnSave saves or deletes the document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;
using System.Windows;

using QUARATOR.Common;
using QUARATOR.Activity.Documents;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Document;
using QUARATOR.Business.Money;
using QUARATOR.ViewModel.Core;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.TypeManager;
using QUARATOR.ViewModel.Bookkeeping.Documents;
using QUARATOR.ViewModel.OSP;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Document.Internal.Service;

namespace QUARATOR.ViewModel.Documents
{
    /// <summary>
    /// Edit mode, ScriptState, ErrorCollection, OperationEngineHelper, IsNewObject and IsEditObject
    /// are used unqualified here and are not declared in this class, so they come from the base
    /// view-model.
    /// </summary>
    public class ArrestEditorViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Tells the single child-termination handler how to read the value returned by the last
        /// started operation. Each Execute method sets this just before it starts its operation.
        /// </summary>
        private enum ServiceOperationStarted
        {
            SelectDebtor,
            SelectBailiff,
            CreateBailiff,
            SelectOSP
        }

        /// <summary>
        /// Passed as the "ТипКлиента" parameter to both bailiff operations: as a "~"-prefixed
        /// string when selecting and as a decimal when creating.
        /// </summary>
        private const int GovernmentNaturalClientTypeID = 639;

        /// <summary>
        /// Assigned only through SetArrest, and only from the constructor.
        /// </summary>
        private RArrestDocument m_Arrest;

        private IType m_DebtorType;
        private decimal? m_PresetDebtorTypeID;
        /// <summary>
        /// Set only when the constructor loads a debtor in copy mode. Once it is non-null,
        /// CanExecuteSelectDebtorCommand returns false, so the preset debtor cannot be replaced.
        /// </summary>
        private long? m_PresetDebtorID;
        private IAccount m_PresetDebtorAccount;

        private IType m_ApplicantType;

        /// <summary>
        /// Resolved in OnInitialize. IsDebtorNatural compares DebtorType by reference with
        /// m_LegalClientType, so this field must be set before that comparison is meaningful.
        /// </summary>
        private IType m_LegalClientType;
        private IType m_NaturalClientType;

        RDelegateCommand m_SelectDebtorCommand;
        RDelegateCommand m_SelectBailiffCommand;
        RDelegateCommand m_CreateBailiffCommand;
        RDelegateCommand m_RecalculateRestrictionsCommand;
        RDelegateCommand m_AddAccountCommand;
        RDelegateCommand m_DeleteAccountCommand;
        RDelegateCommand m_SelectOSPCommand;
        /// <summary>
        /// Typed as object because it is exchanged with the view's grid selection. AddAccount and
        /// DeleteAccount set it directly.
        /// </summary>
        private object m_SelectedAccount;
        private bool m_IsAccountTabVisible = false;

        /// <summary>
        /// Each operation and its HasRight flag are cached once in OnInitialize. The CanExecute
        /// methods read the cached flag and do not ask the operation again.
        /// </summary>
        private ITypicalOperation m_SelectNaturalOperation;
        private bool m_bSelectNaturalOperationHasRight;
        private ITypicalOperation m_CreateNaturalOperation;
        private bool m_bCreateNaturalOperationHasRight;

        private ITypicalOperation m_SelectLegalOperation;
        private bool m_bSelectLegalOperationHasRight;
        private ITypicalOperation m_CreateLegalOperation;
        private bool m_bCreateLegalOperationHasRight;
        /// <summary>
        /// Has no cached right flag: CanExecuteSelectOSPCommand reads HasRight from the operation
        /// on every call.
        /// </summary>
        private ITypicalOperation m_SelectOSPOperation;

        /// <summary>
        /// Set together with m_LastServiceStarted when an operation starts. The termination handler
        /// takes and clears it atomically, so one child result is handled at most once, and a
        /// termination with no pending operation is ignored.
        /// </summary>
        private IBankOperation m_LastBankOperation;
        private ServiceOperationStarted m_LastServiceStarted;

        /// <summary>
        /// debtorID is used only in copy mode. presetDebtorTypeID and presetDebtorAccount are
        /// stored and applied later in OnInitialize.
        /// </summary>
        public ArrestEditorViewModel(
            IActivity activity,
            decimal arrestID,
            ViewModelEditMode editMode,
            decimal? presetDebtorTypeID,
            IAccount presetDebtorAccount,
            decimal? debtorID)
            : base(activity)
        {
            // Uses the standard confirm framework but asks no question when OK is pressed.
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;

            // Always loads in Edit usage mode, passing ScriptState.ODDT. Copy and delete modes are
            // distinguished only through EditMode.
            RArrestDocument arrest = new RArrestDocument(arrestID, ObjectUsingMode.Edit, ScriptState.ODDT);

            this.Arrest = arrest;
            this.EditMode = editMode;

            this.PresetDebtorTypeID = presetDebtorTypeID;
            this.PresetDebtorAccount = presetDebtorAccount;

            if (arrestID > 0 && editMode == ViewModelEditMode.Copy)
            {
                this.EditMode = ViewModelEditMode.Copy;
            }
            // Copy mode turns the loaded document into a new one: New is set, ID is reset to 0,
            // IsArrest is forced on and StartDate is reset. All other fields keep their loaded
            // values.
            if (EditMode == ViewModelEditMode.Copy)
            {
                Arrest.New = true;
                Arrest.ID = 0;
                Arrest.IsArrest = true;
                Arrest.StartDate = ScriptState.ODDT;

                // The debtor is loaded right away, so an ID with no record is caught here rather
                // than later.
                if (debtorID != null)
                {
                    INatural debtor = BusinessFactory.RBusinessObjectFactory.Current.GetObject<INatural>(debtorID.Value);
                    try
                    {
                        // Load runs before the assignment. On RDBNotFoundException neither
                        // Arrest.Debtor nor m_PresetDebtorID is set, error R0118 is recorded with
                        // the ID as a whole number (12.0 gives "12"), and the activity is
                        // terminated.
                        debtor.Load();
                        Arrest.Debtor = debtor;
                        m_PresetDebtorID = (long)debtorID.Value;
                    }
                    catch (RDBNotFoundException)
                    {
                        ErrorCollection.Add(new RError("R0118", ((long)debtorID.Value).ToString()));
                        Activity.Terminate();
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the constructor. It picks the debtor type, applies the copy-mode presets and
        /// caches the typical operations, then calls the base last so the base sees all of these
        /// set.
        /// </summary>
        protected override void OnInitialize()
        {
            this.m_LegalClientType = REnvironment
                .Current.SystemPreferences
                    .MetadataManager.GetBusinessMetadataType(RObjectStandardTypes.LegalClient);

            this.m_NaturalClientType = REnvironment
                .Current.SystemPreferences
                    .MetadataManager.GetBusinessMetadataType(RObjectStandardTypes.NaturalClient);

            // Defaults to natural and switches to legal only when the loaded debtor's TypeID is
            // 99.
            this.DebtorType = m_NaturalClientType;

            IObject debtor = this.Arrest.Debtor;

            if (debtor != null && debtor.TypeID == 99)
            {
                DebtorType = m_LegalClientType;
            }

            if (this.EditMode == ViewModelEditMode.Copy)
            {
                // A preset account supplies the account number, and the debtor is taken from the
                // owner of the account's agreement. Owner TypeID 101 sets preset type 8 and a
                // natural debtor; 109 sets 99 and a legal debtor. Any other owner type leaves the
                // debtor unchanged.
                if (this.PresetDebtorAccount != null)
                {
                    Arrest.DebtorAccountNumber = PresetDebtorAccount.Name;
                    RBaseAgree client = BusinessFactory.RBusinessObjectFactory.Current.GetObject<RBaseAgree>(PresetDebtorAccount.Owner.ID);
                    if (client != null)
                    {
                        if (PresetDebtorAccount.Owner.TypeID == 101)
                        {
                            PresetDebtorTypeID = 8;
                            Arrest.Debtor = BusinessFactory.RBusinessObjectFactory.Current.GetObject<INatural>(client.Owner.ID);
                        }
                        else if (PresetDebtorAccount.Owner.TypeID == 109)
                        {
                            PresetDebtorTypeID = 99;
                            Arrest.Debtor = BusinessFactory.RBusinessObjectFactory.Current.GetObject<ILegal>(client.Owner.ID);
                        }
                    }
                }

                // Only 99 (legal) and 612 (natural) change DebtorType. Any other value leaves the
                // type chosen from the loaded debtor above. Traced: owner TypeID 109 gives 99 and
                // a legal type; owner TypeID 101 gives 8, which matches neither, so DebtorType
                // stays as it was.
                if (this.PresetDebtorTypeID != null)
                {
                    if (this.PresetDebtorTypeID == 99 && this.PresetDebtorTypeID != null)
                    {
                        this.DebtorType = this.m_LegalClientType;
                    }
                    else if (this.PresetDebtorTypeID == 612 && this.PresetDebtorTypeID != null)
                    {
                        this.DebtorType = this.m_NaturalClientType;
                    }
                }
            }

            // A lookup may return null. The right flag is then false, so the matching command
            // stays disabled.
            m_SelectNaturalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.SelectNaturalClient);
            m_bSelectNaturalOperationHasRight = (m_SelectNaturalOperation != null) ? m_SelectNaturalOperation.HasRight : false;
            m_CreateNaturalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.NaturalClientCard);
            m_bCreateNaturalOperationHasRight = (m_CreateNaturalOperation != null) ? m_CreateNaturalOperation.HasRight : false;

            m_SelectLegalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.SelectLegalClient);
            m_bSelectLegalOperationHasRight = (m_SelectLegalOperation != null) ? m_SelectLegalOperation.HasRight : false;
            m_CreateLegalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.LegalClientCard);
            m_bCreateLegalOperationHasRight = (m_CreateLegalOperation != null) ? m_CreateLegalOperation.HasRight : false;

            m_SelectOSPOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.OSP_RECORD_LIST);

            base.OnInitialize();
        }

        #region Свойства

        #region Основные свойства

        /// <summary>
        /// Private setter, so the view-model always edits the same document instance that was
        /// loaded in the constructor.
        /// </summary>
        public RArrestDocument Arrest
        {
            get { return m_Arrest; }
            private set { SetArrest(value); }
        }

        /// <summary>
        /// The setter also notifies DataGridHeader, because the header text is derived from this
        /// flag.
        /// </summary>
        public bool IsArrest
        {
            get
            {
                return (bool)Arrest.IsArrest;
            }
            set
            {
                Arrest.IsArrest = value;
                NotifyPropertyChanged(() => IsArrest);
                NotifyPropertyChanged(() => DataGridHeader);
            }
        }

        /// <summary>
        /// The setter also notifies DebtorAccounts, because that list is null while the search flag
        /// is set.
        /// </summary>
        public bool IsSearch
        {
            get
            {
                return (bool)Arrest.IsSearch;
            }
            set
            {
                Arrest.IsSearch = value;
                NotifyPropertyChanged(() => IsSearch);
                NotifyPropertyChanged(() => DebtorAccounts);
            }
        }

        /// <summary>
        /// Only replaces the backing field and raises no change notification.
        /// </summary>
        private void SetArrest(RArrestDocument arrest)
        {
            RArrestDocument prevValue = m_Arrest;

            m_Arrest = arrest;

            RArrestDocument newValue = m_Arrest;
        }

        /// <summary>
        /// Exposes the document's own collection. Refreshes come from TypicalRestriction,
        /// RecalculateRestrictions, showing the account tab and the account commands.
        /// </summary>
        public IEnumerable AccountsInArrest
        {
            get
            {
                return Arrest.AccountsInArrest;
            }
        }

        /// <summary>
        /// Raises AccountsInArrest only when the tab becomes visible. Setting it to false raises
        /// nothing, not even for this property.
        /// </summary>
        public bool IsAccountTabVisible
        {
            get
            {
                return m_IsAccountTabVisible;
            }
            set
            {
                m_IsAccountTabVisible = value;
                if (value)
                {
                    RaisePropertyChanged(() => AccountsInArrest);
                }
            }
        }

        #endregion

        /// <summary>
        /// A new list of six fixed labels is built on every read.
        /// </summary>
        public IEnumerable<string> OrderTypes
        {
            get
            {
                return new List<string>() {
                                    "Постановление СПИ о розыске и аресте счетов",
                                    "Постановление СПИ об аресте счетов",
                                    "Постановление СПИ о снятии ареста и обращении взыскания",
                                    "Исполнительный лист (арест)",
                                    "Решение ИФНС",
                                    "Судебный приказ"
                        };
            }
        }

        /// <summary>
        /// Takes the active restrictions of the arrest category and adds the document's current
        /// restriction through the collection initializer. That keeps the current choice selectable
        /// even if it is inactive or in another category, and the HashSet drops it if it is already
        /// listed. A null current restriction becomes a null entry.
        /// </summary>
        public IEnumerable<ITypicalRestriction> Restrictions
        {
            get
            {
                return new HashSet<ITypicalRestriction>(
                            REnvironment.Current.SystemPreferences.TypicalRestrictionCollection
                                .Where(restriction => restriction.LimitCategory == TypicalRestricitonCategory.TypicalRestrictionForArrest
                                    && restriction.State == TypicalRestrictionState.Active)
                                            ) { this.TypicalRestriction };
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the document is in search mode or has no debtor
        /// (DebtorID 0). Otherwise every read opens a pooled provider and queries the debtor's
        /// accounts again, taking column N67ACCN from each row.
        /// </summary>
        public ICollection<string> DebtorAccounts
        {
            get
            {
                List<string> resultList = null;

                if (!Arrest.IsSearch && Arrest.DebtorID != 0)
                {
                    resultList = new List<string>();
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        RArrestDocumentLoadDebtorAccountsService loadAcountsService = new RArrestDocumentLoadDebtorAccountsService(Arrest.DebtorID, Arrest.DebtorTypeID);
                        using (IRDataReader reader = loadAcountsService.GetDataReader(provider))
                        {
                            while (reader.Read())
                            {
                                string accountName = Convert.ToString(reader["N67ACCN"]);
                                resultList.Add(accountName);
                            }
                        }
                    }
                }
                return resultList;
            }
        }

        /// <summary>
        /// Besides itself, the setter notifies CanChangeIsSingleRestriction and AccountsInArrest so
        /// bound views read them again.
        /// </summary>
        public ITypicalRestriction TypicalRestriction
        {
            get
            { return Arrest.TypicalRestriction; }
            set
            {
                Arrest.TypicalRestriction = value;
                RaisePropertyChanged(() => TypicalRestriction);
                RaisePropertyChanged(() => CanChangeIsSingleRestriction);
                RaisePropertyChanged(() => AccountsInArrest);
            }
        }

        /// <summary>
        /// Returns false in every state.
        /// </summary>
        public bool CanChangeIsSingleRestriction
        {
            get
            {
                return false;
            }
        }

        public ICurrencyCollection Currencies
        {
            get { return REnvironment.Current.SystemPreferences.CurrencyServicingCollection; }
        }

        /// <summary>
        /// This property and CanEditMainProperties use the same rule: editable only for documents
        /// whose Source is User.
        /// </summary>
        public bool CanEditCollectProperties
        {
            get
            {
                return Arrest.Source == ObjectSource.User;
            }
        }

        public bool CanEditMainProperties
        {
            get
            {
                return Arrest.Source == ObjectSource.User;
            }
        }

        /// <summary>
        /// View mode saves nothing but still reaches the base. Delete mode deletes. Otherwise the
        /// document is saved, and if Arrest.New still reads true afterwards, a draft operation
        /// document is linked to the saved ID and type and saved with the same provider. A new
        /// object's ID is then handed to the activity.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            if (EditMode != ViewModelEditMode.ViewObject)
            {
                if (EditMode == ViewModelEditMode.Delete)
                {
                    Arrest.Delete(provider);
                }
                else
                {
                    Arrest.Save(provider);

                    if (Arrest.New)
                    {
                        // Runs after Arrest.Save, so the draft reads Arrest.ID as it stands after
                        // saving.
                        IDraftOperationDocument draft = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IDraftOperationDocument>();
                        draft.PrimaryObjectID = Arrest.ID;
                        draft.PrimaryObjectBaseTypeID = Arrest.TypeID;
                        var document = ScriptState.CreateOperationDocument(draft);
                        (document as IObject).Save(provider);
                    }

                    if (IsNewObject)
                    {
                        ArrestEditorActivity arrestActivity = Activity as ArrestEditorActivity;
                        if (arrestActivity != null)
                        {
                            arrestActivity.ArrestID = new NumberWrapper(Arrest.ID);
                        }
                    }
                }
            }

            base.VirtOnSave(provider, okCommandParam);
        }

        protected override void OnOkCommand()
        {
            base.OnOkCommand();
        }

        /// <summary>
        /// When ScriptState holds only warnings, they are cleared. Otherwise every error is
        /// replaced by the single USER_CANCEL entry. The base close runs in both cases.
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
        /// OK needs the base check plus either delete mode or unsaved changes, so an unchanged
        /// document cannot be confirmed in edit mode.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand() && (EditMode == ViewModelEditMode.Delete || Arrest.NeedToSave);
        }

        /// <summary>
        /// Null when the document has no bailiff flag or bailiff, or when WORK_POST is missing or
        /// null. The termination handler re-raises this after a bailiff is chosen.
        /// </summary>
        public string BailiffWorkPost
        {
            get
            {
                string value = null;
                if (Arrest.IsBailiffPresent)
                {
                    INatural bailiff = Arrest.Bailiff;
                    if (bailiff != null)
                    {
                        IAttributeValue attribute = null;
                        if (bailiff.TryGetValue(AttributeSystemName.WORK_POST, out attribute) && attribute.Value != null)
                            value = Convert.ToString(attribute.Value);
                    }
                }
                return value;
            }
        }

        /// <summary>
        /// Same rules as BailiffWorkPost, but reads the WORK_PLACE attribute.
        /// </summary>
        public string BailiffDepartmentName
        {
            get
            {
                string value = null;
                if (Arrest.IsBailiffPresent)
                {
                    INatural bailiff = Arrest.Bailiff;
                    if (bailiff != null)
                    {
                        IAttributeValue attribute = null;
                        if (bailiff.TryGetValue(AttributeSystemName.WORK_PLACE, out attribute) && attribute.Value != null)
                            value = Convert.ToString(attribute.Value);
                    }
                }
                return value;
            }
        }

        /// <summary>
        /// The setter notifies the derived visibility and kind properties but not DebtorType
        /// itself. The select-debtor command is refreshed only through ValidateCommands.
        /// </summary>
        public IType DebtorType
        {
            get
            {
                return m_DebtorType;
            }
            set
            {
                m_DebtorType = value;
                
                RaisePropertyChanged(() => DebtorLegalVisibility);
                RaisePropertyChanged(() => DebtorNaturalVisibility);
                RaisePropertyChanged(() => IsDebtorNatural);
            }
        }

        public decimal? PresetDebtorTypeID
        {
            get
            {
                return m_PresetDebtorTypeID;
            }
            set
            {
                m_PresetDebtorTypeID = value;

                RaisePropertyChanged(() => PresetDebtorTypeID);
            }
        }

        public string DataGridHeader
        {
            get
            {
                return IsArrest ? "Арестован" : "Найден";
            }
        }

        public IAccount PresetDebtorAccount
        {
            get { return m_PresetDebtorAccount; }
            set
            {
                m_PresetDebtorAccount = value;

                RaisePropertyChanged(() => PresetDebtorAccount);
            }
        }

        /// <summary>
        /// Compares by reference, so any type other than the legal one counts as natural, including
        /// null before OnInitialize runs.
        /// </summary>
        public bool IsDebtorNatural
        {
            get
            {
                return (DebtorType != m_LegalClientType);
            }
        }

        /// <summary>
        /// DebtorNaturalVisibility and DebtorLegalVisibility are always opposite: exactly one is
        /// Visible.
        /// </summary>
        public Visibility DebtorNaturalVisibility
        {
            get
            {
                if (!this.IsDebtorNatural)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility DebtorLegalVisibility
        {
            get
            {
                if (!this.IsDebtorNatural)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Built anew on each read. The natural type is fetched from the metadata manager each
        /// time, while the legal type comes from the cached field.
        /// </summary>
        public ICollection<IType> ApplicantTypes
        {
            get
            {
                return new List<IType>()
                {
                    REnvironment.Current.SystemPreferences.MetadataManager.GetBusinessMetadataType(RObjectStandardTypes.NaturalClient),
                    m_LegalClientType
                };
            }
        }

        /// <summary>
        /// Refreshes only the debtor and bailiff commands; the others are not refreshed here. The
        /// null checks are needed because commands are created lazily on the first getter call.
        /// </summary>
        protected override void ValidateCommands()
        {
            base.ValidateCommands();
            if (m_SelectDebtorCommand != null)
            {
                m_SelectDebtorCommand.RaiseCanExecuteChanged();
            }
            if (m_SelectBailiffCommand != null)
            {
                m_SelectBailiffCommand.RaiseCanExecuteChanged();
            }
            if (m_CreateBailiffCommand != null)
            {
                m_CreateBailiffCommand.RaiseCanExecuteChanged();
            }
        }
        
        #region Команды 

        /// <summary>
        /// Created on first access and reused afterwards. The same lazy pattern is used for every
        /// command below.
        /// </summary>
        public ICommand SelectDebtorCommand
        {
            get
            {
                if (m_SelectDebtorCommand == null)
                {
                    m_SelectDebtorCommand = new RDelegateCommand(ExecuteSelectDebtorCommand, CanExecuteSelectDebtorCommand);
                }
                return m_SelectDebtorCommand;
            }
        }
        /// <summary>
        /// The checks run in order: a right for the current debtor kind, a new object, no preset
        /// debtor, and editable main properties. For example, in copy mode with a loaded debtorID,
        /// m_PresetDebtorID is set, so the result is false.
        /// </summary>
        private bool CanExecuteSelectDebtorCommand()
        {

            bool result = false;
            if (this.IsDebtorNatural)
            {
                result = (m_SelectNaturalOperation != null) && m_bSelectNaturalOperationHasRight;
            }
            else
            {
                result = (m_SelectLegalOperation != null) && m_bSelectLegalOperationHasRight;
            }
            if (result)
            {
                result = IsNewObject;
            }
            if (result)
            {
                result = m_PresetDebtorID == null;
            }
            return result && CanEditMainProperties;
        }
        /// <summary>
        /// Re-checks CanExecute and sets m_LastServiceStarted before starting, so the handler knows
        /// the kind of result. Only the natural search gets autosearch "N"; the legal search gets
        /// an empty parameter list.
        /// </summary>
        private void ExecuteSelectDebtorCommand()
        {
            if (CanExecuteSelectDebtorCommand())
            {
                    INamedNullableValueList parameters = new RNamedNullableValueList();

                    m_LastServiceStarted = ServiceOperationStarted.SelectDebtor;
                    if (IsDebtorNatural)
                    {
                        parameters.Add("autosearch", "N");
                        m_LastBankOperation = OperationEngineHelper.StartServiceBankOperation(this, m_SelectNaturalOperation.ID, parameters);
                    }
                    else
                    {
                        m_LastBankOperation = OperationEngineHelper.StartServiceBankOperation(this, m_SelectLegalOperation.ID, parameters);
                    }
            }
        }

        public ICommand SelectBailiffCommand
        {
            get
            {
                if (m_SelectBailiffCommand == null)
                {
                    m_SelectBailiffCommand = new RDelegateCommand(ExecuteSelectBailiffCommand, CanExecuteSelectBailiffCommand);
                }
                return m_SelectBailiffCommand;
            }
        }
        /// <summary>
        /// Both bailiff commands need the document's IsBailiffPresent flag and the natural-client
        /// select operation with its right.
        /// </summary>
        private bool CanExecuteSelectBailiffCommand()
        {
            return m_SelectNaturalOperation != null && m_bSelectNaturalOperationHasRight && Arrest.IsBailiffPresent;
        }
        private void ExecuteSelectBailiffCommand()
        {
            if (CanExecuteSelectBailiffCommand())
            {
                RNamedNullableValueList list = new RNamedNullableValueList();
                // The client-type filter is formatted as "~639".
                list.Add("ТипКлиента", string.Format("~{0}", GovernmentNaturalClientTypeID));
                list.Add("autosearch", "N");
                m_LastServiceStarted = ServiceOperationStarted.SelectBailiff;
                m_LastBankOperation = this.OperationEngineHelper.StartServiceBankOperation(this, m_SelectNaturalOperation.ID, list);
            }
        }

        public ICommand SelectOSPCommand
        {
            get
            {
                if (m_SelectOSPCommand == null)
                {
                    m_SelectOSPCommand = new RDelegateCommand(ExecuteSelectOSPCommand, CanExecuteSelectOSPCommand);
                }
                return m_SelectOSPCommand;
            }
        }
        /// <summary>
        /// Unlike the other commands, this one reads HasRight live and does not depend on edit
        /// mode.
        /// </summary>
        private bool CanExecuteSelectOSPCommand()
        {
            return m_SelectOSPOperation != null && m_SelectOSPOperation.HasRight;
        }
        private void ExecuteSelectOSPCommand()
        {
            if (CanExecuteSelectOSPCommand())
            {
                // Passes two decimal parameters, 0 and 1.
                RNamedNullableValueList list = new RNamedNullableValueList();
                list.Add("СтатусЗаписи", 0m);
                list.Add("ВыбиратьОбъект", 1m);
                m_LastServiceStarted = ServiceOperationStarted.SelectOSP;
                m_LastBankOperation = this.OperationEngineHelper.StartServiceBankOperation(this, m_SelectOSPOperation.ID, list);
            }
        }

        public ICommand AddAccountCommand
        {
            get
            {
                if (m_AddAccountCommand == null)
                {
                    m_AddAccountCommand = new RDelegateCommand(ExecuteAddAccountCommand, CanExecuteAddAccountCommand);
                }
                return m_AddAccountCommand;
            }
        }

        /// <summary>
        /// Adding is allowed only in new or edit mode, for user-sourced documents, and never in
        /// search mode.
        /// </summary>
        private bool CanExecuteAddAccountCommand()
        {
            if (IsEditObject || IsNewObject)
            {
                if (Arrest.Source == ObjectSource.User)
                {
                    return !IsSearch;
                }
            }
            return false;
        }

        private void ExecuteAddAccountCommand()
        {
            if (CanExecuteAddAccountCommand())
            {
                // The new row becomes the selection so the grid can show it at once.
                RArrestDocument.RArrestedAccount account = Arrest.AddAccount();
                this.SelectedAccount = account;
            }
        }

        public ICommand DeleteAccountCommand
        {
            get
            {
                if (m_DeleteAccountCommand == null)
                {
                    m_DeleteAccountCommand = new RDelegateCommand(ExecuteDeleteAccountCommand, CanExecuteDeleteAccountCommand);
                }
                return m_DeleteAccountCommand;
            }
        }
        /// <summary>
        /// Uses the same conditions as adding, plus a non-null row passed in from the command
        /// binding.
        /// </summary>
        private bool CanExecuteDeleteAccountCommand(object param)
        {
            if (IsEditObject || IsNewObject)
            {
                if (Arrest.Source == ObjectSource.User && !IsSearch)
                {
                    return param != null;
                }
            }
            return false;
        }

		private void ExecuteDeleteAccountCommand(object param)
        {
            if (CanExecuteDeleteAccountCommand(param))
            {
                RArrestDocument.RArrestedAccount account = param as RArrestDocument.RArrestedAccount;
                Arrest.RemoveAccount(account);
                // Clears the selection after removal so it does not point at a removed row.
                this.SelectedAccount = null;
            }
        }

        public object SelectedAccount
        {
            get
            {
                return this.m_SelectedAccount;
            }
            set
            {
                m_SelectedAccount = value;

                RaisePropertyChanged(() => SelectedAccount);
            }
        }
        /// <summary>
        /// Needs edit mode specifically, so it is unavailable for new or copied documents, and a
        /// user-sourced document.
        /// </summary>
        private bool CanExecuteRecalculateRestrictionsCommand()
        {
            return IsEditObject && this.CanEditMainProperties;
        }

        private void ExecuteRecalculateRestrictionsCommand()
        {
            if (CanExecuteRecalculateRestrictionsCommand())
            {
                // Resets the restrictions on the document, then notifies AccountsInArrest so the
                // grid reloads.
                Arrest.ResetRestrictions();
                RaisePropertyChanged(() => AccountsInArrest);
            }
        }

        /// <summary>
        /// Not refreshed by ValidateCommands, so its enabled state is re-read only when the command
        /// system asks.
        /// </summary>
        public ICommand RecalculateRestrictionsCommand
        {
            get
            {
                if (m_RecalculateRestrictionsCommand == null)
                {
                    m_RecalculateRestrictionsCommand = new RDelegateCommand(ExecuteRecalculateRestrictionsCommand, CanExecuteRecalculateRestrictionsCommand);
                }
                return m_RecalculateRestrictionsCommand;
            }
        }

        public ICommand CreateBailiffCommand
        {
            get
            {
                if (m_CreateBailiffCommand == null)
                {
                    m_CreateBailiffCommand = new RDelegateCommand(ExecuteCreateBailiffCommand, CanExecuteCreateBailiffCommand);
                }
                return m_CreateBailiffCommand;
            }
        }
        private bool CanExecuteCreateBailiffCommand()
        {
            return (m_CreateNaturalOperation != null) && m_bCreateNaturalOperationHasRight && Arrest.IsBailiffPresent;
        }
        /// <summary>
        /// Unlike selection, this passes the client type as a plain decimal, with no "~" prefix and
        /// no autosearch flag.
        /// </summary>
        private void ExecuteCreateBailiffCommand()
        {
            if (CanExecuteCreateBailiffCommand())
            {
                RNamedNullableValueList list = new RNamedNullableValueList();
                list.Add("ТипКлиента", (Decimal)GovernmentNaturalClientTypeID);
                m_LastServiceStarted = ServiceOperationStarted.CreateBailiff;
                m_LastBankOperation = this.OperationEngineHelper.StartServiceBankOperation(this, m_CreateNaturalOperation.ID, list);
            }
        }
        #endregion

        /// <summary>
        /// Handles the end of any child activity started by the commands above. Only a Normal
        /// status with a non-null value is applied, and the value is converted to a decimal ID.
        /// </summary>
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            try
            {
                // The exchange clears the pending operation before the result is read. A failure
                // while handling the result therefore still leaves nothing pending.
                IBankOperation lastOper = Interlocked.Exchange(ref m_LastBankOperation, null);
                if (lastOper != null)
                {
                    IActivityResult childResult = activity.Result;
                    if (childResult.Status == ActivityResultStatus.Normal)
                    {
                        decimal id;
                        INatural natural = null;
                        IBankOperationResult result = childResult.ResultObject as IBankOperationResult;
                        if (result != null && result.Value != null)
                        {
                            switch (m_LastServiceStarted)
                            {
                                case ServiceOperationStarted.SelectDebtor:
                                    id = Convert.ToDecimal(result.Value);
                                    // The debtor kind is read at the time the result returns,
                                    // using the current IsDebtorNatural.
                                    if (IsDebtorNatural)
                                    {
                                        natural = BusinessFactory.RBusinessObjectFactory.Current.GetObject<INatural>(id);
                                        Arrest.Debtor = natural;
                                    }
                                    else
                                    {
                                        var legal = BusinessFactory.RBusinessObjectFactory.Current.GetObject<ILegal>(id);
                                        Arrest.Debtor = legal;
                                    }
                                    // Notifies DebtorAccounts because that list is queried by
                                    // DebtorID.
                                    RaisePropertyChanged(() => DebtorAccounts);
                                    break;
                                case ServiceOperationStarted.SelectBailiff:
                                    id = Convert.ToDecimal(result.Value);
                                    natural = BusinessFactory.RBusinessObjectFactory.Current.GetObject<INatural>(id);
                                    Arrest.Bailiff = natural;
                                    RaisePropertyChanged(() => BailiffDepartmentName);
                                    RaisePropertyChanged(() => BailiffWorkPost);
                                    break;
                                // Handled the same way as selection: the returned ID becomes the
                                // bailiff, and the attribute-based properties are re-raised.
                                case ServiceOperationStarted.CreateBailiff:
                                    id = Convert.ToDecimal(result.Value);
                                    natural = BusinessFactory.RBusinessObjectFactory.Current.GetObject<INatural>(id);
                                    Arrest.Bailiff = natural;
                                    RaisePropertyChanged(() => BailiffDepartmentName);
                                    RaisePropertyChanged(() => BailiffWorkPost);
                                    break;
                                case ServiceOperationStarted.SelectOSP:
                                    id = Convert.ToDecimal(result.Value);
                                    var entry = BusinessFactory.RBusinessObjectFactory.Current.GetObject<QUARATOR.FinancialMonitoring.IOSPEntry>(id);
                                    // The OSP entry is loaded before assignment, unlike the debtor
                                    // and bailiff objects, which are assigned without Load.
                                    entry.Load();
                                    Arrest.BailiffDepartment = entry;
                                    break;
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown rather than rethrown, so ValidateCommands and the base
                // handler still run.
                this.ShowErrors(ex);
            }
            this.ValidateCommands();
            base.OnChildModalActivityTerminate(activity);
        }
        #endregion
    }
}
