/*
 * Activity that opens the attribute ordering editor: it keeps the edit mode and type declaration
 * given to its constructor and hands them to a new AttributesSortingEditorViewModel, with a fresh
 * AttributesSortingEditorWindow as the view.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.View.TypeManager;
using QUARATOR.ViewModel.TypeManager;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.Activity.TypeManager
{
    public class AttributesSortingEditorActivity : QUARATOR.Activity.Core.RBasePhaseActivity
    {
        #region Поля

        private QUARATOR.ViewModel.Core.ViewModelEditMode m_EditMode;
        private QUARATOR.Business.TypeManager.IType m_TypeDecl;

        #endregion

        public AttributesSortingEditorActivity(IScriptState scriptState, ViewModelEditMode editMode, QUARATOR.Business.TypeManager.IType typeDecl)
            : base(scriptState)
        {
            m_EditMode = editMode;
            m_TypeDecl = typeDecl;
        }

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return (new AttributesSortingEditorWindow());
        }

        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // Each call builds a new view model, which reloads the type by the declaration's ID in
            // its own constructor.
            return new QUARATOR.ViewModel.TypeManager.AttributesSortingEditorViewModel(this, m_EditMode, m_TypeDecl);
        }
    }
}
