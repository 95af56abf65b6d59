using QUARATOR.Activity.Core;
using QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.TypicalOperationDocument
{
    /// <summary>
    /// Editor of a typical wire of an accounting scheme: the wire, in the mode the scheme editor
    /// opens it in (a new wire is added to the scheme when the editor ends with OK).
    /// </summary>
    internal class TypicalWireEditorViewModel : RBaseEditablePhaseViewModel
    {
        public TypicalWireEditorViewModel(IActivity activity, RTypicalWire typicalWire, ViewModelEditMode editMode)
            : base(activity)
        {
            TypicalWire = typicalWire;
            EditMode = editMode;
        }

        public RTypicalWire TypicalWire { get; private set; }
    }
}
