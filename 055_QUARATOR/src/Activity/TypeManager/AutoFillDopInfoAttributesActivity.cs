/*
 * Supplies the view and view model for a phase activity: the constructor keeps a type declaration
 * and an include-child-types flag, and the two overrides build the window and its view model from
 * those stored values.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.View.TypeManager;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.TypeManager;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Activity.TypeManager
{
    public class AutoFillDopInfoAttributesActivity : QUARATOR.Activity.Core.RBasePhaseActivity
    {
        private ViewModelEditMode m_EditMode;
        private QUARATOR.Business.TypeManager.IType m_TypeDecl;
        private bool m_bIncludeChildTypes;

        public AutoFillDopInfoAttributesActivity(IScriptState scriptState, IType typeDecl, bool includeChildTypes)
            : base(scriptState)
        {
            m_TypeDecl = typeDecl;
            m_bIncludeChildTypes = includeChildTypes;
        }

        protected override IView OnGetView()
        {
            IView constructorView = null;

            // The flag alone picks the window class, and the view model gets the same flag, so
            // both agree on child-type handling.
            if (m_bIncludeChildTypes)
            {
                constructorView = new AutoFillDopInfoAttributesWindow();
            }
            else
            {
                constructorView = new AutoFillDopInfoAttributesWindowEx();
            }

            return constructorView;
        }

        protected override IViewModel OnGetViewModel()
        {
            // Each call builds a new view model from this activity and the constructor's stored
            // values.
            return new AutoFillDopInfoAttributesViewModel(this, m_TypeDecl, m_bIncludeChildTypes);
        }
    }
}
