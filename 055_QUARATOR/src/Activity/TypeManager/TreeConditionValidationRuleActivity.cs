/*
 * Opens the tree-condition validation rule window and builds its view model in one of two ways:
 * for a new rule from a type and rule kind, or for an existing rule in a given edit mode. Whether
 * a rule was passed in is the only thing that decides which view-model constructor runs.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.OperationEngine;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.View.Core;
using QUARATOR.View.TypeManager;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.TypeManager;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager;

namespace QUARATOR.Activity.TypeManager
{
    public class TreeConditionValidationRuleActivity : RBasePhaseActivity
    {
        private ViewModelEditMode m_EditMode;
        private IType m_TypeDecl;
        private IValidationRule m_ValidationRule;
        private RObjectStandardTypes m_RuleType;

        /// <summary>
        /// This is the creation path: m_ValidationRule stays null, so OnGetViewModel uses the
        /// type-based view-model constructor.
        /// </summary>
        public TreeConditionValidationRuleActivity(IScriptState scriptState, IType typeDecl, RObjectStandardTypes ruleType)
            : base(scriptState)
        {
            m_EditMode = ViewModelEditMode.Add;
            m_TypeDecl = typeDecl;
            m_RuleType = ruleType;
        }

        public TreeConditionValidationRuleActivity(IScriptState scriptState, ViewModelEditMode editMode, IValidationRule validationRule)
            : base(scriptState)
        {
            m_EditMode = editMode;
            m_ValidationRule = validationRule;
        }

        protected override IView OnGetView()
        {
            return new TreeConditionValidationRuleWindow();
        }

        protected override IViewModel OnGetViewModel()
        {
            TreeConditionValidationRuleViewModel viewModel = null;
            // The stored Add mode is not passed on here, because the type-based view-model
            // constructor sets Add itself.
            if (m_ValidationRule == null)
            {
                viewModel = new TreeConditionValidationRuleViewModel(this, m_TypeDecl, this.m_RuleType);
            }
            else
            {
                viewModel = new TreeConditionValidationRuleViewModel(this, m_EditMode, m_ValidationRule);
            }
            return viewModel;
        }

    }
}
