/*
 * Edits one audit rule for a type: its state, its condition tree of audit and no-audit results,
 * and its saving or deletion. One constructor reloads an existing rule by ID, copies it when
 * opened for creation, and loads its condition tree. If that tree is not found, it switches to an
 * error display and drops editing to read-only. The other constructor builds a new, non-standard,
 * disabled rule for a type. Two commands turn an else node into an object node with a true or
 * false result, and saving writes the rule, marked deleted in delete mode, unless the mode is
 * read-only.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Audit;
using QUARATOR.TypeManager.Report;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.TypeManager.Report.Layout;

using QUARATOR.TypeManager;
using System.Linq.Expressions;

namespace QUARATOR.ViewModel.TypeManager
{
    public class AuditRuleViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        private QUARATOR.Core.Metadata.Audit.AuditRule m_AuditRule;
        private RDelegateCommand m_AuditableCommand;
        private RDelegateCommand m_NoAuditableCommand;
        private RBaseConditionTreeNode m_SelectedNode;
        /// <summary>
        /// While this flag is set, AuditRule returns null instead of the rule.
        /// </summary>
        private bool m_bReturnNullValidationRule;
        /// <summary>
        /// Set when the rule's condition tree could not be found; it switches the tree and error
        /// visibility properties.
        /// </summary>
        private bool m_bIsConditionTreeDestroyed;
        private string m_sErrorMessage;



        #region Конструкторы
        public AuditRuleViewModel(QUARATOR.Activity.Core.IActivity activity, ViewModelEditMode editMode, IAuditRule auditRule)
            : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;

            EditMode = editMode;

            // The rule is reloaded by the ID of the rule passed in, so edits go to this new object
            // rather than to the caller's.
            m_AuditRule = new QUARATOR.Core.Metadata.Audit.AuditRule(((IBDObjectReference)auditRule).ID, true); 
            
            // A positive ID in CreateObject mode means a new rule is created from an existing one,
            // so the loaded rule goes through CreateNewAsCopy before editing.
            if ((((IBDObjectReference)auditRule).ID > 0) && (editMode == ViewModelEditMode.CreateObject))
            {
                m_AuditRule.CreateNewAsCopy();
            }

            IConditionTree conditionTree = m_AuditRule.ConditionTree;
            try
            {
                // Only a tree that is not new is loaded from storage.
                if (!conditionTree.New)
                {
                    conditionTree.Load();
                }
            }
            catch (RConditionTreeNotFoundException)
            {
                // The message reads the tree ID before the tree is set to null, since afterwards
                // there would be no tree to read it from. Edit mode then drops to read-only; other
                // modes stay as they were.
                ErrorMessage = string.Format("Не найдено дерево выбора с идентификатором {0}", Convert.ToInt64(m_AuditRule.ConditionTree.ID));
                m_AuditRule.ConditionTree = null;
                if (this.EditMode == ViewModelEditMode.EditObject)
                {
                    this.EditMode = ViewModelEditMode.ReadObject;
                }
                m_bIsConditionTreeDestroyed = true;
            }

            try
            {
                IReport report = Report;
            }
            catch (Exception ex)
            {
                Report = null;
                ShowErrors(ex);
            }

            // The title requires the rule's TypeDeclaration to implement IName.
            this.Title = "Настройка правила аудирования для типа " + ((IName)AuditRule.TypeDeclaration).Name;
        }
        
        //Создаем объект
        public AuditRuleViewModel(QUARATOR.Activity.Core.IActivity activity, QUARATOR.Business.TypeManager.IType typeDecl, RObjectStandardTypes ruleType)
            : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;

            // A rule object is built from the type only when ruleType is -21; the lines after it
            // mark the rule as new, not standard and disabled.
            if ((long)ruleType == -21L)
            {
                m_AuditRule = new QUARATOR.Core.Metadata.Audit.AuditRule(typeDecl,true);
            }

            m_AuditRule.New = true;
            m_AuditRule.IsStandard = false;
            m_AuditRule.State = AuditRuleState.Disabled;

            EditMode = ViewModelEditMode.CreateObject;
            this.Title = "Настройка правила аудирования для типа " + ((IName)AuditRule.TypeDeclaration).Name;
        }
        #endregion



        #region Свойства
        /// <summary>
        /// Выбранный узел дерева выбора
        /// </summary>
        public RBaseConditionTreeNode SelectedNode
        {
            get
            {
                return m_SelectedNode;
            }
            set
            {
                m_SelectedNode = value;
                RaisePropertyChanged(() => SelectedNode);
            }
        }
        #endregion
    
        #region Команды
        /// <summary>
        /// Команда установ значения в истину
        /// </summary>
        public ICommand AuditCommand
        {
            get
            {
                if (m_AuditableCommand == null)
                {
                    m_AuditableCommand = new RDelegateCommand(ExecuteAuditCommand, CanExecuteAuditCommand);
                }
                return m_AuditableCommand;
            }
        }

        /// <summary>
        /// проверка может ли команда выполняться
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool CanExecuteAuditCommand(object param)
        {
            // Enabled only for an else node, and only in create or edit mode; NoAuditCommand uses
            // the same check.
            RElseNode node = param as RElseNode;
            return node != null && (this.IsNewObject || this.IsEditObject);
        }

        /// <summary>
        /// выполнение команды назначения элементу значения истины
        /// </summary>
        /// <param name="param"></param>
        private void ExecuteAuditCommand(object param)
        {
            if (CanExecuteAuditCommand(param))
            {
                RElseNode node = param as RElseNode;
                // Builds an object node from the else node with the rule's TrueResult. The new
                // node is not stored here, so any effect on the tree comes from the RObjectNode
                // constructor.
                RObjectNode resNode = new RObjectNode(node, QUARATOR.Core.Metadata.Audit.AuditRule.TrueResult);
            }
        }

        /// <summary>
        /// Команда установа значения ложь
        /// </summary>
        public ICommand NoAuditCommand
        {
            get
            {
                if (m_NoAuditableCommand == null)
                {
                    m_NoAuditableCommand = new RDelegateCommand(ExecuteNoAuditCommand, CanExecuteAuditCommand);
                }
                return m_NoAuditableCommand;
            }
        }


        /// <summary>
        /// выполнение команды назначения элементу значения лжи
        /// </summary>
        /// <param name="param"></param>
        private void ExecuteNoAuditCommand(object param)
        {
            if (CanExecuteAuditCommand(param))
            {
                RElseNode node = param as RElseNode;
                // Same as the audit command, but with FalseResult.
                RObjectNode resNode = new RObjectNode(node, QUARATOR.Core.Metadata.Audit.AuditRule.FalseResult);
            }
        }


        /// <summary>
        /// Проверка выполнения команды добавления
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool CanExecuteAddItemCommand(object param)
        {
            RElseNode node = param as RElseNode;
            return node != null && (this.IsNewObject || this.IsEditObject);
        }
        #endregion

        #region Прочие свойства


        public IDictionary<AuditRuleState,string> States
        {
            get
            {
                // A fresh dictionary of AuditRuleState values and their texts is built on every
                // read.
                IDictionary<AuditRuleState, string> states = QUARATOR.Core.EnumUtility.GetDictionary<AuditRuleState>();
                return states;
            }
        }
        /// <summary>
        /// Выбранный ТО из отчета
        /// </summary>
        public ITypicalOperation ReportSelectOperation
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region Обработка команд модели представления

        protected override void ValidateCommands()
        {
            base.ValidateCommands();
            // Commands are created only when first read, so only existing ones re-query
            // CanExecute.
            if (null != m_AuditableCommand)
            {
                m_AuditableCommand.RaiseCanExecuteChanged();
            }
            if (null != m_NoAuditableCommand)
            {
                m_NoAuditableCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region Специфичные свойства

        /// <summary>
        /// Отчет
        /// </summary>
        public QUARATOR.Business.TypeManager.Report.IReport Report
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Правило аудирования
        /// </summary>
        public IAuditRule AuditRule
        {
            get
            {
                if (m_bReturnNullValidationRule)
                    return null;
                else
                    return m_AuditRule;
            }
        }

        /// <summary>
        /// Видимость отчета
        /// </summary>
        public Visibility IsReportVisible
        {
            get
            {
                // Visible only when the rule implements IReportBasedValidationRule; a null
                // AuditRule gives Collapsed.
                if (AuditRule is QUARATOR.Core.Metadata.IReportBasedValidationRule)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;

            }
        }

        /// <summary>
        /// Видимость деревьев выбора
        /// </summary>
        public Visibility IsConditionTreeVisible
        {
            get
            {
                // The tree and its error message are shown as opposites, switched by the same
                // flag.
                if (m_bIsConditionTreeDestroyed)
                    return Visibility.Collapsed;
                else 
                    return Visibility.Visible;
              
            }
        }


        /// <summary>
        /// Видимость ошибки не загрузившегося ДВ
        /// </summary>
        public Visibility IsErrorConditionTreeVisible
        {
            get
            {
                if (m_bIsConditionTreeDestroyed)
                    return Visibility.Visible;
                else 
                    return Visibility.Collapsed;
              
            }
        }

        /// <summary>
        /// Сообщение об ошибке загрузки ДВ
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return m_sErrorMessage;
            }
            // The private setter raises change notification so the bound error text updates; only
            // the constructor sets it.
            private set
            {
                m_sErrorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// доступность галки стандартный
        /// </summary>
        public bool IsStandardEnabled
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Логика сохранения


        protected override void VirtOnSave(Common.IRSaveProvider provider, object okCommandParam)
        {
            if (EditMode != QUARATOR.ViewModel.Core.ViewModelEditMode.ReadObject)
            {
                // Delete mode marks the rule Deleted and goes through the same Save. Read mode
                // writes nothing, and the base step runs in every mode.
                if (this.EditMode == QUARATOR.ViewModel.Core.ViewModelEditMode.DeleteObject)
                {
                    m_AuditRule.Deleted=true;
                }
                m_AuditRule.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }

        protected override void OnClose()
        {
            // Drops the rule reference when the window closes, before the base close logic runs.
            this.m_AuditRule = null;
            base.OnClose();
        }

        protected override bool OnCanOkCommand()
        {
            // Delete mode enables OK even without pending changes, since deleting edits nothing;
            // in other modes the rule must report NeedToSave.
            return base.OnCanOkCommand() && (m_AuditRule.NeedToSave || EditMode == ViewModelEditMode.DeleteObject);
        }

        #endregion
    }
}
