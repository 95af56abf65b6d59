/*
 * Opens the class editor phase. The constructor keeps the edit mode and the type declaration, and
 * the base activity calls the two overrides to get a ClassEditorWindow and a ClassEditorViewModel
 * built from those stored values.
 */
using QUARATOR.Common;
using QUARATOR.ViewModel.TypeManager;
using QUARATOR.ViewModel.BankTopology;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.UIFramework;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.TypeManager;

namespace QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// Редактирование класса.
    /// </summary>
    public class ClassEditorActivity : RBasePhaseActivity
    {
        public ClassEditorActivity(IScriptState scriptState, ViewModelEditMode editMode, IType typeDecl)
            : base(scriptState)
        {
            m_EditMode = editMode;
            m_TypeDecl = typeDecl;
        }

        private ViewModelEditMode m_EditMode;
        private IType m_TypeDecl; 

        protected override IView OnGetView()
        {
            return new ClassEditorWindow();
        }

        protected override ViewModel.Core.IViewModel OnGetViewModel()
        {
            // The stored mode and declaration pass through unchanged, and the view model may still
            // switch itself to view mode.
            return new ClassEditorViewModel(this, m_EditMode, m_TypeDecl);
        }
    }
}
