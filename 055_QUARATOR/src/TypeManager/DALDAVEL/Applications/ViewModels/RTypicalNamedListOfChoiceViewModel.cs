using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the typical named list of choice form: the list of the activity's id (a new
    /// one in the creation mode), shown in the view mode, saved (as a new list in the copy mode) or
    /// deleted in the deletion mode when the form is confirmed
    /// </summary>
    public class RTypicalNamedListOfChoiceViewModel : RBaseEditablePhaseViewModel
    {
        private readonly RTypicalNamedListOfChoiceActivity m_Activity;

        public RTypicalNamedListOfChoiceViewModel(IActivity activity)
            : base(activity)
        {
            m_Activity = (RTypicalNamedListOfChoiceActivity)activity;
            EditMode = IsOn(m_Activity.DeleteMode) ? ViewModelEditMode.DeleteObject
                : IsOn(m_Activity.ViewMode) ? ViewModelEditMode.ViewObject
                : IsOn(m_Activity.NewMode) ? ViewModelEditMode.NewObject
                : IsOn(m_Activity.SaveAsCopyMode) ? ViewModelEditMode.CreateNewAsCopy
                : ViewModelEditMode.EditObject;
            UseStandardUserConfirmFramework = EditMode != ViewModelEditMode.ViewObject;
            TypicalNamedListOfChoice = EditMode == ViewModelEditMode.NewObject
                ? new RTypicalNamedListOfChoice { New = true }
                : RBusinessObjectFactory.Current.GetObject<RTypicalNamedListOfChoice>(m_Activity.IdTNamedListOfChoice.Value.Value);
        }

        /// <summary>
        /// Редактируемый типовой именованный список
        /// </summary>
        public RTypicalNamedListOfChoice TypicalNamedListOfChoice { get; private set; }

        /// <summary>
        /// A mode is on when its parameter is 1
        /// </summary>
        private static bool IsOn(NumberWrapper mode)
        {
            return mode != null && mode.Value == 1;
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            if (EditMode == ViewModelEditMode.DeleteObject)
            {
                TypicalNamedListOfChoice.Delete(provider);
                return;
            }
            if (EditMode == ViewModelEditMode.CreateNewAsCopy)
                TypicalNamedListOfChoice.New = true;
            TypicalNamedListOfChoice.Save(provider);
            if (m_Activity.IdTNamedListOfChoice != null)
                m_Activity.IdTNamedListOfChoice.Value = TypicalNamedListOfChoice.ID;
        }
    }
}
