/*
 * Edits one accounting schema of a typical operation document (either its balance schema or its
 * off-balance schema) inside a dialog. The constructors pick the schema and the edit mode.
 * Selection properties track the row each panel shows, and CanExecute/Execute command pairs add,
 * clone, flag as deleted or reorder items in the schema's child collections, so edits land
 * directly in that schema object. Expression checks and the wire search save the schema through a
 * separate provider inside a RequiresNew transaction and roll it back afterwards. Most lookup
 * lists are fetched again on every read, while DopInfoTypes and ExchangeRatesCollection are loaded
 * once and kept, guarded by SyncObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Data;
using System.Data.Common;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp;
using RTypicalOperationDocument = QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp.RTypicalOperationDocument;
using QUARATOR.TypeManager.Business;
using QUARATOR.View.Core;
using QUARATOR.Unity.Core;
using QUARATOR.AddInfo;
using QUARATOR.ViewModel.Core;
using QUARATOR.Financial.TaxAccounting;
using QUARATOR.Financial.OperationDocuments;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.Financial.DALDAVEL.TypicalOperationDocument
{
    /// <summary>
    /// Edit state comes from the base class through EditMode, IsCanEditObject, IsEditObject and
    /// IsNewObject. Most commands here are enabled through IsCanEditObject. The wire commands
    /// instead test IsNewObject || IsEditObject directly, and the search and test commands do not
    /// look at the mode at all.
    /// </summary>
    internal class FinancialAccountingSxemaEditorViewModel : RBaseEditablePhaseViewModel
    {
        #region Constructors/Destructor

        /// <summary>
        /// Loads the document by ID. A zero or negative ID throws InvalidOperationException before
        /// any state is set. Outside debug runs, a request to edit or create is downgraded to
        /// ViewObject when the loaded document has IsStandard set, so standard documents open
        /// read-only. With REnvironment.Current.IsDebug true, the requested mode is kept as given.
        /// </summary>
        public FinancialAccountingSxemaEditorViewModel(IActivity activity, decimal typicalDocumentID, bool isBalance, ViewModelEditMode mode)
            : base(activity)
        {
            // OnOkCommand acts only when UseStandardUserConfirmFramework is true, so OK does
            // nothing unless this flag is set here.
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
            RTypicalOperationDocument typicalOperationDocument = null;
            if (typicalDocumentID > 0)
            {
                typicalOperationDocument = new RTypicalOperationDocument(typicalDocumentID, ObjectUsingMode.None);
            }
            else
            {
                throw new System.InvalidOperationException();
            }

            // дефолтное открытие на просмотр, в разработке разрешим редактирование
            if (!REnvironment.Current.IsDebug)
            {
                if (mode == ViewModelEditMode.EditObject || mode == ViewModelEditMode.NewObject)
                {
                    if (typicalOperationDocument.IsStandard)
                    {
                        mode = ViewModelEditMode.ViewObject;
                    }
                }
            }

            // The mode has to be final before it is stored, because every CanExecute check and
            // VirtOnSave read it from EditMode.
            this.EditMode = mode;

            // isBalance chooses which of the document's two schemas is edited. From here on,
            // IsBalance is read back from the chosen schema rather than from this argument.
            this.FinancialAccountingSxema = (isBalance ?
                typicalOperationDocument.FinancialAccountingSxema :
                typicalOperationDocument.OutOfBalanceFinancialAccountingSxema
            );

            // The off-balance schema gets a bracketed prefix before the document name. For the
            // balance schema an empty string is inserted, so the title is just the fixed caption
            // followed by the name.
            this.Title = string.Format("Схема разложения: {0}{1}",
                isBalance ? string.Empty : @"[внебаланс] ",
                typicalOperationDocument.Name
                );
        }

        /// <summary>
        /// Takes a document that is already loaded and keeps the requested mode unchanged. Unlike
        /// the ID constructor, it does not downgrade standard documents to view mode and does not
        /// set Title.
        /// </summary>
        public FinancialAccountingSxemaEditorViewModel(IActivity activity, RTypicalOperationDocument typicalOperationDocument,
            bool isBalance, ViewModelEditMode mode)
            : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
            this.EditMode = mode;

            this.FinancialAccountingSxema = (isBalance ?
                typicalOperationDocument.FinancialAccountingSxema :
                typicalOperationDocument.OutOfBalanceFinancialAccountingSxema);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Only the constructors assign this through the private setter. OnClose clears the backing
        /// field directly, so after closing this returns null.
        /// </summary>
        public RFinancialAccountingSxema FinancialAccountingSxema
        {
            get
            {
                return this.m_FinancialAccountingSxema;
            }
            private set
            {
                this.SetFinancialAccountingSxema(value);
            }
        }

        /// <summary>
        /// Holds the node selection. Like the other selection setters here, it raises a change
        /// notification on every assignment, even when the same value is assigned again.
        /// </summary>
        public RBaseConditionTreeNode SelectedNode
        {
            get
            {
                return this.m_SelectedNode;
            }
            set
            {
                this.m_SelectedNode = value;
                RaisePropertyChanged(() => this.SelectedNode);
            }

        }

        #region AddAccountDefinitionMethodCommand

        /// <summary>
        /// The command is created on first read and then reused, so bindings keep the same instance
        /// and its Text caption. All command properties below follow this pattern, and
        /// ValidateCommands only refreshes instances that already exist.
        /// </summary>
        public ICommand AddAccountDefinitionMethodCommand
        {
            get
            {
                if (this.m_AddAccountDefinitionMethodCommand == null)
                {
                    this.m_AddAccountDefinitionMethodCommand = new RDelegateCommand(
                        this.ExecuteAddAccountDefinitionMethodCommand,
                        this.CanExecuteAddAccountDefinitionMethodCommand);
                    this.m_AddAccountDefinitionMethodCommand.Text = "Добавить условие";
                }

                return this.m_AddAccountDefinitionMethodCommand;
            }
        }

        private bool CanExecuteAddAccountDefinitionMethodCommand(object param)
        {
            if (param == null)
            {
                param = this.SelectedNode;
            }

            // Enabled only in an editable mode and only while an account is selected, because the
            // new method is added to SelectedAccount.
            bool canExecute = (
                this.IsCanEditObject &&
                this.SelectedAccount != null
                );

            return canExecute;
        }

        private void ExecuteAddAccountDefinitionMethodCommand(object param)
        {
            if (param == null)
            {
                param = this.SelectedNode;
            }

            if (this.CanExecuteAddAccountDefinitionMethodCommand(param))
            {
                // AddMethod returns the method it created. That method becomes the selection, so
                // the delete command and the detail panel act on it at once.
                this.SelectedAccountDefinitionMethod = this.SelectedAccount.AddMethod();
            }
        }

        #endregion

        #region DeleteAccountDefinitionMethodCommand

        /// <summary>
        /// The SelectedAccount setter resets this to null, so a method from the previously selected
        /// account never stays selected.
        /// </summary>
        public RAccountDefinitionMethod SelectedAccountDefinitionMethod
        {
            get
            {
                return this._selectedAccountDefinitionMethod;
            }
            set
            {
                this._selectedAccountDefinitionMethod = value;
                RaisePropertyChanged(() => this.SelectedAccountDefinitionMethod);
            }
        }

        public ICommand DeleteAccountDefinitionMethodCommand
        {
            get
            {
                if (this.m_DeleteAccountDefinitionMethodCommand == null)
                {
                    this.m_DeleteAccountDefinitionMethodCommand = new RDelegateCommand(
                        this.ExecuteDeleteAccountDefinitionMethodCommand,
                        this.CanExecuteDeleteAccountDefinitionMethodCommand);
                    this.m_DeleteAccountDefinitionMethodCommand.Text = "Удалить условие";
                }

                return this.m_DeleteAccountDefinitionMethodCommand;
            }
        }

        private bool CanExecuteDeleteAccountDefinitionMethodCommand(object param)
        {

            if (param == null)
            {
                param = this.SelectedNode;
            }

            // Deleting needs both a selected account and a selected method, because the method is
            // removed from that account's collection.
            bool canExecute = (
                this.IsCanEditObject &&
                this.SelectedAccount != null &&
                this.SelectedAccountDefinitionMethod != null
                );

            return canExecute;
        }

        private void ExecuteDeleteAccountDefinitionMethodCommand(object param)
        {
            if (param == null)
            {
                param = this.SelectedNode;
            }

            if (this.CanExecuteDeleteAccountDefinitionMethodCommand(param))
            {
                // Most deletes in this class set a Deleted flag. This one instead removes the
                // method from the account's AccountDefinitionMethodCollection outright.
                this.SelectedAccount.AccountDefinitionMethodCollection.Remove(this.SelectedAccountDefinitionMethod);
            }
        }

        #endregion
        #endregion

        #region Methods

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        /// <summary>
        /// Read from the schema on every access, so it always matches whichever of the document's
        /// two schemas the constructor picked.
        /// </summary>
        public bool IsBalance
        {
            get
            {
                return FinancialAccountingSxema.IsBalance;
            }
        }

        /// <summary>
        /// The user is asked only in edit or new mode and only when the schema reports NeedToSave.
        /// Yes saves through the base OK handling and then closes. No closes without saving. Cancel
        /// leaves the dialog open, because neither branch below runs.
        /// </summary>
        protected override void OnCloseCommand()
        {
            // No is the default, so in view mode, or when nothing changed, the dialog closes at
            // once without a prompt.
            MessageBoxServiceResult res = MessageBoxServiceResult.No;
            if (this.IsEditObject || this.IsNewObject)
            {
                if (this.FinancialAccountingSxema.NeedToSave)
                {
                    var ms = ServiceLocator.Instance.Resolve<IMessageBoxService>();

                    res = ms.Show(@"Схема разложения изменилась. Сохранить изменения?", "Внимание",
                        MessageBoxServiceButton.YesNoCancel, MessageBoxServiceImage.Question);

                    if (res == MessageBoxServiceResult.Yes)
                    {
                        // Calls base.OnOkCommand directly, which bypasses the OnOkCommand override
                        // in this class and its confirm-framework check.
                        base.OnOkCommand();
                    }
                }
            }

            if ((res == MessageBoxServiceResult.No) ||
                (res == MessageBoxServiceResult.Yes))
            {
                // Errors are cleared just before the base close, so messages gathered while
                // editing go away with the dialog.
                this.ErrorCollection.Clear();
                base.OnCloseCommand();
            }
        }

        /// <summary>
        /// While a wire search holds m_TempProvider, the dialog reports that it cannot close.
        /// Closing becomes possible again once ReleaseTempProvider has set the field back to null.
        /// </summary>
        protected override bool OnCanCloseCommand()
        {
            bool can = base.OnCanCloseCommand();

            if (this.m_TempProvider == null)
            {
                return can;
            }

            return false;
        }

        /// <summary>
        /// OK is enabled when the schema has unsaved changes. In view mode it is always enabled, as
        /// long as the base allows it. As a side effect, the close button's caption switches
        /// between a cancel label while changes exist and a close label otherwise, each time this
        /// check runs.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            bool can = (
                this.FinancialAccountingSxema != null && this.FinancialAccountingSxema.NeedToSave
                );

            if (this.FinancialAccountingSxema != null)
            {
                RDelegateCommand closeCommand = this.CloseCommand as RDelegateCommand;
                if (can)
                {
                    closeCommand.Text = @"Отмена";
                }
                else
                {
                    closeCommand.Text = @"Закрыть";
                }
            }

            return base.OnCanOkCommand() && (can || EditMode == ViewModelEditMode.ViewObject);
        }

        /// <summary>
        /// When the flag is off, this does nothing, because the base OnOkCommand is not called
        /// here.
        /// </summary>
        protected override void OnOkCommand()
        {
            if (base.UseStandardUserConfirmFramework)
            {
                base.InternalStandardUserConfirmFramework(null);
            }
        }

        /// <summary>
        /// The schema is written only in EditObject mode. For example, with NewObject the condition
        /// is false, so only base.VirtOnSave runs; ViewObject is skipped the same way.
        /// </summary>
        protected override void VirtOnSave(
            IRSaveProvider provider,
            object okCommandParam)
        {
            if (this.EditMode != ViewModelEditMode.ViewObject &&
                this.EditMode != ViewModelEditMode.NewObject)
            {
                FinancialAccountingSxema.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }

        /// <summary>
        /// The property setter stores the schema only through this method, and no change
        /// notification is raised.
        /// </summary>
        private void SetFinancialAccountingSxema(RFinancialAccountingSxema financialAccountingSxema)
        {
            this.m_FinancialAccountingSxema = financialAccountingSxema;
        }

        /// <summary>
        /// The schema reference is dropped before the base close runs. Getters that read
        /// FinancialAccountingSxema after this point get null.
        /// </summary>
        protected override void OnClose()
        {
            this.m_FinancialAccountingSxema = null;

            base.OnClose();
        }
        #endregion


        #region Fields


        private RFinancialAccountingSxema m_FinancialAccountingSxema;
        #endregion

        #region AssignmentTemplateCommand

        /// <summary>
        /// Changing the template clears CompiledTemplate, so compiled text produced for the
        /// previous template is not shown next to the new one.
        /// </summary>
        public IAssignmentTemplate SelectedAssignmentTemplate
        {
            get
            {
                return this.m_SelectedAssignmentTemplate;
            }
            set
            {
                this.m_SelectedAssignmentTemplate = value;
                RaisePropertyChanged(() => this.SelectedAssignmentTemplate);
                this.CompiledTemplate = string.Empty;
            }
        }

        /// <summary>
        /// The selected method is reset before the account change is announced. Listeners to
        /// SelectedAccount therefore already see no selected method.
        /// </summary>
        public RAccountDefinition SelectedAccount
        {
            get
            {
                return this.m_SelectedAccount;
            }
            set
            {
                this.m_SelectedAccount = value;
                this.SelectedAccountDefinitionMethod = null;
                RaisePropertyChanged(() => this.SelectedAccount);
            }
        }

        public RFinSummOld SelectedSumma
        {
            get
            {
                return this.m_SelectedSumma;
            }
            set
            {
                this.m_SelectedSumma = value;
                RaisePropertyChanged(() => this.SelectedSumma);
            }
        }

        public ICommand AddAssignmentTemplateCommand
        {
            get
            {
                if (this.m_AddAssignmentTemplateCommand == null)
                {
                    this.m_AddAssignmentTemplateCommand = new RDelegateCommand(
                        this.ExecuteAddAssignmentTemplateCommand,
                        this.CanExecuteAddAssignmentTemplateCommand);
                    this.m_AddAssignmentTemplateCommand.Text = "Новый";
                }

                return this.m_AddAssignmentTemplateCommand;
            }
        }

        /// <summary>
        /// Creating a template needs only an editable mode; no selection is required.
        /// </summary>
        private bool CanExecuteAddAssignmentTemplateCommand(object param)
        {
            return this.IsCanEditObject;
        }

        private void ExecuteAddAssignmentTemplateCommand(object param)
        {
            if (this.CanExecuteAddAssignmentTemplateCommand(param))
            {
                // The new template is marked New and IsDefault. Selecting it also clears
                // CompiledTemplate through the SelectedAssignmentTemplate setter.
                RAssignmentTemplate assignmentTemplate = new RAssignmentTemplate();
                assignmentTemplate.New = true;
                assignmentTemplate.IsDefault = true;

                this.SelectedAssignmentTemplate = assignmentTemplate;
            }
        }

        public ICommand DeleteAssignmentTemplateCommand
        {
            get
            {
                if (this.m_DeleteAssignmentTemplateCommand == null)
                {
                    this.m_DeleteAssignmentTemplateCommand = new RDelegateCommand(
                        this.ExecuteDeleteAssignmentTemplateCommand,
                        this.CanExecuteDeleteAssignmentTemplateCommand);
                    this.m_DeleteAssignmentTemplateCommand.Text = "Удалить";
                }

                return this.m_DeleteAssignmentTemplateCommand;
            }
        }

        private bool CanExecuteDeleteAssignmentTemplateCommand(object param)
        {
            // The template to delete comes from the command parameter passed by the view, not from
            // SelectedAssignmentTemplate.
            bool canExecute = ((this.IsCanEditObject) &&
                (param is IAssignmentTemplate));


            return canExecute;
        }

        private void ExecuteDeleteAssignmentTemplateCommand(object param)
        {
            if (this.CanExecuteDeleteAssignmentTemplateCommand(param))
            {
                IAssignmentTemplate accDef = param as IAssignmentTemplate;
                // The template is only flagged as deleted and stays in its collection; the
                // selection is then cleared.
                accDef.Deleted = true;
                this.SelectedAssignmentTemplate = null;
            }
        }
        #endregion

        #region Columns
        /// <summary>
        /// Besides the base refresh, this re-evaluates CanExecute for four commands. A command
        /// whose property has never been read is still null and is skipped, so nothing is created
        /// here.
        /// </summary>
        protected override void ValidateCommands()
        {
            base.ValidateCommands();

            if (this.m_AddAccountAsCopyCommand != null)
            {
                this.m_AddAccountAsCopyCommand.RaiseCanExecuteChanged();
            }

            if (this.m_AddSummaAsCopyCommand != null)
            {
                this.m_AddSummaAsCopyCommand.RaiseCanExecuteChanged();
            }

            if (this.m_AddAssignmentTemplateCommand != null)
            {
                this.m_AddAssignmentTemplateCommand.RaiseCanExecuteChanged();
            }

            if (this.m_DeleteAssignmentTemplateCommand != null)
            {
                this.m_DeleteAssignmentTemplateCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        /// <summary>
        /// Backing fields for the node, account, summa and assignment-template selections.
        /// </summary>
        private RBaseConditionTreeNode m_SelectedNode;
        private RAccountDefinition m_SelectedAccount;
        private RFinSummOld m_SelectedSumma;
        private IAssignmentTemplate m_SelectedAssignmentTemplate;
        #region AnalyticalSigns


        /// <summary>
        /// Derives the DopInfo type from the new sign: MBST for a DopInfo sign, 0 for anything
        /// else, which makes AddInfoBaseRecordList null. Both saved signs are cleared, so switching
        /// the evaluation method back can only restore data within one selection. Notifications are
        /// skipped while m_DontRaiseEvents is set.
        /// </summary>
        public RTypicalAnalyticalSign SelectedUserAnalyticalSign
        {
            get
            {
                return this.m_SelectedTypicalUserAnalyticalSign;
            }
            set
            {
                this.m_SelectedTypicalUserAnalyticalSign = value;
                RTypicalAnalyticalSignAsDopInfo ssign = value as RTypicalAnalyticalSignAsDopInfo;
                if (ssign != null)
                {
                    // The backing field is written directly instead of the DopInfoTypeID setter.
                    // That setter would set AddInfoBaseRecord to null and wipe the AddInfoBase of
                    // the sign being selected.
                    this.m_AnalyticalSignDopInfoType = ssign.MBST;
                }
                else
                {
                    this.m_AnalyticalSignDopInfoType = 0;
                }
                this.m_SavedTypicalUserAnalyticalSignAsDopInfo = null;
                this.m_SavedTypicalUserAnalyticalSignAsExpression = null;
                // The flag is true only while UserAnalyticalSignEvaluationMethod swaps signs in
                // the collection. Any selection change raised by that swap therefore sends no
                // notifications.
                if (!this.m_DontRaiseEvents)
                {
                    RaisePropertyChanged(() => this.IsUserAnalyticalSignEvaluationMethodExpression);
                    this.RaisePropertyChanged(() => this.SelectedUserAnalyticalSign);
                    this.RaisePropertyChanged(() => this.UserAnalyticalSignEvaluationMethod);
                    this.RaisePropertyChanged(() => this.DopInfoTypeID);
                    this.RaisePropertyChanged(() => this.AddInfoBaseRecord);
                    this.RaisePropertyChanged(() => this.AddInfoBaseRecordList);
                }
            }

        }

        #region SelectedCardDetailTemplate

        public RCardDetailTemplate SelectedCardDetailTemplate
        {
            get
            {
                return this.m_SelectedCardDetailTemplate;
            }
            set
            {
                this.m_SelectedCardDetailTemplate = value;
                RaisePropertyChanged(() => this.SelectedCardDetailTemplate);
            }
        }


        #endregion

        #region DopInfoTypes

        /// <summary>
        /// Maps each evaluation method to its display text for the method selector bound to
        /// UserAnalyticalSignEvaluationMethod.
        /// </summary>
        public IDictionary<RAnalyticalSignEvaluationMethod, string> UserAnalyticalSignEvaluationMethods
        {
            get
            {
                return EnumUtility.GetDictionary<RAnalyticalSignEvaluationMethod>();
            }
        }

        #endregion

        #region SummaCurrencyCalculationMethods

        public IDictionary<RSummCurrencyCalculationMethod, string> SummaCurrencyCalculationMethods
        {
            get
            {
                return EnumUtility.GetDictionary<RSummCurrencyCalculationMethod>();
            }
        }

        #endregion

        #region SummaCalculationMethods

        /// <summary>
        /// ProcCalculationMethod is removed from the choices, so it cannot be picked in this
        /// editor.
        /// </summary>
        public IDictionary<RSummCalculationMethod, string> SummaCalculationMethods
        {
            get
            {
                IDictionary<RSummCalculationMethod, string> dictionary =
                        EnumUtility.GetDictionary<RSummCalculationMethod>();
                dictionary.Remove(RSummCalculationMethod.ProcCalculationMethod);

                return dictionary;
            }
        }

        #endregion

        #region SummaVisibilityMethods

        public IDictionary<RShowSummMethod, string> SummaVisibilityMethods
        {
            get
            {
                IDictionary<RShowSummMethod, string> dictionary =
                        EnumUtility.GetDictionary<RShowSummMethod>();

                return dictionary;
            }
        }

        #endregion


        #region DataTypes

        public IDictionary<CydaLixType, string> DataTypes
        {
            get
            {
                // A separate result dictionary is filled, so the dictionary returned by
                // EnumUtility is left unchanged.
                Dictionary<CydaLixType, string> result = new Dictionary<CydaLixType, string>();

                IDictionary<CydaLixType, string> dictionary =
                    EnumUtility.GetDictionary<CydaLixType>();

                foreach (KeyValuePair<CydaLixType, string> kvp in dictionary)
                {
                    // Only String and Date are offered as data types.
                    if (kvp.Key == CydaLixType.String ||
                        kvp.Key == CydaLixType.Date)
                    {
                        result.Add(kvp.Key, kvp.Value);
                    }
                }

                return result;
            }
        }

        #endregion

        #region Possible Values

        /// <summary>
        /// Passes through ReportColumnPossibleValuesList.Values, which is where the expression
        /// sign's PossibleValuesQuery choices come from.
        /// </summary>
        public List<SetOfValues> PossibleValuesQueries
        {
            get
            {
                return ReportColumnPossibleValuesList.Values;
            }
        }
        #endregion

        #region UserAnalyticalSignEvaluationMethod

        /// <summary>
        /// Falls back to Expression when nothing is selected or when the sign is neither subtype.
        /// IsUserAnalyticalSignEvaluationMethodExpression is therefore true when there is no
        /// selection.
        /// </summary>
        public RAnalyticalSignEvaluationMethod UserAnalyticalSignEvaluationMethod
        {
            get
            {
                RAnalyticalSignEvaluationMethod result = RAnalyticalSignEvaluationMethod.Expression;
                if (this.SelectedUserAnalyticalSign != null)
                {
                    if (this.SelectedUserAnalyticalSign is RTypicalAnalyticalSignAsExpression)
                    {
                        result = RAnalyticalSignEvaluationMethod.Expression;
                    }
                    else if (this.SelectedUserAnalyticalSign is RTypicalAnalyticalSignAsDopInfo)
                    {
                        result = RAnalyticalSignEvaluationMethod.DopInfo;
                    }
                }

                return result;
            }
            // Changing the method replaces the selected sign with a new sign of the other subtype,
            // at the same position in AnalyticalSignCollection. Example: expression sign A is
            // selected and DopInfo is chosen. A new DopInfo sign B takes A's place and A is kept.
            // Choosing Expression again builds sign C, which gets A's Expression and
            // PossibleValuesQuery, and B is kept in turn.
            set
            {
                if (this.UserAnalyticalSignEvaluationMethod != value)
                {
                    if (this.SelectedUserAnalyticalSign != null)
                    {
                        RTypicalAnalyticalSign oldSign = this.SelectedUserAnalyticalSign;
                        RTypicalAnalyticalSign newSign = null;

                        RTypicalAnalyticalSignAsDopInfo newSignAsDopInfo =
                            null;
                        RTypicalAnalyticalSignAsExpression newSignAsExpression =
                            null;

                        if (value == RAnalyticalSignEvaluationMethod.DopInfo)
                        {
                            newSignAsDopInfo =
                                new RTypicalAnalyticalSignAsDopInfo(this.FinancialAccountingSxema);
                            newSign = newSignAsDopInfo;
                        }
                        else if (value == RAnalyticalSignEvaluationMethod.Expression)
                        {
                            newSignAsExpression =
                                new RTypicalAnalyticalSignAsExpression(this.FinancialAccountingSxema);
                            newSign = newSignAsExpression;
                        }

                        // The new sign inherits Comment, Name and New from the old one, and
                        // LocalChanged marks it as changed.
                        newSign.Comment = oldSign.Comment;
                        newSign.Name = oldSign.Name;
                        newSign.New = oldSign.New;
                        newSign.LocalChanged = true;

                        if (newSignAsExpression != null)
                        {
                            // Restores the data of the last sign of this subtype that was replaced
                            // during the current selection, so switching back and forth does not
                            // lose it.
                            if (this.m_SavedTypicalUserAnalyticalSignAsExpression != null)
                            {
                                newSignAsExpression.Expression = this.m_SavedTypicalUserAnalyticalSignAsExpression.Expression;
                                newSignAsExpression.PossibleValuesQuery = this.m_SavedTypicalUserAnalyticalSignAsExpression.PossibleValuesQuery;
                            }
                        }
                        else if (newSignAsDopInfo != null)
                        {
                            if (this.m_SavedTypicalUserAnalyticalSignAsDopInfo != null)
                            {
                                newSignAsDopInfo.AnalyticalSignObjectSource = this.m_SavedTypicalUserAnalyticalSignAsDopInfo.AnalyticalSignObjectSource;
                                newSignAsDopInfo.AddInfoBase = this.m_SavedTypicalUserAnalyticalSignAsDopInfo.AddInfoBase;
                            }
                        }

                        try
                        {
                            // RemoveAt followed by Insert at the same index keeps the sign's place
                            // in the list. The finally block resets the flag even if the
                            // collection throws.
                            this.m_DontRaiseEvents = true;
                            int idx = this.FinancialAccountingSxema.AnalyticalSignCollection.IndexOf(oldSign);
                            this.FinancialAccountingSxema.AnalyticalSignCollection.RemoveAt(idx);
                            this.FinancialAccountingSxema.AnalyticalSignCollection.Insert(idx, newSign);
                        }
                        finally
                        {
                            this.m_DontRaiseEvents = false;
                        }

                        // This must run before the old sign is saved below, because the
                        // SelectedUserAnalyticalSign setter clears both saved fields.
                        this.SelectedUserAnalyticalSign = newSign;

                        // The sign being replaced is kept in the field for its own subtype, so a
                        // later switch back can copy its data.
                        if (oldSign is RTypicalAnalyticalSignAsExpression)
                        {
                            this.m_SavedTypicalUserAnalyticalSignAsExpression = (RTypicalAnalyticalSignAsExpression)oldSign;
                        }
                        else if (oldSign is RTypicalAnalyticalSignAsDopInfo)
                        {
                            this.m_SavedTypicalUserAnalyticalSignAsDopInfo = (RTypicalAnalyticalSignAsDopInfo)oldSign;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used by the view to tell the two editing forms apart. A null selection counts as
        /// Expression.
        /// </summary>
        public bool IsUserAnalyticalSignEvaluationMethodExpression
        {
            get
            {
                return this.UserAnalyticalSignEvaluationMethod == RAnalyticalSignEvaluationMethod.Expression;
            }
        }

        #endregion

        #region DopInfoSources

        public IDictionary<RAnalyticalSignObjectSource, string> DopInfoSources
        {
            get
            {
                return EnumUtility.GetDictionary<RAnalyticalSignObjectSource>();
            }
        }

        #endregion

        #region DopInfoTypeID

        /// <summary>
        /// Filled on first read using double-checked locking on SyncObject. The query returns pairs
        /// of a decimal key and a text, ordered by the second column, and each pair goes into the
        /// dictionary. The first column must hold distinct values, because Dictionary.Add throws on
        /// a duplicate key. The provider comes from the pool and is disposed by the using block.
        /// </summary>
        public IDictionary<decimal, string> DopInfoTypes
        {
            get
            {
                if (this.m_DopInfoTypes == null)
                {
                    lock (this.SyncObject)
                    {
                        if (this.m_DopInfoTypes == null)
                        {
                            string sql = "select t80cnmk, t80clds from t80 where t80ctyp=6 and "
                                + "exists (select * from b87 where b87mbst = t80cnmk) "
                                + "order by t80clds";

                            this.m_DopInfoTypes = new Dictionary<decimal, string>();

                            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                            {
                                RBaseCommand command = new RBaseCommand(sql);
                                using (IDataReader reader =
                                    provider.ExecuteReader(command.SQL, command.Parameters))
                                {
                                    while (reader.Read())
                                    {
                                        this.m_DopInfoTypes.Add(reader.GetDecimal(0), reader.GetString(1));
                                    }
                                }
                            }
                        }
                    }
                }

                return this.m_DopInfoTypes;
            }
        }

        /// <summary>
        /// Choosing another type sets AddInfoBaseRecord to null, because AddInfoBaseRecordList is
        /// rebuilt for the new type. The setter writes only the view model's field; the selected
        /// sign's MBST is not changed here.
        /// </summary>
        public decimal DopInfoTypeID
        {
            get
            {
                return m_AnalyticalSignDopInfoType;
            }
            set
            {
                m_AnalyticalSignDopInfoType = value;
                this.AddInfoBaseRecord = null;
                RaisePropertyChanged(() => this.DopInfoTypeID);
                RaisePropertyChanged(() => this.AddInfoBaseRecordList);
            }
        }

        #endregion

        #region AddInfoBaseRecord

        /// <summary>
        /// Has a value only when the selected sign is a DopInfo sign. For any other selection the
        /// getter returns null and the setter does nothing.
        /// </summary>
        public RAddInfoBaseRecord AddInfoBaseRecord
        {
            get
            {
                RAddInfoBaseRecord result = null;
                RTypicalAnalyticalSignAsDopInfo ssign =
                    this.SelectedUserAnalyticalSign as RTypicalAnalyticalSignAsDopInfo;
                if (ssign != null)
                {
                    result = ssign.AddInfoBase;
                }
                return result;
            }
            set
            {
                RTypicalAnalyticalSignAsDopInfo ssign =
                    this.SelectedUserAnalyticalSign as RTypicalAnalyticalSignAsDopInfo;
                if (ssign != null)
                {
                    ssign.AddInfoBase = value;
                }
            }
        }

        #endregion

        #region AddInfoBaseRecordList

        /// <summary>
        /// Sorts records by name using RNameComparer.NameComparer.
        /// </summary>
        private static int ComparisonRAddInfoBaseRecord(RAddInfoBaseRecord x, RAddInfoBaseRecord y)
        {
            return RNameComparer.NameComparer.Compare(x, y);
        }

        /// <summary>
        /// Builds a new list on every read. For example, with DopInfoTypeID 0 the result is null.
        /// With a nonzero ID, the records for that type are loaded and sorted by name.
        /// </summary>
        public AddInfoB87RecordList AddInfoBaseRecordList
        {
            get
            {
                AddInfoB87RecordList result = null;
                if (DopInfoTypeID != 0)
                {
                    result = new AddInfoB87RecordList(this.DopInfoTypeID, true);

                    result.Sort(ComparisonRAddInfoBaseRecord);
                }

                return result;
            }
        }

        #endregion

        #region AddUserAnalyticalSignCommand

        /// <summary>
        /// The Add command for analytical signs.
        /// </summary>
        public ICommand AddUserAnalyticalSignCommand
        {
            get
            {
                if (this.m_AddUserAnalyticalSignCommand == null)
                {
                    this.m_AddUserAnalyticalSignCommand = new RDelegateCommand(
                        this.ExecuteAddUserAnalyticalSignCommand,
                        this.CanExecuteAddUserAnalyticalSignCommand);
                    this.m_AddUserAnalyticalSignCommand.Text = "Новый";
                }

                return this.m_AddUserAnalyticalSignCommand;
            }
        }

        /// <summary>
        /// Adding a sign needs only an editable mode.
        /// </summary>
        private bool CanExecuteAddUserAnalyticalSignCommand(object param)
        {
            return this.IsCanEditObject;
        }

        private void ExecuteAddUserAnalyticalSignCommand(object param)
        {
            if (this.CanExecuteAddUserAnalyticalSignCommand(param))
            {
                // A new sign always starts as the Expression subtype with a placeholder name.
                // IsStandard and IsInherited are false, so the delete command will accept it.
                RTypicalAnalyticalSign analyticalSign =
                    new RTypicalAnalyticalSignAsExpression(FinancialAccountingSxema);
                analyticalSign.Name = "<Без имени>";
                analyticalSign.New = true;

                analyticalSign.IsStandard = false;
                analyticalSign.IsInherited = false;

                this.FinancialAccountingSxema.AnalyticalSignCollection.Add(analyticalSign);

                this.SelectedUserAnalyticalSign = analyticalSign;
            }
        }

        #endregion

        #region DeleteUserAnalyticalSignCommand

        public ICommand DeleteUserAnalyticalSignCommand
        {
            get
            {
                if (this.m_DeleteUserAnalyticalSignCommand == null)
                {
                    this.m_DeleteUserAnalyticalSignCommand = new RDelegateCommand(
                        this.ExecuteDeleteUserAnalyticalSignCommand,
                        this.CanExecuteDeleteUserAnalyticalSignCommand);
                    this.m_DeleteUserAnalyticalSignCommand.Text = "Удалить";
                }

                return this.m_DeleteUserAnalyticalSignCommand;
            }
        }

        /// <summary>
        /// Signs marked as standard or inherited cannot be deleted; only signs created by the user
        /// can.
        /// </summary>
        private bool CanExecuteDeleteUserAnalyticalSignCommand(object param)
        {
            RTypicalAnalyticalSign analyticalSign = param as RTypicalAnalyticalSign;
            return this.IsCanEditObject && param != null && !analyticalSign.IsStandard && !analyticalSign.IsInherited;
        }

        private void ExecuteDeleteUserAnalyticalSignCommand(object param)
        {
            if (this.CanExecuteDeleteUserAnalyticalSignCommand(param))
            {
                RTypicalAnalyticalSign analyticalSign = param as RTypicalAnalyticalSign;
                // The sign is only flagged as deleted and stays in AnalyticalSignCollection. Lists
                // such as CardDetailContentEvaluationAnalitycalSigns skip deleted entries.
                analyticalSign.Deleted = true;
                this.SelectedUserAnalyticalSign = null;
            }
        }

        #endregion
        #endregion

        #region Wires

        /// <summary>
        /// Set by the add, copy, search and delete wire commands, so the grid follows the wire just
        /// added, found or removed.
        /// </summary>
        public RTypicalWire SelectedWire
        {
            get
            {
                return this.m_SelectedWire;
            }
            set
            {
                this.m_SelectedWire = value;
                RaisePropertyChanged(() => this.SelectedWire);
            }
        }

        #region MoveUpWireCommand

        public ICommand MoveUpWireCommand
        {
            get
            {
                if (this.m_MoveUpWireCommand == null)
                {
                    this.m_MoveUpWireCommand = new RDelegateCommand(
                        this.ExecuteMoveUpWireCommand,
                        this.CanExecuteMoveUpWireCommand);
                    this.m_MoveUpWireCommand.Text = "Вверх";
                }

                return this.m_MoveUpWireCommand;
            }
        }

        #endregion

        #region MoveDownWireCommand

        public ICommand MoveDownWireCommand
        {
            get
            {
                if (this.m_MoveDownWireCommand == null)
                {
                    this.m_MoveDownWireCommand = new RDelegateCommand(
                         this.ExecuteMoveDownWireCommand,
                        this.CanExecuteMoveDownWireCommand);
                    this.m_MoveDownWireCommand.Text = "Вниз";
                }

                return this.m_MoveDownWireCommand;
            }
        }

        /// <summary>
        /// The move is done by TypicalWireCollection, which also decides through CanMoveWireDown
        /// whether the wire can move.
        /// </summary>
        private void ExecuteMoveDownWireCommand(object param)
        {
            if (this.CanExecuteMoveDownWireCommand(param))
            {
                RTypicalWire wire = param as RTypicalWire;
                this.FinancialAccountingSxema.TypicalWireCollection.MoveWireDown(wire);
            }
        }

        /// <summary>
        /// Enabled only in new or edit mode, and only if TypicalWireCollection confirms that this
        /// wire can move down.
        /// </summary>
        private bool CanExecuteMoveDownWireCommand(object param)
        {
            RTypicalWire wire = param as RTypicalWire;
            bool canExecute = ((wire != null) && (this.IsNewObject || this.IsEditObject));

            if (canExecute)
            {
                canExecute = this.FinancialAccountingSxema.TypicalWireCollection.CanMoveWireDown(wire);
            }

            return canExecute;

        }

        private void ExecuteMoveUpWireCommand(object param)
        {
            if (this.CanExecuteMoveUpWireCommand(param))
            {
                RTypicalWire wire = param as RTypicalWire;
                this.FinancialAccountingSxema.TypicalWireCollection.MoveWireUp(wire);
            }
        }

        /// <summary>
        /// Same rules as moving down, but checked through CanMoveWireUp.
        /// </summary>
        private bool CanExecuteMoveUpWireCommand(object param)
        {
            RTypicalWire wire = param as RTypicalWire;
            bool canExecute = ((wire != null) && (this.IsNewObject || this.IsEditObject));

            if (canExecute)
            {
                canExecute = this.FinancialAccountingSxema.TypicalWireCollection.CanMoveWireUp(wire);
            }

            return canExecute;

        }
        #endregion

        #region DeleteWireCommand

        public ICommand DeleteWireCommand
        {
            get
            {
                if (this.m_DeleteWireCommand == null)
                {
                    this.m_DeleteWireCommand = new RDelegateCommand(
                        this.ExecuteDeleteWireCommand,
                        this.CanExecuteDeleteWireCommand);
                    this.m_DeleteWireCommand.Text = "Удалить";
                }

                return this.m_DeleteWireCommand;
            }
        }

        /// <summary>
        /// Deleting works on the wire passed as the parameter, in new or edit mode only.
        /// </summary>
        private bool CanExecuteDeleteWireCommand(object param)
        {
            RTypicalWire wire = param as RTypicalWire;
            return ((wire != null) && (this.IsNewObject || this.IsEditObject));
        }

        private void ExecuteDeleteWireCommand(object param)
        {
            if (this.CanExecuteDeleteWireCommand(param))
            {
                RTypicalWire wire = param as RTypicalWire;
                // Removal goes through the collection's DeleteWire rather than setting a Deleted
                // flag here; the selection is then cleared.
                this.FinancialAccountingSxema.TypicalWireCollection.DeleteWire(wire);
                this.SelectedWire = null;
            }
        }
        #endregion

        #region SearchWireCommand

        public ICommand SearchWireCommand
        {
            get
            {
                if (this.m_SearchWireCommand == null)
                {
                    this.m_SearchWireCommand = new RDelegateCommand(
                        this.ExecuteSearchWireCommand,
                        this.CanExecuteSearchWireCommand);
                    this.m_SearchWireCommand.Text = "Поиск...";
                }

                return this.m_SearchWireCommand;
            }
        }

        /// <summary>
        /// Search is always enabled, in view mode as well.
        /// </summary>
        private bool CanExecuteSearchWireCommand(object param)
        {
            return true;
        }

        /// <summary>
        /// Saves the current schema through a separate provider inside a RequiresNew transaction,
        /// then opens the search report as a child activity for the user to pick a wire. The
        /// provider, its transaction and its monitor lock stay held after this method returns. They
        /// are released only by ReleaseTempProvider, either in the catch block below or when the
        /// grid activity ends.
        /// </summary>
        private void ExecuteSearchWireCommand(object param)
        {
            if (this.CanExecuteSearchWireCommand(param))
            {
                var dataGrid = new QUARATOR.CoreActivities.DataGrid.DataGridActivity(this.ScriptState);
                dataGrid.ReportName = new QUARATOR.Core.StringWrapper("tblAccountingSchemaSearch");
                dataGrid.ReportParameters = new StringWrapper(
                    string.Format("IDTP={0}", Convert.ToInt64(FinancialAccountingSxema.TypicalOperationDocument.ID)));
                dataGrid.SelectObject = new BoolWrapper(true);

                // Stored in the field so that OnCanCloseCommand blocks closing and
                // ReleaseTempProvider can find the provider later.
                m_TempProvider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider();
                IRSaveProvider tempProvider = m_TempProvider;
                // Monitor.Enter is not paired with an exit in this method. Monitor.Exit in
                // ReleaseTempProvider must run on the same thread that entered here.
                System.Threading.Monitor.Enter(tempProvider);
                tempProvider.BeginTransaction(this.ScriptState, TransactionOptions.RequiresNew);
                try
                {
                    // The save happens inside the new transaction; the rollback in
                    // ReleaseTempProvider discards it.
                    this.FinancialAccountingSxema.Save(tempProvider);
                    base.StartChildActivityWithWait(dataGrid, "Поиск проводок...");
                }
                catch (Exception ex)
                {
                    // If the save or the start of the grid fails, the provider is rolled back and
                    // released at once, and the error is shown.
                    this.ReleaseTempProvider();
                    this.ShowErrors(ex);
                }
            }
        }
        #endregion

        #region AddWireSeparatorCommand

        /// <summary>
        /// Shares CanExecuteAddWireCommand with AddWireCommand and has no Text caption of its own.
        /// </summary>
        public ICommand AddWireSeparatorCommand
        {
            get
            {
                if (this.m_AddWireSeparatorCommand == null)
                {
                    this.m_AddWireSeparatorCommand = new RDelegateCommand(
                        this.ExecuteAddWireSeparatorCommand,
                        this.CanExecuteAddWireCommand);
                }

                return this.m_AddWireSeparatorCommand;
            }
        }

        private bool CanExecuteAddWireCommand(object param)
        {
            return this.IsCanEditObject;
        }

        private void ExecuteAddWireSeparatorCommand(object param)
        {
            if (this.CanExecuteAddWireCommand(param))
            {
                // A separator is added straight to the collection, without an editor. Its document
                // number and ID are taken from the collection before the wire is added.
                RTypicalWire wire = new RTypicalWire(this.FinancialAccountingSxema);
                wire.New = true;
                wire.IsSeparator = true;
                wire.DocumentNumber = FinancialAccountingSxema.TypicalWireCollection.GetNextTemplateNumber();
                wire.ID = FinancialAccountingSxema.TypicalWireCollection.GetNextTemplateID();
                this.FinancialAccountingSxema.TypicalWireCollection.Add(wire);
                this.SelectedWire = wire;
            }
        }

        #endregion

        #region AddWireAsCopyCommand

        public RDelegateCommand AddWireAsCopyCommand
        {
            get
            {
                if (this.m_AddWireAsCopyCommand == null)
                {
                    this.m_AddWireAsCopyCommand = new RDelegateCommand(
                        this.ExecuteAddWireAsCopyCommand,
                        this.CanExecuteAddWireAsCopyCommand);
                }

                return this.m_AddWireAsCopyCommand;
            }
        }

        /// <summary>
        /// Separators cannot be copied. Copying is also blocked outside new or edit mode.
        /// </summary>
        private bool CanExecuteAddWireAsCopyCommand(object param)
        {
            RTypicalWire wire = param as RTypicalWire;
            bool canExecute = wire != null &&
                wire.IsSeparator == false &&
                (this.IsNewObject || this.IsEditObject);

            return canExecute;
        }

        private void ExecuteAddWireAsCopyCommand(object param)
        {
            if (this.CanExecuteAddWireAsCopyCommand(param))
            {
                RTypicalWire wire = param as RTypicalWire;
                // The clone gets a new document number and ID from the collection, so it does not
                // share the source wire's identity.
                RTypicalWire newWire = wire.Clone() as RTypicalWire;
                newWire.New = true;
                newWire.DocumentNumber = FinancialAccountingSxema.TypicalWireCollection.GetNextTemplateNumber();
                newWire.ID = FinancialAccountingSxema.TypicalWireCollection.GetNextTemplateID();
                this.FinancialAccountingSxema.TypicalWireCollection.Add(newWire);
                this.SelectedWire = newWire;
            }
        }

        #endregion

        #region AddWireCommand

        public ICommand AddWireCommand
        {
            get
            {
                if (this.m_AddWireCommand == null)
                {
                    this.m_AddWireCommand = new RDelegateCommand(
                        this.ExecuteAddWireCommand,
                        this.CanExecuteAddWireCommand);
                }

                return this.m_AddWireCommand;
            }
        }

        /// <summary>
        /// The wire is not added here. It goes to a TypicalWireEditorActivity in NewObject mode
        /// with the operation date defaulting to the previous day. It enters the collection only
        /// when that editor ends with Ok, in OnChildModalActivityTerminate.
        /// </summary>
        private void ExecuteAddWireCommand(object param)
        {
            if (this.CanExecuteAddWireCommand(param))
            {
                RTypicalWire wire = new RTypicalWire(FinancialAccountingSxema);
                wire.New = true;
                wire.OperDateEvaluationMethod = OperDateEvaluationMethod.PreviousDay;
                TypicalWireEditorActivity action = new TypicalWireEditorActivity(
                    this.ScriptState, wire, ViewModelEditMode.NewObject);
                base.StartChildActivityWithWait(action, this.LongActionText);
            }
        }

        #endregion
        /// <summary>
        /// Interlocked.Exchange takes the provider and sets the field to null in one step, so only
        /// the first call releases it. For example, if the catch block in the search already
        /// released it, a later call from VirtMainThreadMethod finds null and does nothing. The
        /// order is rollback, then PulseAll and Exit while the monitor is still held, then Dispose.
        /// </summary>
        private void ReleaseTempProvider()
        {
            var provider = System.Threading.Interlocked.Exchange(ref m_TempProvider, null);
            if (provider != null)
            {
                provider.Rollback();
                System.Threading.Monitor.PulseAll(provider);
                System.Threading.Monitor.Exit(provider);
                provider.Dispose();
            }
        }

        /// <summary>
        /// Only a finished data grid activity triggers the release; any other object passed here is
        /// ignored.
        /// </summary>
        protected override void VirtMainThreadMethod(object obj)
        {
            if (obj is IDataGridActivity)
            {
                this.ReleaseTempProvider();
            }
        }

        /// <summary>
        /// Reacts when a child dialog ends. The wire editor adds its new wire; the search grid
        /// releases the temporary provider and selects the wire the user picked.
        /// </summary>
        protected override void OnChildModalActivityTerminate(QUARATOR.Activity.Core.IActivity activity)
        {
            RTypicalWire wire = null;
            TypicalWireEditorActivity action = activity as TypicalWireEditorActivity;
            if (action != null)
            {
                IActivityResult result = action.Result;
                // Only an Ok result from an editor started in NewObject mode adds a wire. Editors
                // opened to edit or view an existing wire end here without adding it again.
                if ((result.Status == ActivityResultStatus.Ok) &&
                    (action.ViewModel.EditMode == ViewModelEditMode.NewObject))
                {
                    wire = action.TypicalWire;
                    // Document number and ID are assigned only when the wire is actually added, so
                    // a cancelled new wire uses none.
                    wire.DocumentNumber = FinancialAccountingSxema.TypicalWireCollection.GetNextTemplateNumber();
                    wire.ID = FinancialAccountingSxema.TypicalWireCollection.GetNextTemplateID();
                    this.FinancialAccountingSxema.TypicalWireCollection.Add(wire);
                    this.SelectedWire = wire;
                }
            }
            else
            {

                var gridAction = activity as QUARATOR.CoreActivities.DataGrid.DataGridActivity;
                if (gridAction != null)
                {
                    // The temporary provider is released first, before the selected ID is read.
                    base.CallVirtMainThreadMethod(gridAction);
                    var id = gridAction.IdSelectedObject;
                    // A null ID or an IsNull wrapper means nothing was picked, and the selection
                    // stays as it is. The same happens when FindByID finds no wire with that ID.
                    if (id != null && !((DataTypeWrapper)id).IsNull)
                    {
                        decimal idtp = (decimal)id.Value;

                        wire = FinancialAccountingSxema.TypicalWireCollection.FindByID(idtp);
                        if (wire != null)
                        {
                            SelectedWire = wire;
                        }
                    }
                }
            }

            base.OnChildModalActivityTerminate(activity);
        }

        #region EditWireCommand

        /// <summary>
        /// The caption is chosen once, when the command is created, from IsCanEditObject at that
        /// moment.
        /// </summary>
        public ICommand EditWireCommand
        {
            get
            {
                if (this.m_EditWireCommand == null)
                {
                    this.m_EditWireCommand = new RDelegateCommand(
                        this.ExecuteEditWireCommand,
                        this.CanExecuteEditWireCommand);
                    this.m_EditWireCommand.Text = this.IsCanEditObject ? "Редактировать" : "Просмотр";
                }

                return this.m_EditWireCommand;
            }
        }

        /// <summary>
        /// Enabled in every mode except for separators. Outside an editable mode the editor opens
        /// in ViewObject mode instead.
        /// </summary>
        private bool CanExecuteEditWireCommand(object param)
        {
            RTypicalWire wire = param as RTypicalWire;
            return wire != null && wire.IsSeparator == false;
        }

        private void ExecuteEditWireCommand(object param)
        {
            if (this.CanExecuteEditWireCommand(param))
            {
                RTypicalWire wire = param as RTypicalWire;
                TypicalWireEditorActivity action = new TypicalWireEditorActivity(null,
                    wire,
                    this.IsCanEditObject ? ViewModelEditMode.EditObject : ViewModelEditMode.ViewObject);
                base.StartChildActivityWithWait(action, this.LongActionText);
            }
        }

        #endregion
        #endregion

        #region CardDetailTemplates

        #region DeleteCardDetailTemplateCommand

        public ICommand DeleteCardDetailTemplateCommand
        {
            get
            {
                if (this.m_DeleteCardDetailTemplateCommand == null)
                {
                    this.m_DeleteCardDetailTemplateCommand = new RDelegateCommand(
                        this.ExecuteDeleteCardDetailTemplateCommand,
                        this.CanExecuteDeleteCardDetailTemplateCommand);
                }

                return this.m_DeleteCardDetailTemplateCommand;
            }
        }

        /// <summary>
        /// The card detail template to delete is the command parameter, and an editable mode is
        /// required.
        /// </summary>
        private bool CanExecuteDeleteCardDetailTemplateCommand(object param)
        {
            bool canExecute = ((this.IsCanEditObject) &&
                (param is RCardDetailTemplate));

            return canExecute;
        }

        private void ExecuteDeleteCardDetailTemplateCommand(object param)
        {
            if (this.CanExecuteDeleteCardDetailTemplateCommand(param))
            {
                RCardDetailTemplate cardDetailTemplate = param as RCardDetailTemplate;
                // The template is only flagged as deleted and stays in its collection; the
                // selection is then cleared.
                cardDetailTemplate.Deleted = true;
                this.SelectedCardDetailTemplate = null;
            }
        }
        #endregion

        #region AddCardDetailTemplateCommand

        public ICommand AddCardDetailTemplateCommand
        {
            get
            {
                if (this.m_AddCardDetailTemplateCommand == null)
                {
                    this.m_AddCardDetailTemplateCommand = new RDelegateCommand(
                        this.ExecuteAddCardDetailTemplateCommand,
                        this.CanExecuteAddCardDetailTemplateCommand);
                }

                return this.m_AddCardDetailTemplateCommand;
            }
        }

        private bool CanExecuteAddCardDetailTemplateCommand(object param)
        {
            return this.IsCanEditObject;
        }

        private void ExecuteAddCardDetailTemplateCommand(object param)
        {
            if (this.CanExecuteAddCardDetailTemplateCommand(param))
            {
                // The template number comes from CardDetailTemplateCollection before the template
                // is added to it.
                RCardDetailTemplate cardDetailTemplate = new RCardDetailTemplate(this.FinancialAccountingSxema);
                cardDetailTemplate.New = true;
                cardDetailTemplate.TemplateNumber = FinancialAccountingSxema.CardDetailTemplateCollection.GetNextTemplateNumber();
                this.FinancialAccountingSxema.CardDetailTemplateCollection.Add(cardDetailTemplate);
                this.SelectedCardDetailTemplate = cardDetailTemplate;
            }
        }

        #endregion

        #region CardDetailSources

        public IDictionary<RCardDetailSource, string> CardDetailSources
        {
            get
            {
                return EnumUtility.GetDictionary<RCardDetailSource>();
            }
        }

        #endregion

        #region SummCollection

        /// <summary>
        /// Builds a new collection on every read, leaving out deleted rows and coefficient rows.
        /// Because each read returns a new object, code that adds rows has to raise a change
        /// notification for this property, as ExecuteAddSummaCommand does.
        /// </summary>
        public RFinSummCollectionOld SummCollection
        {
            get
            {
                RFinSummCollectionOld collection = new RFinSummCollectionOld();
                foreach (RFinSummOld item in this.FinancialAccountingSxema.SummCollection)
                {
                    if (!item.Deleted && !item.IsCurrencyCalculationMethodCoefficient)
                    {
                        collection.Add(item);
                    }
                }

                return collection;
            }
        }

        #endregion

        #region SummCollectionWithEmpty

        /// <summary>
        /// Takes a fresh copy from SummCollection and puts RFinSummOld.Empty at index 0, so combo
        /// boxes can offer a "no sum" choice.
        /// </summary>
        public RFinSummCollectionOld SummCollectionWithEmpty
        {
            get
            {
                RFinSummCollectionOld collection = this.SummCollection;
                collection.Insert(0, RFinSummOld.Empty);

                return collection;
            }
        }

        #endregion

        #region CoefficientSummCollection

        /// <summary>
        /// Holds only the coefficient rows that are not deleted, after a leading RFinSummOld.Empty
        /// entry.
        /// </summary>
        public RFinSummCollectionOld CoefficientSummCollection
        {
            get
            {
                RFinSummCollectionOld collection = new RFinSummCollectionOld();
                collection.Add(RFinSummOld.Empty);
                foreach (RFinSummOld item in this.FinancialAccountingSxema.SummCollection)
                {
                    if (!item.Deleted && item.IsCurrencyCalculationMethodCoefficient)
                    {
                        collection.Add(item);
                    }
                }

                return collection;
            }
        }

        #endregion

        #region CardDetailEvaluationMethods

        public IDictionary<RCardDetailContentEvaluationMethod, string> CardDetailContentEvaluationMethods
        {
            get
            {
                return EnumUtility.GetDictionary<RCardDetailContentEvaluationMethod>();
            }
        }

        #endregion

        #region CardDetailContentEvaluationAnalitycalSigns

        /// <summary>
        /// Lists the name and comment of each analytical sign of type STR_AP that is not deleted.
        /// </summary>
        public INamedValueCollection CardDetailContentEvaluationAnalitycalSigns
        {
            get
            {
                NamedValueCollection collection = new NamedValueCollection();
                foreach (RTypicalAnalyticalSign item in this.FinancialAccountingSxema.AnalyticalSignCollection)
                {
                    if (!item.Deleted && item.SignType == RTypicalAnalyticalSignType.STR_AP)
                    {
                        collection.Add(new NamedValue(item.Name, item.Comment));
                    }
                }

                return collection;
            }
        }

        #endregion

        #endregion

        #region RCardP003CodeEvaluationMethods

        /// <summary>
        /// Maps each evaluation method to its display text for the code-evaluation selector.
        /// </summary>
        public IDictionary<RCardP003CodeEvaluationMethod, string> RCardP003CodeEvaluationMethods
        {
            get
            {
                return EnumUtility.GetDictionary<RCardP003CodeEvaluationMethod>();
            }
        }

        #endregion

        #region IStandardCollection

        public IStandardCollection CardP003CodesInfo
        {
            get
            {
                // Standard collection of the T68P003 type, returned without an extra item.
                IStandardCollection cdlCollection = RStandardCollectionPull.GetStandardCollection(
                    RStandardCollectionTypes.T68P003);

                return cdlCollection;
            }
        }
        #endregion

        #region CardP003Codes

        public IStandardCollection CardP003Codes
        {
            get
            {
                // The same standard collection as CardP003CodesInfo, plus an extra item with ID -1
                // whose name is "not set", for cards that have no code.
                var empty = new RStandardCollectionItem(-1, string.Empty, "<Не задан>", "<Не задан>");

                IStandardCollection cdlCollection = RStandardCollectionPull.GetStandardCollection(
                    RStandardCollectionTypes.T68P003, empty);

                return cdlCollection;
            }
        }
        #endregion

        #region Error Levels

        public IDictionary<ErrorLevel, string> ErrorLevels
        {
            get
            {
                // Works on a copy, so removing ErrorLevel.None does not touch the dictionary
                // returned by EnumUtility.
                Dictionary<ErrorLevel, string> result = new Dictionary<ErrorLevel, string>(
                    EnumUtility.GetDictionary<ErrorLevel>());
                result.Remove(ErrorLevel.None);

                return result;
            }
        }

        #endregion

        #region SelectedTaxAccountingDetailTemplate

        public RTaxAccountingDetailTemplate SelectedTaxAccountingDetailTemplate
        {
            get
            {
                return this.m_SelectedTaxAccountingDetailTemplate;
            }
            set
            {
                this.m_SelectedTaxAccountingDetailTemplate = value;
                RaisePropertyChanged(() => this.SelectedTaxAccountingDetailTemplate);
            }
        }

        #endregion

        #region SelectedValidationRule

        /// <summary>
        /// Set by the add and delete validation rule commands, so the grid follows the rule just
        /// added and clears after a delete.
        /// </summary>
        public RTypicalDocumentValidationRule SelectedValidationRule
        {
            get
            {
                return this.m_SelectedValidationRule;
            }
            set
            {
                this.m_SelectedValidationRule = value;
                RaisePropertyChanged(() => this.SelectedValidationRule);
            }
        }

        #region DeleteValidationRuleCommand

        public ICommand DeleteValidationRuleCommand
        {
            get
            {
                if (this.m_DeleteValidationRuleCommand == null)
                {
                    this.m_DeleteValidationRuleCommand = new RDelegateCommand(
                        this.ExecuteDeleteValidationRuleCommand,
                        this.CanExecuteDeleteValidationRuleCommand);
                    this.m_DeleteValidationRuleCommand.Text = "Удалить";
                }

                return this.m_DeleteValidationRuleCommand;
            }
        }

        private bool CanExecuteDeleteValidationRuleCommand(object param)
        {
            bool canExecute = ((this.IsCanEditObject) &&
                (param is RTypicalDocumentValidationRule));

            return canExecute;
        }

        /// <summary>
        /// The rule is only flagged as deleted and stays in its collection; the selection is then
        /// cleared.
        /// </summary>
        private void ExecuteDeleteValidationRuleCommand(object param)
        {
            if (this.CanExecuteDeleteValidationRuleCommand(param))
            {
                RTypicalDocumentValidationRule validationRule = param as RTypicalDocumentValidationRule;
                validationRule.Deleted = true;
                this.SelectedValidationRule = null;
            }
        }
        #endregion

        #region AddValidationRuleCommand

        public ICommand AddValidationRuleCommand
        {
            get
            {
                if (this.m_AddValidationRuleCommand == null)
                {
                    this.m_AddValidationRuleCommand = new RDelegateCommand(
                        this.ExecuteAddValidationRuleCommand,
                        this.CanExecuteAddValidationRuleCommand);
                }

                return this.m_AddValidationRuleCommand;
            }
        }

        private bool CanExecuteAddValidationRuleCommand(object param)
        {
            return this.IsCanEditObject;
        }

        private void ExecuteAddValidationRuleCommand(object param)
        {
            if (this.CanExecuteAddValidationRuleCommand(param))
            {
                // A new rule takes the next number from ValidationRulesCollection and starts at
                // ErrorLevel.Warning before it is added and selected.
                RTypicalDocumentValidationRule validationRule = new RTypicalDocumentValidationRule(this.FinancialAccountingSxema);
                validationRule.New = true;
                validationRule.RuleNumber = FinancialAccountingSxema.ValidationRulesCollection.GetNextRuleNumber();
                validationRule.ErrorLevel = ErrorLevel.Warning;
                this.FinancialAccountingSxema.ValidationRulesCollection.Add(validationRule);
                this.SelectedValidationRule = validationRule;
            }
        }

        #endregion
        #endregion

        #region SelectedCourseRateCriteriaDefinition

        public RCourseRateCriteriaDefinition SelectedCourseRateCriteriaDefinition
        {
            get
            {
                return this.m_SelectedCourseRateCriteriaDefinition;
            }
            set
            {
                this.m_SelectedCourseRateCriteriaDefinition = value;
                RaisePropertyChanged(() => this.SelectedCourseRateCriteriaDefinition);
            }
        }

        #region ExchangeRatesCollection

        /// <summary>
        /// Loaded on first read with double-checked locking on SyncObject. The field is assigned
        /// only after Load has finished, so no reader gets a collection that is only partly filled.
        /// </summary>
        public RExchangeRatesCollection ExchangeRatesCollection
        {
            get
            {
                RExchangeRatesCollection result = this.m_ExchangeRatesCollection;
                if (result == null)
                {
                    lock (this.SyncObject)
                    {
                        result = this.m_ExchangeRatesCollection;
                        if (result == null)
                        {
                            result = new RExchangeRatesCollection();
                            result.Load();
                            this.m_ExchangeRatesCollection = result;
                        }
                    }
                }

                return result;
            }
        }

        #endregion

        #region DeleteExchangeRateCommand

        public ICommand DeleteExchangeRateCommand
        {
            get
            {
                if (this.m_DeleteExchangeRateCommand == null)
                {
                    this.m_DeleteExchangeRateCommand = new RDelegateCommand(
                        this.ExecuteDeleteExchangeRateCommand,
                        this.CanExecuteDeleteExchangeRateCommand);
                }

                return this.m_DeleteExchangeRateCommand;
            }
        }

        /// <summary>
        /// The exchange-rate criterion to delete comes from the command parameter, and an editable
        /// mode is required.
        /// </summary>
        private bool CanExecuteDeleteExchangeRateCommand(object param)
        {
            bool canExecute = ((this.IsCanEditObject) &&
                (param is RCourseRateCriteriaDefinition));

            return canExecute;
        }

        private void ExecuteDeleteExchangeRateCommand(object param)
        {
            if (this.CanExecuteDeleteExchangeRateCommand(param))
            {
                RCourseRateCriteriaDefinition criteriaDefinition = param as RCourseRateCriteriaDefinition;
                criteriaDefinition.Deleted = true;
                this.SelectedCourseRateCriteriaDefinition = null;
            }
        }
        #endregion

        #region AddCourseRateCriteriaDefinitionCommand

        public ICommand AddExchangeRateCommand
        {
            get
            {
                if (this.m_AddExchangeRateCommand == null)
                {
                    this.m_AddExchangeRateCommand = new RDelegateCommand(
                        this.ExecuteAddCourseRateCriteriaDefinitionCommand,
                        this.CanExecuteAddCourseRateCriteriaDefinitionCommand);
                }

                return this.m_AddExchangeRateCommand;
            }
        }

        private bool CanExecuteAddCourseRateCriteriaDefinitionCommand(object param)
        {
            return this.IsCanEditObject;
        }

        /// <summary>
        /// Adds a new course-rate criterion to the schema and selects it.
        /// </summary>
        private void ExecuteAddCourseRateCriteriaDefinitionCommand(object param)
        {
            if (this.CanExecuteAddCourseRateCriteriaDefinitionCommand(param))
            {
                RCourseRateCriteriaDefinition criteriaDefinition = new RCourseRateCriteriaDefinition(this.FinancialAccountingSxema);
                criteriaDefinition.New = true;
                this.FinancialAccountingSxema.CourseRateCriteriaDefinitionCollection.Add(criteriaDefinition);
                this.SelectedCourseRateCriteriaDefinition = criteriaDefinition;
            }
        }

        #endregion
        #endregion

        #region TestBlockCommand

        public ICommand TestBlockCommand
        {
            get
            {
                if (this.m_TestBlockCommand == null)
                {
                    this.m_TestBlockCommand = new RDelegateCommand(
                        this.ExecuteTestBlockCommand,
                        this.CanExecuteTestBlockCommand);
                }

                return this.m_TestBlockCommand;
            }
        }

        /// <summary>
        /// Enabled for any non-blank string parameter, whatever the edit mode, so checks also run
        /// in view mode.
        /// </summary>
        private bool CanExecuteTestBlockCommand(object param)
        {
            string blockCode = param as string;

            bool canExecute = !string.IsNullOrWhiteSpace(blockCode);

            return canExecute;

        }

        private void ExecuteTestBlockCommand(object param)
        {
            if (this.CanExecuteTestBlockCommand(param))
            {
                // Checks a block expression using expression type 2 and the numeric data type.
                this.ExecuteTestBlock(param as string, 2, RPrimitiveTypes.Integer);
            }
        }
        #endregion

        #region TestConditionBlockCommand

        public ICommand TestConditionBlockCommand
        {
            get
            {
                if (this.m_TestConditionBlockCommand == null)
                {
                    this.m_TestConditionBlockCommand = new RDelegateCommand(
                        this.ExecuteTestConditionBlockCommand,
                        this.CanExecuteTestBlockCommand);
                }

                return this.m_TestConditionBlockCommand;
            }
        }

        private void ExecuteTestConditionBlockCommand(object param)
        {
            if (this.CanExecuteTestBlockCommand(param))
            {
                // Checks a condition using expression type 0 and the numeric data type.
                this.ExecuteTestBlock(param as string, 0, RPrimitiveTypes.Integer);
            }
        }
        #endregion

        #region TestTemplateCommand

        public ICommand TestTemplateCommand
        {
            get
            {
                if (this.m_TestTemplateCommand == null)
                {
                    this.m_TestTemplateCommand = new RDelegateCommand(
                        this.ExecuteTestTemplateCommand,
                        this.CanExecuteTestTemplateCommand);
                }

                return this.m_TestTemplateCommand;
            }
        }

        /// <summary>
        /// Same rule as CanExecuteTestBlockCommand: the parameter must be a non-blank string.
        /// </summary>
        private bool CanExecuteTestTemplateCommand(object param)
        {
            string blockCode = param as string;

            bool canExecute = !string.IsNullOrWhiteSpace(blockCode);

            return canExecute;

        }

        private void ExecuteTestTemplateCommand(object param)
        {
            if (this.CanExecuteTestTemplateCommand(param))
            {
                // Checks a template using expression type 1 and the string data type.
                this.ExecuteTestBlock(param as string, 1, RPrimitiveTypes.String);
            }
        }
        #endregion

        #region TestBlock

        /// <summary>
        /// Runs an expression check through RCheckCriteriaService. The current schema is saved
        /// inside a RequiresNew transaction first, and the finally block always rolls that
        /// transaction back. A successful check stores the service's compiled text in
        /// CompiledTemplate. Afterwards exactly one outcome is shown: an exception, the collected
        /// errors, or a success message.
        /// </summary>
        private void ExecuteTestBlock(string expression, int mode, RPrimitiveTypes dataType)
        {
            Exception exception = null;
            RErrorCollection errorCollection = new RErrorCollection();

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // The provider is locked for the whole save, check and rollback sequence.
                lock (provider)
                {
                    Cursor oldCursor = Mouse.OverrideCursor;
                    provider.BeginTransaction(
                        this.ScriptState,
                        TransactionOptions.RequiresNew);

                    try
                    {
                        try
                        {
                            this.FinancialAccountingSxema.Save(provider);
                        }
                        catch (Exception aex)
                        {
                            // If the save fails with warnings only, exception stays null and the
                            // warnings are cleared, so the check still runs. Any real error skips
                            // the check, and that exception is shown.
                            errorCollection = new RErrorCollection(aex);
                            if (errorCollection.ContainsOnlyWarnings == false)
                            {
                                exception = aex;
                            }
                            errorCollection.Clear();
                        }

                        if (exception == null)
                        {
                            RCheckCriteriaService service = new RCheckCriteriaService();
                            service.TypicalDocumentID = this.FinancialAccountingSxema.BalanceBaseID;
                            service.ExpressionType = mode;
                            service.Expression = expression;
                            // The data type code defaults to N. String is sent as S and DateTime
                            // as D; every other type keeps N.
                            service.DataType = @"N";

                            switch (dataType)
                            {
                                case RPrimitiveTypes.String:
                                    service.DataType = @"S";
                                    break;

                                case RPrimitiveTypes.DateTime:
                                    service.DataType = @"D";
                                    break;
                            }

                            try
                            {
                                service.Execute(provider);

                                // An error reported by the service replaces anything collected so
                                // far. Only a run with no error updates CompiledTemplate.
                                if (!string.IsNullOrWhiteSpace(service.Error))
                                {
                                    errorCollection.Clear();
                                    errorCollection.Add(new RError(service.Error, service.ErrorDescription));
                                }
                                else
                                {
                                    this.CompiledTemplate = service.CompiledExpression;
                                }
                            }
                            catch (Exception bex)
                            {
                                exception = bex;
                            }
                        }
                    }
                    finally
                    {
                        // Rolling back in finally discards the save whatever happened in the
                        // check, and the mouse cursor is set back to the value read before the
                        // transaction.
                        provider.Rollback();
                        Mouse.OverrideCursor = oldCursor;
                    }
                }
            }

            // Precedence is exception first, then the error collection, then the success message.
            if (exception != null)
            {
                this.ShowErrors(exception);
            }
            else if (errorCollection.Count > 0)
            {
                this.ShowErrors(errorCollection);
            }
            else
            {
                this.ShowMessageWindow(
                    @"Проверка прошла успешно", "Синтаксическая проверка критерия",
                    MessageBoxServiceButton.Ok, MessageBoxServiceImage.Information);
            }
        }
        #endregion

        private RDelegateCommand m_TestAssignmentTemplateCommand;
        private RDelegateCommand m_TestTemplateCommand;
        private RDelegateCommand m_TestBlockCommand;
        private RDelegateCommand m_TestConditionBlockCommand;
        private RDelegateCommand m_TestSummaExpressionCommand;
        private RDelegateCommand m_AddAssignmentTemplateCommand;
        private RDelegateCommand m_DeleteAssignmentTemplateCommand;
        private RDelegateCommand m_AddUserAnalyticalSignCommand;
        private RDelegateCommand m_DeleteUserAnalyticalSignCommand;
        private RDelegateCommand m_MoveUpWireCommand;
        private RDelegateCommand m_MoveDownWireCommand;
        private RDelegateCommand m_DeleteWireCommand;
        private RDelegateCommand m_AddWireCommand;
        private RDelegateCommand m_AddWireAsCopyCommand;
        private RDelegateCommand m_AddWireSeparatorCommand;
        private RDelegateCommand m_EditWireCommand;
        private RDelegateCommand m_SearchWireCommand;
        private RDelegateCommand m_AddCardDetailTemplateCommand;
        private RDelegateCommand m_DeleteCardDetailTemplateCommand;
        private RDelegateCommand m_AddValidationRuleCommand;
        private RDelegateCommand m_DeleteValidationRuleCommand;
        private RDelegateCommand m_AddExchangeRateCommand;
        private RDelegateCommand m_DeleteExchangeRateCommand;
        private RDelegateCommand m_DeleteCurrencyReestrTemplateCommand;
        private RDelegateCommand m_AddCurrencyReestrTemplateCommand;
        private RDelegateCommand m_AddAccountCommand;
        private RDelegateCommand m_AddAccountAsCopyCommand;
        private RDelegateCommand m_DeleteAccountCommand;
        private RDelegateCommand m_AddSummaCommand;
        private RDelegateCommand m_AddSummaAsCopyCommand;
        private RDelegateCommand m_DeleteSummaCommand;
        private RDelegateCommand m_AddAccountDefinitionMethodCommand;
        private RDelegateCommand m_AddTaxAccountingDetailTemplateCommand;
        private RDelegateCommand m_DeleteTaxAccountingDetailTemplateCommand;
        private RDelegateCommand m_DeleteAccountDefinitionMethodCommand;
        private RAccountDefinitionMethod _selectedAccountDefinitionMethod;
        private RTypicalWire m_SelectedWire;
        private RTypicalAnalyticalSign m_SelectedTypicalUserAnalyticalSign;
        /// <summary>
        /// Signs replaced by UserAnalyticalSignEvaluationMethod, one for each subtype. They let a
        /// switch back restore the earlier data, and they are cleared whenever
        /// SelectedUserAnalyticalSign is set.
        /// </summary>
        private RTypicalAnalyticalSignAsDopInfo m_SavedTypicalUserAnalyticalSignAsDopInfo;
        private RTypicalAnalyticalSignAsExpression m_SavedTypicalUserAnalyticalSignAsExpression;
        /// <summary>
        /// True only during the sign swap in UserAnalyticalSignEvaluationMethod; the
        /// SelectedUserAnalyticalSign setter then skips its notifications.
        /// </summary>
        private bool m_DontRaiseEvents;
        /// <summary>
        /// Backing field for IsBringIntoViewSelectedSumma. The add and copy sum commands set it to
        /// false and then to true.
        /// </summary>
        private bool m_IsBringIntoViewSelectedSumma = false;
        private RCardDetailTemplate m_SelectedCardDetailTemplate;
        private RTypicalDocumentValidationRule m_SelectedValidationRule;
        private RCourseRateCriteriaDefinition m_SelectedCourseRateCriteriaDefinition;
        private RCurrencyReestrTemplate m_SelectedCurrencyReestrTemplate;
        private RTaxAccountingDetailTemplate m_SelectedTaxAccountingDetailTemplate;
        private RExchangeRatesCollection m_ExchangeRatesCollection;
        /// <summary>
        /// DopInfo type of the selected sign. It is 0 when the selected sign is not a DopInfo sign,
        /// and then AddInfoBaseRecordList is null.
        /// </summary>
        private decimal m_AnalyticalSignDopInfoType;
        private IDictionary<decimal, string> m_DopInfoTypes;
        /// <summary>
        /// Non-null only between the start of a wire search and ReleaseTempProvider. While it is
        /// set, the dialog cannot close.
        /// </summary>
        private IRSaveProvider m_TempProvider = null;
        private string m_CompiledTemplate;

        #region CompiledTemplate

        /// <summary>
        /// Written only by a successful ExecuteTestBlock and cleared when
        /// SelectedAssignmentTemplate changes.
        /// </summary>
        public string CompiledTemplate
        {
            get
            {
                return this.m_CompiledTemplate;
            }
            private set
            {
                this.m_CompiledTemplate = value;
                this.RaisePropertyChanged(() => this.CompiledTemplate);
            }
        }

        #endregion

        #region RateSummCollection

        /// <summary>
        /// Holds the same content as CoefficientSummCollection: RFinSummOld.Empty first, then the
        /// coefficient rows that are not deleted.
        /// </summary>
        public RFinSummCollectionOld RateSummCollection
        {
            get
            {
                RFinSummCollectionOld collection = new RFinSummCollectionOld();
                collection.Insert(0, RFinSummOld.Empty);
                foreach (RFinSummOld item in this.FinancialAccountingSxema.SummCollection)
                {
                    if (!item.Deleted && item.IsCurrencyCalculationMethodCoefficient)
                    {
                        collection.Add(item);
                    }
                }

                return collection;
            }
        }

        #endregion

        #region CurrencyReestrTemplateTypes

        #region SelectedCurrencyReestrTemplate

        /// <summary>
        /// CurrencyReestrTemplateTypes is announced before the selection itself, because which
        /// types are available depends on the selected template.
        /// </summary>
        public RCurrencyReestrTemplate SelectedCurrencyReestrTemplate
        {
            get
            {
                return this.m_SelectedCurrencyReestrTemplate;
            }
            set
            {
                this.m_SelectedCurrencyReestrTemplate = value;
                this.RaisePropertyChanged(() => this.CurrencyReestrTemplateTypes);
                RaisePropertyChanged(() => this.SelectedCurrencyReestrTemplate);
            }
        }

        #endregion
        /// <summary>
        /// Starts from all template types and removes each type used by another template that is
        /// not deleted. The selected template keeps its own type. Example: types X, Y and Z, with
        /// template X selected and template Y not selected, give X and Z. Each read returns a new
        /// dictionary.
        /// </summary>
        public IDictionary<RCurrencyReestrTemplateType, string> CurrencyReestrTemplateTypes
        {
            get
            {
                IDictionary<RCurrencyReestrTemplateType, string> dictionary =
                    new Dictionary<RCurrencyReestrTemplateType, string>(EnumUtility.GetDictionary<RCurrencyReestrTemplateType>());

                foreach (RCurrencyReestrTemplate template in this.FinancialAccountingSxema.CurrencyReestrTemplateCollection)
                {
                    if (!template.Deleted)
                    {
                        if (this.SelectedCurrencyReestrTemplate != template)
                        {
                            // Removing a type that an earlier template already removed does
                            // nothing, so two templates sharing one type cause no error here.
                            dictionary.Remove(template.CurrencyReestrTemplateType);
                        }
                    }
                }

                return dictionary;
            }
        }

        #region CurrencyReestrCodesInfo

        /// <summary>
        /// Standard collection of currency restriction codes, returned as is.
        /// </summary>
        public IStandardCollection CurrencyReestrCodesInfo
        {
            get
            {
                IStandardCollection cdlCollection = RStandardCollectionPull.GetStandardCollection(
                    RStandardCollectionTypes.DTS_CURR_RESTRICTION_CODES);

                return cdlCollection;
            }
        }

        #endregion

        #endregion

        #region DeleteCurrencyReestrTemplateCommand

        public ICommand DeleteCurrencyReestrTemplateCommand
        {
            get
            {
                if (this.m_DeleteCurrencyReestrTemplateCommand == null)
                {
                    this.m_DeleteCurrencyReestrTemplateCommand = new RDelegateCommand(
                        this.ExecuteDeleteCurrencyReestrTemplateCommand,
                        this.CanExecuteDeleteCurrencyReestrTemplateCommand);
                }

                return this.m_DeleteCurrencyReestrTemplateCommand;
            }
        }

        /// <summary>
        /// The template to delete comes from the command parameter, and an editable mode is
        /// required.
        /// </summary>
        private bool CanExecuteDeleteCurrencyReestrTemplateCommand(object param)
        {
            bool canExecute = ((this.IsCanEditObject) &&
                (param is RCurrencyReestrTemplate));

            return canExecute;
        }

        private void ExecuteDeleteCurrencyReestrTemplateCommand(object param)
        {
            if (this.CanExecuteDeleteCurrencyReestrTemplateCommand(param))
            {
                RCurrencyReestrTemplate template = param as RCurrencyReestrTemplate;
                // The template is only flagged as deleted, so its type becomes available again in
                // CurrencyReestrTemplateTypes.
                template.Deleted = true;
                this.SelectedCurrencyReestrTemplate = null;
            }
        }
        #endregion

        #region AddCurrencyReestrTemplateCommand

        public ICommand AddCurrencyReestrTemplateCommand
        {
            get
            {
                if (this.m_AddCurrencyReestrTemplateCommand == null)
                {
                    this.m_AddCurrencyReestrTemplateCommand = new RDelegateCommand(
                        this.ExecuteAddCurrencyReestrTemplateCommand,
                        this.CanExecuteAddCurrencyReestrTemplateCommand);
                }

                return this.m_AddCurrencyReestrTemplateCommand;
            }
        }

        /// <summary>
        /// With a template selected, its own type is also removed, and adding is allowed only if
        /// some type is still unused. Example: X is selected and Y is used; the types X and Z lose
        /// X, Z is left, and the command is enabled. With no selection, an editable mode is enough.
        /// </summary>
        private bool CanExecuteAddCurrencyReestrTemplateCommand(object param)
        {
            bool canExecute = this.IsCanEditObject;

            if (canExecute)
            {
                IDictionary<RCurrencyReestrTemplateType, string> dictionary =
                    this.CurrencyReestrTemplateTypes;

                if (this.SelectedCurrencyReestrTemplate != null)
                {
                    // This removal only changes the new dictionary returned by the property read
                    // above.
                    dictionary.Remove(this.SelectedCurrencyReestrTemplate.CurrencyReestrTemplateType);
                    canExecute = dictionary.Count != 0;
                }
            }
            return canExecute;
        }

        /// <summary>
        /// The template is added and selected before the available types are read. Because the new
        /// template is the selection, only the types of the other templates are excluded.
        /// </summary>
        private void ExecuteAddCurrencyReestrTemplateCommand(object param)
        {
            if (this.CanExecuteAddCurrencyReestrTemplateCommand(param))
            {
                RCurrencyReestrTemplate template = new RCurrencyReestrTemplate(this.FinancialAccountingSxema);
                template.New = true;
                this.FinancialAccountingSxema.CurrencyReestrTemplateCollection.Add(template);
                this.SelectedCurrencyReestrTemplate = template;

                IDictionary<RCurrencyReestrTemplateType, string> dictionary =
                    this.CurrencyReestrTemplateTypes;

                if (dictionary.Count > 0)
                {
                    foreach (RCurrencyReestrTemplateType item in dictionary.Keys)
                    {
                        // The first key in the dictionary's enumeration becomes the new template's
                        // type. If no type is left, the template keeps the type it was created
                        // with.
                        template.CurrencyReestrTemplateType = item;
                        break;
                    }
                }
            }
        }

        #endregion

        #region AddTaxAccountingDetailTemplateCommand

        public ICommand AddTaxAccountingDetailTemplateCommand
        {
            get
            {
                if (this.m_AddTaxAccountingDetailTemplateCommand == null)
                {
                    this.m_AddTaxAccountingDetailTemplateCommand = new RDelegateCommand(
                        this.ExecuteAddTaxAccountingDetailTemplateCommand,
                        this.CanExecuteAddTaxAccountingDetailTemplateCommand);
                }

                return this.m_AddTaxAccountingDetailTemplateCommand;
            }
        }

        private bool CanExecuteAddTaxAccountingDetailTemplateCommand(object param)
        {
            return this.IsCanEditObject;
        }

        private void ExecuteAddTaxAccountingDetailTemplateCommand(object param)
        {
            this.CanExecuteAddTaxAccountingDetailTemplateCommand(param);
        }
        #endregion

        #region DeleteTaxAccountingDetailTemplateCommand

        public ICommand DeleteTaxAccountingDetailTemplateCommand
        {
            get
            {
                if (this.m_DeleteTaxAccountingDetailTemplateCommand == null)
                {
                    this.m_DeleteTaxAccountingDetailTemplateCommand = new RDelegateCommand(
                        this.ExecuteDeleteTaxAccountingDetailTemplateCommand,
                        this.CanExecuteDeleteTaxAccountingDetailTemplateCommand);
                }

                return this.m_DeleteTaxAccountingDetailTemplateCommand;
            }
        }

        /// <summary>
        /// The tax detail template to delete comes from the command parameter, and an editable mode
        /// is required.
        /// </summary>
        private bool CanExecuteDeleteTaxAccountingDetailTemplateCommand(object param)
        {
            bool canExecute = ((this.IsCanEditObject) &&
                (param is RTaxAccountingDetailTemplate));

            return canExecute;
        }

        private void ExecuteDeleteTaxAccountingDetailTemplateCommand(object param)
        {
            if (this.CanExecuteDeleteTaxAccountingDetailTemplateCommand(param))
            {
                RTaxAccountingDetailTemplate template = param as RTaxAccountingDetailTemplate;
                template.Deleted = true;
                // The template is only flagged as deleted and stays in its collection; the
                // selection is then cleared.
                this.SelectedTaxAccountingDetailTemplate = null;
            }
        }
        #endregion

        #region TaxAccountingDetailTemplateClientSearchMethods

        public IDictionary<RClientSearchMethod, string> TaxAccountingDetailTemplateClientSearchMethods
        {
            get
            {
                IDictionary<RClientSearchMethod, string> dictionary =
                   new Dictionary<RClientSearchMethod, string>(EnumUtility.GetDictionary<RClientSearchMethod>());

                // The None entry is removed from a copy, so it is not offered as a choice and the
                // dictionary from EnumUtility stays unchanged.
                dictionary.Remove(RClientSearchMethod.None);

                return dictionary;
            }
        }
        #endregion

        #region IncomeDateSearchMethods

        public IDictionary<RIncomeDateSearchMethod, string> IncomeDateSearchMethods
        {
            get
            {
                IDictionary<RIncomeDateSearchMethod, string> dictionary =
                   new Dictionary<RIncomeDateSearchMethod, string>(EnumUtility.GetDictionary<RIncomeDateSearchMethod>());

                // As with the client search methods, None is removed from a copy of the enum
                // dictionary.
                dictionary.Remove(RIncomeDateSearchMethod.None);

                return dictionary;
            }
        }

        #endregion

        #region TaxProfitCodesCollection

        /// <summary>
        /// Lists the name and comment of each code in TaxReference.TaxProfitCodes, rebuilt on every
        /// read.
        /// </summary>
        public INamedValueCollection TaxProfitCodesCollection
        {
            get
            {
                NamedValueCollection namedValueCollection = new NamedValueCollection();
                foreach (RTaxProfitCode tuneObject in TaxReference.TaxProfitCodes)
                {
                    namedValueCollection.Add(new NamedValue(tuneObject.Name, tuneObject.Comment));
                }
                return namedValueCollection;
            }
        }

        #endregion

        #region DeleteAccountCommand

        public ICommand DeleteAccountCommand
        {
            get
            {
                if (this.m_DeleteAccountCommand == null)
                {
                    this.m_DeleteAccountCommand = new RDelegateCommand(
                        this.ExecuteDeleteAccountCommand,
                        this.CanExecuteDeleteAccountCommand);
                }

                return this.m_DeleteAccountCommand;
            }
        }

        /// <summary>
        /// The account to delete comes from the command parameter, and an editable mode is
        /// required.
        /// </summary>
        private bool CanExecuteDeleteAccountCommand(object param)
        {
            bool canExecute = ((this.IsCanEditObject) &&
                (param is RAccountDefinition));

            return canExecute;
        }

        private void ExecuteDeleteAccountCommand(object param)
        {
            if (this.CanExecuteDeleteAccountCommand(param))
            {
                RAccountDefinition accDef = param as RAccountDefinition;
                // The account is only flagged as deleted. Setting SelectedAccount to null also
                // clears SelectedAccountDefinitionMethod.
                accDef.Deleted = true;
                this.SelectedAccount = null;
            }
        }
        #endregion

        #region AddAccountAsCopyCommand

        public ICommand AddAccountAsCopyCommand
        {
            get
            {
                if (this.m_AddAccountAsCopyCommand == null)
                {
                    this.m_AddAccountAsCopyCommand = new RDelegateCommand(
                        this.ExecuteAddAccountAsCopyCommand,
                        this.CanExecuteAddAccountAsCopyCommand);
                }

                return this.m_AddAccountAsCopyCommand;
            }
        }

        private bool CanExecuteAddAccountAsCopyCommand(object param)
        {
            return this.IsCanEditObject && (param is RAccountDefinition);
        }

        private void ExecuteAddAccountAsCopyCommand(object param)
        {
            if (this.CanExecuteAddAccountAsCopyCommand(param))
            {
                RAccountDefinition account = param as RAccountDefinition;
                // The clone is marked New and added as a separate account, then selected, which
                // clears the selected method.
                RAccountDefinition newAccount = account.Clone() as RAccountDefinition;
                newAccount.New = true;
                this.FinancialAccountingSxema.AccountDefinitionCollection.Add(newAccount);
                this.SelectedAccount = newAccount;
            }
        }
        #endregion

        #region AddAccountCommand

        public ICommand AddAccountCommand
        {
            get
            {
                if (this.m_AddAccountCommand == null)
                {
                    this.m_AddAccountCommand = new RDelegateCommand(
                        this.ExecuteAddAccountCommand,
                        this.CanExecuteAddAccountCommand);
                }

                return this.m_AddAccountCommand;
            }
        }

        private bool CanExecuteAddAccountCommand(object param)
        {
            return this.IsCanEditObject;
        }

        private void ExecuteAddAccountCommand(object param)
        {
            if (this.CanExecuteAddAccountCommand(param))
            {
                // A new empty account definition is added to the schema and selected.
                RAccountDefinition accountDefinition = new RAccountDefinition(this.FinancialAccountingSxema);
                accountDefinition.New = true;
                this.FinancialAccountingSxema.AccountDefinitionCollection.Add(accountDefinition);
                this.SelectedAccount = accountDefinition;
            }
        }
        #endregion

        #region DeleteSummaCommand

        public ICommand DeleteSummaCommand
        {
            get
            {
                if (this.m_DeleteSummaCommand == null)
                {
                    this.m_DeleteSummaCommand = new RDelegateCommand(
                        this.ExecuteDeleteSummaCommand,
                        this.CanExecuteDeleteSummaCommand);
                }

                return this.m_DeleteSummaCommand;
            }
        }

        /// <summary>
        /// Base rows (IsBase) cannot be deleted, whatever the mode.
        /// </summary>
        private bool CanExecuteDeleteSummaCommand(object param)
        {
            RFinSummOld summaRow = param as RFinSummOld;
            return this.IsCanEditObject && (summaRow != null) && !summaRow.IsBase;
        }

        private void ExecuteDeleteSummaCommand(object param)
        {
            if (this.CanExecuteDeleteSummaCommand(param))
            {
                RFinSummOld summaRow = param as RFinSummOld;
                // The row is only flagged as deleted. SummCollection and the other sum lists skip
                // it the next time they are read.
                summaRow.Deleted = true;
                this.SelectedSumma = null;
            }
        }
        #endregion

        #region AddSummaAsCopyCommand

        public RDelegateCommand AddSummaAsCopyCommand
        {
            get
            {
                if (this.m_AddSummaAsCopyCommand == null)
                {
                    this.m_AddSummaAsCopyCommand = new RDelegateCommand(
                        this.ExecuteAddSummaAsCopyCommand,
                        this.CanExecuteAddSummaAsCopyCommand);
                }

                return this.m_AddSummaAsCopyCommand;
            }
        }

        private bool CanExecuteAddSummaAsCopyCommand(object param)
        {
            return this.IsCanEditObject && (param is RFinSummOld);
        }

        private void ExecuteAddSummaAsCopyCommand(object param)
        {
            if (this.CanExecuteAddSummaAsCopyCommand(param))
            {
                RFinSummOld summaRow = param as RFinSummOld;
                // The clone is marked New, added and selected. The bring-into-view flag is then
                // set to false and back to true, so the change is announced even if the flag was
                // already true.
                RFinSummOld newSummaRow = summaRow.Clone() as RFinSummOld;
                newSummaRow.New = true;
                this.FinancialAccountingSxema.SummCollection.Add(newSummaRow);
                this.SelectedSumma = newSummaRow;
                this.m_IsBringIntoViewSelectedSumma = false;
                this.RaisePropertyChanged(() => this.IsBringIntoViewSelectedSumma);
                this.m_IsBringIntoViewSelectedSumma = true;
                this.RaisePropertyChanged(() => this.IsBringIntoViewSelectedSumma);
            }
        }
        #endregion

        #region AddSummaCommand

        public ICommand AddSummaCommand
        {
            get
            {
                if (this.m_AddSummaCommand == null)
                {
                    this.m_AddSummaCommand = new RDelegateCommand(
                        this.ExecuteAddSummaCommand,
                        this.CanExecuteAddSummaCommand);
                }

                return this.m_AddSummaCommand;
            }
        }

        private bool CanExecuteAddSummaCommand(object param)
        {
            return this.IsCanEditObject;
        }

        private void ExecuteAddSummaCommand(object param)
        {
            if (this.CanExecuteAddSummaCommand(param))
            {
                // Besides selecting the new row, this announces SummCollection and
                // SummCollectionWithEmpty, because those lists are rebuilt on every read and would
                // otherwise not show the row.
                RFinSummOld summaRow = new RFinSummOld(this.FinancialAccountingSxema);
                summaRow.New = true;
                this.FinancialAccountingSxema.SummCollection.Add(summaRow);
                this.RaisePropertyChanged(() => this.SummCollection);
                this.RaisePropertyChanged(() => this.SummCollectionWithEmpty);
                this.SelectedSumma = summaRow;
                // Setting the flag to false and then true with a notification each time makes the
                // view see a change even when the flag was already true, so the new row is
                // scrolled into view.
                this.m_IsBringIntoViewSelectedSumma = false;
                this.RaisePropertyChanged(() => this.IsBringIntoViewSelectedSumma);
                this.m_IsBringIntoViewSelectedSumma = true;
                this.RaisePropertyChanged(() => this.IsBringIntoViewSelectedSumma);
            }
        }
        #endregion

        /// <summary>
        /// Has no setter. Only the add and copy sum commands change it, by setting the backing
        /// field directly.
        /// </summary>
        public bool IsBringIntoViewSelectedSumma
        {
            get
            {
                return this.m_IsBringIntoViewSelectedSumma;
            }
        }

        #region TestSummaExpressionCommand

        public ICommand TestSummaExpressionCommand
        {
            get
            {
                if (this.m_TestSummaExpressionCommand == null)
                {
                    this.m_TestSummaExpressionCommand = new RDelegateCommand(
                        this.ExecuteTestSummaExpressionCommand,
                        this.CanExecuteTestSummaExpressionCommand);
                }

                return this.m_TestSummaExpressionCommand;
            }
        }

        /// <summary>
        /// Requires an editable mode, a sum row as the parameter, and a non-empty Formula.
        /// </summary>
        private bool CanExecuteTestSummaExpressionCommand(object param)
        {
            RFinSummOld summaRow = param as RFinSummOld;
            bool canExecute = this.IsCanEditObject
                && (summaRow != null) && !string.IsNullOrEmpty(summaRow.Formula);

            return canExecute;

        }

        private void ExecuteTestSummaExpressionCommand(object param)
        {
            if (this.CanExecuteTestSummaExpressionCommand(param))
            {
                RFinSummOld summaRow = param as RFinSummOld;
                // The expression type is the calculation method's numeric value plus one. For
                // example, a method with value 1 is checked as type 2, the same as
                // TestBlockCommand.
                this.ExecuteTestBlock(summaRow.Formula, (int)summaRow.CalculationMethod + 1, RPrimitiveTypes.Integer);
            }
        }
        #endregion
    }
}
