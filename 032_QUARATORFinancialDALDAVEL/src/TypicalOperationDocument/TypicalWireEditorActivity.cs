/*
 * Activity that opens the editor for one typical wire. The wire and edit mode given to the
 * constructor are stored and exposed read-only to subclasses. When the framework asks for them, it
 * supplies a TypicalWireView and a TypicalWireEditorViewModel built from this activity, that wire
 * and that mode.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.UserSettings;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp;


namespace QUARATOR.Financial.DALDAVEL.TypicalOperationDocument
{
	/// <summary>
	/// Открывает типовой документ по проводке
	/// </summary>
	internal class TypicalWireEditorActivity : QUARATOR.Activity.Core.RBasePhaseActivity
	{
        private RTypicalWire m_TypicalWire;
        private ViewModelEditMode m_EditMode;

		public TypicalWireEditorActivity(IScriptState scriptState, RTypicalWire typicalWire, ViewModelEditMode editMode)
			: base(scriptState) 
        {
            m_TypicalWire = typicalWire;
            m_EditMode = editMode;
        }

        protected internal RTypicalWire TypicalWire { get { return m_TypicalWire; } }

        protected ViewModelEditMode EditMode { get { return m_EditMode; } }

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new TypicalWireView();
		}

		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			// A new view model is created on each call, sharing this activity's wire and edit
			// mode.
			TypicalWireEditorViewModel viewModel = new TypicalWireEditorViewModel(this, TypicalWire, EditMode);

			return viewModel;
		}
	}
}
