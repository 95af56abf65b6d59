using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ViewModel.TypeManager
{
    /// <summary>
    /// Model of the class viewer: the base type whose classes it shows, and which parts of a class
    /// (types, attributes, states, methods, transitions, validation rules) may be edited from it
    /// </summary>
    public class ClassViewerViewModel : RBaseViewModel
    {
        public ClassViewerViewModel(IActivity activity, decimal baseTypeID)
            : base(activity)
        {
            BaseTypeID = baseTypeID;
        }

        public decimal BaseTypeID { get; private set; }

        public bool EditableTypes { get; set; }

        public bool EditableAttributes { get; set; }

        public bool EditableStates { get; set; }

        public bool EditableMethods { get; set; }

        public bool EditableTransitions { get; set; }

        public bool EditableValidationRules { get; set; }
    }
}
