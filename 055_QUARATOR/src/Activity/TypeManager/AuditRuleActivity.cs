/*
 * Activity that opens the audit rule editor window and decides how its view model is built. One
 * constructor prepares a new rule for a type and rule kind. The other opens an existing rule in a
 * given edit mode. OnGetViewModel tells these apart by whether a rule was supplied.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.View.TypeManager;
using QUARATOR.ViewModel.TypeManager;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Audit;


namespace QUARATOR.Activity.TypeManager
{
    public class AuditRuleActivity : QUARATOR.Activity.Core.RBasePhaseActivity
    {
        #region Поля

        private QUARATOR.ViewModel.Core.ViewModelEditMode m_EditMode;
        private QUARATOR.Business.TypeManager.IType m_TypeDecl;
        private QUARATOR.Core.Metadata.Audit.IAuditRule m_AuditRule;
        private RObjectStandardTypes m_RuleType;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Creation path: the edit mode is fixed to CreateObject and m_AuditRule stays null, which
        /// OnGetViewModel uses to pick the creating view model constructor.
        /// </summary>
        public AuditRuleActivity(IScriptState scriptState, QUARATOR.Business.TypeManager.IType typeDecl, RObjectStandardTypes ruleType)
            : base(scriptState)
        {
            m_EditMode = ViewModelEditMode.CreateObject;
            m_TypeDecl = typeDecl;
            m_RuleType = ruleType;
        }
        
        /// <summary>
        /// Path for an existing rule; m_TypeDecl and m_RuleType stay unset because the view model
        /// takes the type from the rule itself.
        /// </summary>
        public AuditRuleActivity(IScriptState scriptState, ViewModelEditMode editMode, IAuditRule auditRule)
            : base(scriptState)
        {
            m_EditMode = editMode;
            m_AuditRule = auditRule;
        }

        #endregion

        #region Методы
        
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return (new AuditRuleWindow());
        }

        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            QUARATOR.ViewModel.TypeManager.AuditRuleViewModel viewModel = null;

            // A null rule means the creation constructor was used.
            if (m_AuditRule == null)
            {
                viewModel = new AuditRuleViewModel(this, m_TypeDecl, m_RuleType);
            }
            else
            {
                viewModel = new QUARATOR.ViewModel.TypeManager.AuditRuleViewModel(this, m_EditMode, m_AuditRule);
            }
            return viewModel;
        }

        #endregion
    }
}
