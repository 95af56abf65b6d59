/*
 * A WPF view model for editing references of external identity-document types, and the document
 * types inside each reference. At construction it picks the reference set by the owning
 * ExternalIdentDocTypeManagerActivity. The selected reference drives the document-type grid, and
 * the selected document type drives the ID picker and the child activity that edits its matched
 * standard documents. New references are added through a popup whose two fields are validated on
 * every change. OK validates every document type in the list, then saves the whole reference list
 * in one transaction through a pooled save provider, with one retry after the user accepts the
 * reported errors.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System.Windows.Data;
    using System.Windows.Input;
    using QUARATOR.Activity.Core;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.ExternalSystem;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
    using QUARATOR.External_System;

    /// <summary>
    /// Lifetime state lives in lazily created fields: the reference list, its filtered view, the
    /// child activity and the commands.
    /// </summary>
    public class ExternalIdentDocTypeManagerViewModel : RBaseEditablePhaseViewModel
    {
        #region fields

        /// <summary>
        /// Created on first use by the CorrespondingIdentDocTypesActivity property and set back to
        /// null when that child activity terminates, so each edit session starts from a fresh
        /// instance.
        /// </summary>
        private CorrespondingIdentDocTypesActivity m_CorrespondingIdentDocTypesActivity;

        /// <summary>
        /// Fallback collection returned by ExternalClientIdentDocTypes while no reference is
        /// selected, so the grid binding always gets a collection.
        /// </summary>
        private IExternalClientIdentDocTypeCollection m_ExternalClientIdentDocTypes = new RExternalClientIdentDocTypeCollection();
        /// <summary>
        /// Rebuilt on every read of ExternalIdentDocTypeIDs while a reference is selected;
        /// otherwise it keeps the last view built, which is null until the first selection.
        /// </summary>
        private RListCollectionView<int> m_ExternalIdentDocTypeIDs;

        private RExternalIdentDocTypeReferenceList m_ReferenceList;
        private RListCollectionView<RExternalIdentDocTypeReference> m_ReferenceListView;

        private IExternalIdentDocTypeReference m_SelectedReference;
        private IExternalClientIdentDocType m_SelectedExternalClientIdentDocType;

        private bool m_IsNewReferencePopupOpen;
        private string m_sNewReferenceSystemName;
        private string m_sNewReferenceDescription;

        private bool m_bIsNewReferenceStandard;

        /// <summary>
        /// Candidate IDs for a document type: Enumerable.Range(0, 999) yields 0 through 998.
        /// </summary>
        private List<int> m_IdRange = new List<int>(Enumerable.Range(0, 999).ToList());

        #endregion

        #region constructor

        /// <summary>
        /// Any failure while resolving the start reference ends the activity rather than leaving a
        /// half-initialised screen.
        /// </summary>
        public ExternalIdentDocTypeManagerViewModel(IActivity activity) : base(activity)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(this.PhaseActivity.ExternalReferenceSystemName))
                {
                    // Looks the reference up by system name and throws RGeneralException if none
                    // is registered under it; the catch below turns that into termination.
                    this.SelectedReference = this.ReferenceList.Find(this.PhaseActivity.ExternalReferenceSystemName);
                    if (this.SelectedReference == null)
                        throw new RGeneralException("Справочник удоcтоверений личности с указанным системным именем не зарегистрирован");
                }
                // Runs even after the name lookup above, so when both a system name and a stoplist
                // are given, the stoplist's reference is the one left selected.
                if (this.PhaseActivity.Stoplist != null)
                {
                    this.SelectedReference = this.ReferenceList.Find(this.PhaseActivity.Stoplist);
                    if (this.SelectedReference == null)
                    {
                        // Unlike the name lookup, a stoplist with no reference gets one created
                        // and added to ReferenceList, so it is saved with the rest on OK.
                        var newReference = RExternalIdentDocTypeReferenceList.CreateNewReference(this.PhaseActivity.Stoplist);
                        this.ReferenceList.Add(newReference);
                        this.SelectedReference = newReference;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error list is cleared first so this exception is the only error the caller
                // sees after Terminate.
                this.ScriptState.ErrorCollection.Clear();
                this.ScriptState.ErrorCollection.Add(ex);
                this.Activity.Terminate();
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Every edit gate below uses this value.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                bool isEnabled = true;
                // Only an activity-fixed reference can be locked. Example:
                // ExternalReferenceSystemName "EXTDOC_STD_X" gives true for a developer and false
                // for anyone else; "EXTDOC_X" gives true for everyone.
                if (this.PhaseActivity.IsExternalReferenceSet)
                {
                    if (!String.IsNullOrWhiteSpace(this.PhaseActivity.ExternalReferenceSystemName) && this.PhaseActivity.ExternalReferenceSystemName.StartsWith("EXTDOC_STD_"))
                    {
                        isEnabled = this.IsDeveloper;
                    }
                    else if (this.PhaseActivity.Stoplist != null && !String.IsNullOrWhiteSpace(this.PhaseActivity.Stoplist.StoplistType))
                    {
                        isEnabled = this.IsDeveloper;
                    }
                }
                return isEnabled;
            }
        }

        private bool IsDeveloper
        {
            get { return REnvironment.Current.IsDeveloper; }
        }

        public bool IsReadOnly
        {
            get
            {
                return !this.IsEnabled;
            }
        }

        /// <summary>
        /// Null when the owning activity is not an ExternalIdentDocTypeManagerActivity; the
        /// constructor and IsEnabled dereference it without a check.
        /// </summary>
        private ExternalIdentDocTypeManagerActivity PhaseActivity
        {
            get { return this.Activity as ExternalIdentDocTypeManagerActivity; }
        }

        private CorrespondingIdentDocTypesActivity CorrespondingIdentDocTypesActivity
        {
            get
            {
                if (this.m_CorrespondingIdentDocTypesActivity == null)
                {
                    this.m_CorrespondingIdentDocTypesActivity = new CorrespondingIdentDocTypesActivity();
                }
                return this.m_CorrespondingIdentDocTypesActivity;
            }
        }

        public bool IsEnabledSelectedExternalClientIdentDocType
        {
            get { return this.IsEnabled && this.SelectedExternalClientIdentDocType != null; }
        }

        public IExternalClientIdentDocTypeCollection ExternalClientIdentDocTypes
        {
            get
            {
                // With a reference selected, the grid shows that reference's own collection, so
                // edits go straight into the list that Save writes.
                if (this.m_SelectedReference != null)
                {
                    var docsLCV = (ListCollectionView)CollectionViewSource.GetDefaultView(this.m_SelectedReference.ExternalClientIdentDocTypeCollection);
                    // Adds an ascending ID sort to the collection's default WPF view, so grids
                    // bound to that collection show types in ID order.
                    docsLCV.SortDescriptions.Add(new SortDescription("ID", ListSortDirection.Ascending));

                    return this.m_SelectedReference.ExternalClientIdentDocTypeCollection;
                }
                return this.m_ExternalClientIdentDocTypes;
            }
        }

        /// <summary>
        /// Feeds the ID picker for the selected document type, listing only IDs no other type in
        /// the same reference holds.
        /// </summary>
        public RListCollectionView<int> ExternalIdentDocTypeIDs
        {
            get
            {
                if (this.SelectedReference != null)
                {
                    m_ExternalIdentDocTypeIDs = new RListCollectionView<int>(m_IdRange);
                    var collection = this.SelectedReference.ExternalClientIdentDocTypeCollection;
                    // The query is deferred, so the filter reads the collection as it stands each
                    // time it is applied.
                    var otherDocs = from doc in collection where doc != this.SelectedExternalClientIdentDocType select doc;
                    var otherDocsIds = from doc in otherDocs select doc.ID;
                    // Example: other types with IDs 1 and 5 hide 1 and 5 from 0..998, while the
                    // selected type's own ID stays available.
                    m_ExternalIdentDocTypeIDs.GenericFilter = id => !otherDocsIds.Contains(id);
                }
                return this.m_ExternalIdentDocTypeIDs;
            }
        }



        public RExternalIdentDocTypeReferenceList ReferenceList
        {
            get
            {
                if (this.m_ReferenceList == null)
                {
                    // Taken once from the static ExternalIdentDocTypeReferenceList property and
                    // kept; Find, Add, the view and Save all work on this instance.
                    this.m_ReferenceList = RExternalIdentDocTypeReferenceList.ExternalIdentDocTypeReferenceList;
                }
                return m_ReferenceList;
            }
        }

        public RListCollectionView<RExternalIdentDocTypeReference> ReferenceListView
        {
            get
            {
                if (this.m_ReferenceListView == null)
                {
                    this.m_ReferenceListView = new RListCollectionView<RExternalIdentDocTypeReference>(this.ReferenceList);
                    // Deletion is a flag, not a removal, so this filter is what hides deleted
                    // references from the list.
                    this.m_ReferenceListView.GenericFilter = (reference => !reference.Deleted);
                }
                return m_ReferenceListView;
            }
        }


        public IExternalIdentDocTypeReference SelectedReference
        {
            get
            {
                return m_SelectedReference;
            }
            set
            {
                // No equality check: every assignment notifies, and the document-type grid rebinds
                // to the new reference's collection.
                m_SelectedReference = value;
                RaisePropertyChanged(() => this.SelectedExternalClientIdentDocType);
                RaisePropertyChanged(() => this.SelectedReference);
                RaisePropertyChanged(() => this.ExternalClientIdentDocTypes);
            }
        }


        /// <summary>
        /// The reference can be switched only while the activity has not fixed one.
        /// </summary>
        public bool IsExternalReferenceDictionaryEnabled
        {
            get
            {
                return this.IsEnabled && !this.PhaseActivity.IsExternalReferenceSet;
            }
        }

        public IExternalClientIdentDocType SelectedExternalClientIdentDocType
        {
            get
            {
                return m_SelectedExternalClientIdentDocType;
            }
            set
            {
                // Raising ExternalIdentDocTypeIDs makes the picker rebuild its filter with the new
                // type excluded from the "other" set.
                m_SelectedExternalClientIdentDocType = value;
                RaisePropertyChanged(() => this.SelectedExternalClientIdentDocType);
                RaisePropertyChanged(() => this.IsEnabledSelectedExternalClientIdentDocType);
                RaisePropertyChanged(() => this.ExternalIdentDocTypeIDs);
            }
        }

        /// <summary>
        /// Same condition as IsExternalReferenceDictionaryEnabled: add and delete of references
        /// show only when no reference is fixed by the activity.
        /// </summary>
        public bool EditReferenceListButtonsVisible
        {
            get
            {
                return this.IsEnabled && !this.PhaseActivity.IsExternalReferenceSet;
            }
        }

        public bool IsNewReferencePopupOpen
        {
            get
            {
                return this.m_IsNewReferencePopupOpen;
            }
            set
            {
                this.m_IsNewReferencePopupOpen = value;
                this.RaisePropertyChanged(() => this.IsNewReferencePopupOpen);
            }
        }

        public string NewReferenceSystemName
        {
            get
            {
                return m_sNewReferenceSystemName;
            }
            // No change notification is raised; the setter only re-validates both popup fields so
            // the apply button's state follows the input.
            set
            {
                this.m_sNewReferenceSystemName = value;
                this.CheckNewReferenceProperties();
            }
        }

        public string NewReferenceDescription
        {
            get
            {
                return m_sNewReferenceDescription;
            }
            set
            {
                this.m_sNewReferenceDescription = value;
                this.CheckNewReferenceProperties();
            }
        }

        public bool IsNewReferenceStandard
        {
            get
            {
                return m_bIsNewReferenceStandard;
            }
            set
            {
                // Also notifies the prefix, since the prefix shown beside the name box depends on
                // this flag.
                m_bIsNewReferenceStandard = value;
                this.RaisePropertyChanged(() => IsNewReferenceStandard);
                RaisePropertyChanged(() => NewReferenceSystemNemePrefix);
            }
        }

        /// <summary>
        /// Example: system name "PASS" is saved as "EXTDOC_PASS", or as "EXTDOC_STD_PASS" when
        /// standard, and a fixed reference named with the standard prefix later becomes
        /// developer-only through IsEnabled.
        /// </summary>
        public string NewReferenceSystemNemePrefix
        {
            get
            {
                return !IsNewReferenceStandard ? "EXTDOC_" : "EXTDOC_STD_";
            }
        }

        /// <summary>
        /// Only developers may create standard references.
        /// </summary>
        public bool IsNewReferenceStandardEnabled
        {
            get
            {
                return this.IsEnabled && this.IsDeveloper;
            }
        }
        #endregion

        #region commands

        /// <summary>
        /// Each command below is built once on first read and wraps a private Execute and
        /// CanExecute pair.
        /// </summary>
        private ICommand m_AddReferenceCommand;
        public ICommand AddReferenceCommand
        {
            get
            {
                if (this.m_AddReferenceCommand == null)
                {
                    this.m_AddReferenceCommand = new RDelegateCommand(() => this.AddReferenceCommandExecute(), () => this.AddReferenceCommandCanExecute());
                }
                return m_AddReferenceCommand;
            }
        }

        /// <summary>
        /// Validation runs on opening so empty fields are flagged at once and apply stays disabled
        /// until both are filled.
        /// </summary>
        private void AddReferenceCommandExecute()
        {
            this.IsNewReferencePopupOpen = true;
            CheckNewReferenceProperties();
        }

        private bool AddReferenceCommandCanExecute()
        {
            return this.IsEnabled;
        }

        private ICommand m_ApplyAddReferenceCommand;
        public ICommand ApplyAddReferenceCommand
        {
            get
            {
                if (this.m_ApplyAddReferenceCommand == null)
                {
                    this.m_ApplyAddReferenceCommand = new RDelegateCommand(() => this.ApplyAddReferenceCommandExecute(), () => this.ApplyAddReferenceCommandCanExecute());
                }
                return m_ApplyAddReferenceCommand;
            }
        }

        private void ApplyAddReferenceCommandExecute()
        {
            // The stored system name is the prefix plus the typed name; the reference is only
            // added to ReferenceList here and is written to storage only by a later OK.
            var newReference = RExternalIdentDocTypeReferenceList.CreateNewReference(string.Format("{0}{1}", this.NewReferenceSystemNemePrefix, this.NewReferenceSystemName), this.NewReferenceDescription);
            this.ReferenceList.Add(newReference);
            // Writes the fields directly, so no validation runs now; the next opening via
            // AddReferenceCommandExecute re-validates and flags the emptied fields.
            this.m_sNewReferenceSystemName = string.Empty;
            this.m_sNewReferenceDescription = string.Empty;
            this.IsNewReferencePopupOpen = false;
        }

        /// <summary>
        /// Enabled only when the IDataErrorInfo indexer reports no text for either popup field, the
        /// keys CheckNewReferenceProperties adds and removes errors under.
        /// </summary>
        private bool ApplyAddReferenceCommandCanExecute()
        {
            var errorInfoMe = this as IDataErrorInfo;
            return String.IsNullOrWhiteSpace(errorInfoMe["NewReferenceSystemName"]) && String.IsNullOrWhiteSpace(errorInfoMe["NewReferenceDescription"]);
        }

        private ICommand m_CancelAddReferenceCommand;
        public ICommand CancelAddReferenceCommand
        {
            get
            {
                if (this.m_CancelAddReferenceCommand == null)
                {
                    this.m_CancelAddReferenceCommand = new RDelegateCommand(() => this.CancelAddReferenceCommandExecute(), () => this.CancelAddReferenceCommandCanExecute());
                }
                return m_CancelAddReferenceCommand;
            }
        }

        /// <summary>
        /// Closes the popup but keeps whatever was typed for the next opening.
        /// </summary>
        void CancelAddReferenceCommandExecute()
        {
            this.IsNewReferencePopupOpen = false;
        }

        bool CancelAddReferenceCommandCanExecute()
        {
            return true;
        }

        private ICommand m_DeleteReferenceCommand;
        public ICommand DeleteReferenceCommand
        {
            get
            {
                if (this.m_DeleteReferenceCommand == null)
                {
                    this.m_DeleteReferenceCommand = new RDelegateCommand(() => this.DeleteReferenceCommandExecute(), () => this.DeleteReferenceCommandCanExecute());
                }
                return m_DeleteReferenceCommand;
            }
        }


        /// <summary>
        /// Marks the reference deleted, then refreshes the view so the filter hides it; the
        /// reference stays in ReferenceList, so Save and OnValidate still receive it.
        /// </summary>
        private void DeleteReferenceCommandExecute()
        {
            if (this.SelectedReference != null)
            {
                this.SelectedReference.Deleted = true;
                this.ReferenceListView.Refresh();

                this.RaisePropertyChanged(() => ReferenceListView);
                this.RaisePropertyChanged(() => ExternalClientIdentDocTypes);
            }
        }

        private bool DeleteReferenceCommandCanExecute()
        {
            return this.IsEnabled && this.SelectedReference != null;
        }

        /// <summary>
        /// Adds to whichever collection ExternalClientIdentDocTypes returns: the selected
        /// reference's collection, or the local fallback when none is selected.
        /// </summary>
        private void AddIdentDocTypeCommandExecute()
        {
            this.ExternalClientIdentDocTypes.AddNewIdentDocType();
        }

        private bool AddIdentDocTypeCommandCanExecute()
        {
            return this.IsEnabled;
        }

        private ICommand m_AddIdentDocTypeCommand;
        public ICommand AddIdentDocTypeCommand
        {
            get
            {
                if (this.m_AddIdentDocTypeCommand == null)
                {
                    this.m_AddIdentDocTypeCommand = new RDelegateCommand(() => this.AddIdentDocTypeCommandExecute(), () => this.AddIdentDocTypeCommandCanExecute());
                }
                return m_AddIdentDocTypeCommand;
            }
        }

        /// <summary>
        /// Removes from the same collection the grid is bound to, as chosen by
        /// ExternalClientIdentDocTypes.
        /// </summary>
        private void DeleteIdentDocTypeCommandExecute()
        {
            this.ExternalClientIdentDocTypes.Remove(this.SelectedExternalClientIdentDocType);

        }

        private bool DeleteIdentDocTypeCommandCanExecute()
        {
            return this.IsEnabled && this.SelectedExternalClientIdentDocType != null;
        }

        private ICommand m_DeleteIdentDocTypeCommand;
        public ICommand DeleteIdentDocTypeCommand
        {
            get
            {
                if (this.m_DeleteIdentDocTypeCommand == null)
                {
                    this.m_DeleteIdentDocTypeCommand = new RDelegateCommand(() => this.DeleteIdentDocTypeCommandExecute(), () => this.DeleteIdentDocTypeCommandCanExecute());
                }
                return m_DeleteIdentDocTypeCommand;
            }
        }

        private ICommand m_ChangeCorrespondingClientIdentDocTypesCommand;
        public ICommand ChangeCorrespondingClientIdentDocTypesCommand
        {
            get
            {
                if (this.m_ChangeCorrespondingClientIdentDocTypesCommand == null)
                {
                    this.m_ChangeCorrespondingClientIdentDocTypesCommand = new RDelegateCommand(() => this.ChangeCorrespondingClientIdentDocTypesCommandExecute(), () => this.ChangeCorrespondingClientIdentDocTypesCommandCanExecute());
                }
                return m_ChangeCorrespondingClientIdentDocTypesCommand;
            }
        }

        /// <summary>
        /// Hands the child activity the current read-only state, reference and document type, then
        /// starts it modally under this activity; its end arrives in OnChildModalActivityTerminate.
        /// </summary>
        private void ChangeCorrespondingClientIdentDocTypesCommandExecute()
        {
            IActivityParameters parameters = new ActivityParameters();
            this.CorrespondingIdentDocTypesActivity.IsReadOnly = this.IsReadOnly;
            this.CorrespondingIdentDocTypesActivity.ExternalIdentDocTypeReference = this.SelectedReference;
            this.CorrespondingIdentDocTypesActivity.SelectedExternalClientIdentDocType = this.SelectedExternalClientIdentDocType;
            this.CorrespondingIdentDocTypesActivity.Start(parameters, this.Activity as IVisualActivity, "Ожидание завершения редактирования сопоставленных стандартных документов");
        }

        /// <summary>
        /// Unlike the other commands this one ignores IsEnabled, so a locked screen can still open
        /// the child, which then gets IsReadOnly set.
        /// </summary>
        private bool ChangeCorrespondingClientIdentDocTypesCommandCanExecute()
        {
            return (this.SelectedExternalClientIdentDocType != null);
        }


        #endregion

        #region methods

        /// <summary>
        /// Drops the popup's field errors before saving, so errors from an unfinished add are not
        /// carried into the save.
        /// </summary>
        protected override void OnOkCommand()
        {
            base.RemoveError("NewReferenceSystemName");
            base.RemoveError("NewReferenceDescription");

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Locks the pooled provider object for the whole save and retry sequence; the
                // using block disposes it afterwards.
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(this.ScriptState);
                        this.Save(provider);
                        provider.Commit();
                        base.OnOkCommand();
                    }
                    catch (RGeneralException ex)
                    {
                        // The first failure is always rolled back before the errors are shown, so
                        // a retry starts in a clean transaction.
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }

                        // When the user accepts the reported errors, the save is run once more
                        // from the start.
                        bool isErrorsAccepted = base.ShowErrors(ex.ErrorCollection);
                        if (isErrorsAccepted)
                        {
                            try
                            {
                                provider.BeginTransaction(this.ScriptState);
                                this.Save(provider);
                                provider.Commit();
                                base.OnOkCommand();
                            }
                            catch (RGeneralException exi)
                            {
                                // On retry, an exception that carries only non-error entries does
                                // not block: the still-active transaction is committed and the
                                // screen completes as on success.
                                if (exi.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
                                {
                                    if (provider.IsTransactionActive)
                                    {
                                        provider.Rollback();
                                    }
                                    base.ScriptState.ErrorCollection.Add(exi);
                                    base.ShowErrors(exi.ErrorCollection);
                                }
                                else
                                {
                                    if (provider.IsTransactionActive)
                                    {
                                        provider.Commit();
                                        base.OnOkCommand();
                                    }
                                }
                            }
                            catch (Exception exi)
                            {
                                if (provider.IsTransactionActive)
                                {
                                    provider.Rollback();
                                }
                                base.ScriptState.ErrorCollection.Add(exi);
                                base.ShowErrors(exi);
                            }
                        }
                    }
                    catch (Exception exn)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        this.ScriptState.ErrorCollection.Add(exn);
                        base.ShowErrors(exn);
                    }
                }
            }
        }

        protected override bool OnCanOkCommand()
        {
            // A locked screen can never confirm, so nothing is saved from it.
            return base.OnCanOkCommand() && this.IsEnabled;
        }

        protected override void OnCloseCommand()
        {
            // Clears earlier errors and records USER_CANCEL so the caller sees a cancellation
            // rather than a stale failure.
            this.ScriptState.ErrorCollection.Clear();
            this.ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
            base.OnCloseCommand();
        }

        /// <summary>
        /// Checks every document type of every reference in ReferenceList, not only the selected
        /// one and regardless of the Deleted flag.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();

            foreach (RExternalIdentDocTypeReference reference in this.ReferenceList)
            {
                foreach (IExternalClientIdentDocType docType in reference.ExternalClientIdentDocTypeCollection)
                {
                    // Adds one error per failing type, so two types with no matched documents
                    // produce two identical entries.
                    if (!docType.CorrespondingClientIdentDocTypes.Any())
                    {
                        base.ErrorCollection.Add(new RError("TEXT", "Не сопоставлены документы"));
                    }

                    if (String.IsNullOrWhiteSpace(docType.Name))
                    {
                        base.ErrorCollection.Add(new RError("TEXT", "Не указано наименование"));
                    }
                }
            }
        }


        /// <summary>
        /// Called from both popup setters and on popup open; it re-checks both fields each time, so
        /// the error set always matches the current text of each.
        /// </summary>
        private void CheckNewReferenceProperties()
        {
            if (string.IsNullOrWhiteSpace(this.NewReferenceSystemName))
            {
                base.AddError("NewReferenceSystemName", "Системное имя должно быть задано");
            }
            else
            {
                base.RemoveError("NewReferenceSystemName");
            }

            if (String.IsNullOrWhiteSpace(this.NewReferenceDescription))
            {
                base.AddError("NewReferenceDescription", "Описание должно быть задано");
            }
            else
            {
                base.RemoveError("NewReferenceDescription");
            }

        }

        /// <summary>
        /// Clears the cache first so the next command creates a new child; the grid is re-notified
        /// only when the child reports Success.
        /// </summary>
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            if (activity is CorrespondingIdentDocTypesActivity)
            {
                this.m_CorrespondingIdentDocTypesActivity = null;
                if (activity.Result.Status == ActivityResultStatus.Success)
                {
                    this.RaisePropertyChanged(() => ExternalClientIdentDocTypes);
                }
            }

            base.OnChildModalActivityTerminate(activity);
        }

        /// <summary>
        /// The whole reference list is saved in a single call within the caller's transaction.
        /// </summary>
        private void Save(IRSaveProvider provider)
        {
            this.ReferenceList.Save(provider);
        }
        #endregion
    }
}    
