/*
 * Edits a tree-condition validation rule, including its report-based kind. Each constructor builds
 * its own rule object: either from an existing rule's ID, turned into a copy when adding, or fresh
 * for a type. For rules that are not new, OnInitialize loads the condition tree and reads the
 * report. If the tree is missing, it shows a message instead of the tree and drops Edit to
 * ViewOnly. Three commands add error, warning or info results under an else node. VirtOnSave marks
 * deletion and saves, and OnClose releases the rule.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq.Expressions;
using System.Collections;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.ValidationRule;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.Core.RObjectList;
using QUARATOR.Business.TypeManager;
using QUARATOR.View.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.ViewModel.TypeManager
{
    public class TreeConditionValidationRuleViewModel : RBaseEditablePhaseViewModel
    {
        #region Private members

        /// <summary>
        /// Filled the first time ReportSelectOperation is read, and reused after that.
        /// </summary>
        private ITypicalOperation m_ReportSelectOperation;
        private TreeConditionValidationRule m_ValidationRule;
        private RDelegateCommand m_AddErrorCommand;
        private RDelegateCommand m_AddWarningCommand;
        private RDelegateCommand m_AddInfoCommand;
        private RBaseConditionTreeNode m_SelectedNode;
        /// <summary>
        /// While this is true, ValidationRule returns null; only the Report setter sets it, and
        /// only around one change notification.
        /// </summary>
        private bool m_bReturnNullValidationRule;
        /// <summary>
        /// Set when the stored condition tree cannot be found; it switches both tree visibility
        /// properties.
        /// </summary>
        private bool m_bIsConditionTreeDestroyed;
        private String m_sErrorMessage;

        #endregion

        #region Public methods and constructors

        /// <summary>
        /// Only the passed rule's ID is kept: a new object of the matching kind is built from it,
        /// report-based when the passed rule implements IReportBasedValidationRule.
        /// </summary>
        public TreeConditionValidationRuleViewModel(IActivity activity, ViewModelEditMode editMode, IValidationRule validationRule) : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
            EditMode = editMode;
            if (validationRule is IReportBasedValidationRule)
            {
                this.m_ValidationRule = new TreeCondtionReportBasedValidationRule(validationRule.ID, true);
            }
            else
            {
            this.m_ValidationRule = new TreeConditionValidationRule(validationRule.ID, true);
            }
            // Adding from a rule that is already stored (ID above 0) turns the loaded rule into a
            // new copy, so the source rule is not edited.
            if (validationRule.ID > 0 && editMode == ViewModelEditMode.Add)
            {
                this.m_ValidationRule.CreateNewAsCopy();
            }
            // Outside debug environments a new rule cannot be standard; for example, a copy of a
            // standard rule made in Add mode becomes non-standard.
            if (this.m_ValidationRule.New && !REnvironment.Current.IsDebug)
            {
                this.m_ValidationRule.IsStandard = false;
            }
        }

        /// <summary>
        /// The rule kind picks the class, and report-based rules are also set to check after
        /// saving. Every rule built here is new and enabled, takes IsStandard from the type, and
        /// opens in Add mode.
        /// </summary>
        public TreeConditionValidationRuleViewModel(IActivity activity, IType typeDecl, RObjectStandardTypes ruleType)
            : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
            if (ruleType == RObjectStandardTypes.TreeConditionValidationRule)
            {
                m_ValidationRule = new TreeConditionValidationRule(typeDecl, true);
            }
            else if (ruleType == RObjectStandardTypes.TreeConditionReportBasedValidationRule)
            {
                m_ValidationRule = new TreeCondtionReportBasedValidationRule(typeDecl, true);
                m_ValidationRule.New = true;
                m_ValidationRule.IsCheckAfterSaving = true;
            }
            m_ValidationRule.New = true;
            m_ValidationRule.IsStandard = typeDecl.IsStandard;
            m_ValidationRule.State = ValidationRuleState.Enabled;
            this.EditMode = ViewModelEditMode.Add;
        }


        protected override void OnInitialize()
        {
            // Rules being added have nothing stored yet, so the tree and report are read only in
            // the other modes.
            if (this.EditMode != ViewModelEditMode.Add)
            {
                IConditionTree conditionTree = this.m_ValidationRule.ConditionTree;
                try
                {
                    // A new tree has nothing to load, so Load runs only for a tree that already
                    // exists.
                    if (!conditionTree.New)
                    {
                        conditionTree.Load();
                    }
                }
                catch (RConditionTreeNotFoundException ex)
                {
                    // The message must be built before the next line clears the tree, because it
                    // still reads the tree's ID. Edit then drops to ViewOnly so VirtOnSave skips
                    // the save, while Delete mode is kept.
                    this.ErrorMessage = String.Format("Не найдено дерево выбора с идентификатором {0}", Convert.ToInt64(this.m_ValidationRule.ConditionTree.ID));
                    this.m_ValidationRule.ConditionTree = null;
                    if (this.EditMode == ViewModelEditMode.Edit)
                    {
                        this.EditMode = ViewModelEditMode.ViewOnly;
                    }
                    this.m_bIsConditionTreeDestroyed = true;
                }
                try
                {
                    // The report is read only so that any exception it throws is caught here; on
                    // failure the setter clears the report and the error is shown, and
                    // initialization continues.
                    var err = Report;
                }
                catch (Exception ex)
                {
                    Report = null;
                    ShowErrors(ex);
                }
            }
            this.Title = "Настройка правила проверки для типа " + ValidationRule.TypeDeclaration.Name;
            base.OnInitialize();
        }

        public RBaseConditionTreeNode SelectedNode
        {
            get
            {
                return this.m_SelectedNode;
            }
            set
            {
                this.m_SelectedNode = value;
                this.RaisePropertyChanged(() => this.SelectedNode);
            }
        }

        /// <summary>
        /// All three add commands are created on first read and share one CanExecute check.
        /// </summary>
        public ICommand AddErrorCommand
        {
            get
            {
                if (this.m_AddErrorCommand == null)
                {
                    this.m_AddErrorCommand = new RDelegateCommand(ExecuteAddErrorCommand, CanExecuteAddItemCommand);
                }
                return m_AddErrorCommand;
            }
        }

        public ICommand AddWarningCommand
        {
            get
            {
                if (this.m_AddWarningCommand == null)
                {
                    this.m_AddWarningCommand = new RDelegateCommand(ExecuteAddWarningCommand, CanExecuteAddItemCommand);
                }
                return m_AddWarningCommand;
            }
        }

        public ICommand AddInfoCommand
        {
            get
            {
                if (this.m_AddInfoCommand == null)
                {
                    this.m_AddInfoCommand = new RDelegateCommand(ExecuteAddInfoCommand, CanExecuteAddItemCommand);
                }
                return m_AddInfoCommand;
            }
        }

        /// <summary>
        /// True only when the parameter is an else node of the tree and the rule is new or being
        /// edited.
        /// </summary>
        private bool CanExecuteAddItemCommand(Object param)
        {
            RElseNode nd = param as RElseNode;
            return nd != null && (this.IsNewObject || this.IsEditObject);
        }

        private void ExecuteAddErrorCommand(Object param)
        {
            // The check is repeated because Execute can be called without CanExecute having been
            // asked first.
            if (this.CanExecuteAddItemCommand(param))
            {
                RElseNode nd = param as RElseNode;
                // Each new result is a plain-text message with code TEXT and a default text in its
                // first parameter, so the created result must have at least one parameter.
                ValidationRuleResult vrr = m_ValidationRule.CreateValidationRuleResult();
                vrr.ErrorLevel = ErrorLevel.Error;
                vrr.ErrorCode = "TEXT";
                vrr.Parameters[0].Value = "Ошибка";
                this.AddNewItem(vrr, nd);
            }
        }

        private void ExecuteAddWarningCommand(Object param)
        {
            if (this.CanExecuteAddItemCommand(param))
            {
                RElseNode nd = param as RElseNode;
                ValidationRuleResult vrr = m_ValidationRule.CreateValidationRuleResult();
                vrr.ErrorLevel = ErrorLevel.Warning;
                vrr.ErrorCode = "TEXT";
                vrr.Parameters[0].Value = "Предупреждение";
                this.AddNewItem(vrr, nd);
            }
        }

        private void ExecuteAddInfoCommand(Object param)
        {
            if (this.CanExecuteAddItemCommand(param))
            {
                RElseNode nd = param as RElseNode;
                ValidationRuleResult vrr = m_ValidationRule.CreateValidationRuleResult();
                vrr.ErrorLevel = ErrorLevel.Info;
                vrr.ErrorCode = "TEXT";
                vrr.Parameters[0].Value = "Сообщение";
                this.AddNewItem(vrr, nd);
            }
        }

        #endregion

        #region Public properties

        public IDictionary<ValidationRuleState, String> States
        {
            get
            {
                // A new dictionary of all states is built on each read.
                IDictionary<ValidationRuleState, String> dict = EnumUtility.GetDictionary<ValidationRuleState>();
                return dict;
            }
        }


        public ITypicalOperation ReportSelectOperation
        {
            get
            {
                if (m_ReportSelectOperation == null)
                {
                    m_ReportSelectOperation = RTypicalOperation.GetOperation(1152L);
                }
                return m_ReportSelectOperation;
            }
        }

        #region Private methods

        /// <summary>
        /// The item goes both into the rule's result list and into the tree: the new RObjectNode
        /// gets elseNode as its parent argument and is not kept here.
        /// </summary>
        private void AddNewItem(ValidationRuleResult item, RElseNode elseNode)
        {
            this.m_ValidationRule.ValidationRuleResults.Add(item);

            new RObjectNode(elseNode, item);
        }

        /// <summary>
        /// Процедура обновления состояния комманд
        /// </summary>
        protected override void ValidateCommands()
        {
            // Commands that were never created have no bindings to notify, so only those that
            // exist are refreshed.
            base.ValidateCommands();
            if (this.m_AddErrorCommand != null)
            {
                this.m_AddErrorCommand.RaiseCanExecuteChanged();
            }
            if (this.m_AddWarningCommand != null)
            {
                this.m_AddWarningCommand.RaiseCanExecuteChanged();
            }
            if (this.m_AddInfoCommand != null)
            {
                this.m_AddInfoCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion
        #endregion

        #region Public properties

        public IReport Report
        {
            get
            {
                IReport retVal = null;
                // Rules that are not report-based have no report, so this returns null.
                IReportBasedValidationRule rptRule = this.m_ValidationRule as IReportBasedValidationRule;
                if(rptRule!=null)
                {
                    retVal = rptRule.Report;
                }
                return retVal;
            }
            set
            {
                // For plain tree rules the setter does nothing, not even raise a notification.
                TreeCondtionReportBasedValidationRule rptRule = this.m_ValidationRule as TreeCondtionReportBasedValidationRule;
                if (rptRule != null)
                {
                    // A report chosen by its ID is not loaded yet, and the rule keeps its short name.
                    rptRule.Report = value == null ? null : CydaLixReport.GetReport(value.ID);
                    this.RaisePropertyChanged(() => this.Report);
                    // Bindings first see ValidationRule become null and then return, which makes
                    // them read the same rule object again with its new report. The finally block
                    // makes sure the flag is reset even if a handler throws.
                    try
                    {
                        m_bReturnNullValidationRule = true;
                        this.RaisePropertyChanged(() => this.ValidationRule);
                    }
                    finally
                    {
                        m_bReturnNullValidationRule = false;
                    }
                    this.RaisePropertyChanged(() => this.ValidationRule);
                }
            }
        }

        public IValidationRule ValidationRule
        {
            get
            {
                if (!m_bReturnNullValidationRule)
                    return this.m_ValidationRule;
                else
                    return null;
            }
        }

        public Visibility IsReportVisible
        {
            get
            {
                // This reads the ValidationRule getter, so while the Report setter has it
                // returning null, this returns Collapsed.
                if (this.ValidationRule is IReportBasedValidationRule)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// This and IsErrorConditionTreeVisible are exact opposites: either the tree or its error
        /// message is shown.
        /// </summary>
        public Visibility IsConditionTreeVisible
        {
            get
            {
                if (this.m_bIsConditionTreeDestroyed)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public Visibility IsErrorConditionTreeVisible
        {
            get
            {
                if (this.m_bIsConditionTreeDestroyed)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        public String ErrorMessage
        {
            get
            {
                return m_sErrorMessage;
            }
            // Set only in OnInitialize, when the condition tree is not found.
            private set
            {
                this.m_sErrorMessage = value;
                this.RaisePropertyChanged(() => this.ErrorMessage);
            }
        }

        public Boolean IsStandardEnabled
        {
            get
            {
                // Enabled only for a new rule on a standard type; a rule that is not new, or a new
                // rule on a non-standard type, gives false.
                Boolean enabled = false;
                if (this.ValidationRule.New)
                {
                    enabled = true;
                    if (!this.ValidationRule.TypeDeclaration.IsStandard)
                    {
                        enabled = false;
                    }
                }
                return enabled;
            }
        }
        #endregion

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // ViewOnly saves nothing, while Delete saves through the same Save call after setting
            // Deleted. The base save runs in every mode.
            if (this.EditMode != ViewModelEditMode.ViewOnly)
            {
                if (this.EditMode == ViewModelEditMode.Delete)
                {
                    this.m_ValidationRule.Deleted = true;
                }

                this.m_ValidationRule.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }

        protected override void OnClose()
        {
            // After this, members that read m_ValidationRule no longer have a rule to work with.
            this.m_ValidationRule = null;
            base.OnClose();
        }

        /// <summary>
        /// Состояние для команды "ОК"
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            // OK is enabled when the base allows it and the rule has changes to save. In Delete
            // mode, changes are not required.
            return base.OnCanOkCommand() && (this.m_ValidationRule.NeedToSave || this.EditMode == ViewModelEditMode.Delete);
        }
    }
}
