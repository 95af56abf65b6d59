/*
 * Starts the address, contact and schedule editing screen for one object. The script binds the
 * object and object-type identifiers, and the view model is built around this activity.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.Address.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Редактирование адресов, контактов и графиков приёма объекта.
    /// </summary>
    public class EditRObjectAddressesActivity : RBasePhaseActivity
    {
        public EditRObjectAddressesActivity(IScriptState scriptState)
            : base(scriptState)
        {
            // Both wrappers are created here, so the parameters are not null before the script
            // assigns values.
            ObjectID = new NumberWrapper();
            ObjectTypeID = new NumberWrapper();
        }

        /// <summary>
        /// Идентификатор объекта
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДОбъекта")]
        public NumberWrapper ObjectID { get; set; }

        /// <summary>
        /// Идентификатор типа объекта
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДТипаОбъекта")]
        public NumberWrapper ObjectTypeID { get; set; }

        protected override IView OnGetView()
        {
            return new EditRObjectAddressesView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // The view model receives this activity, which carries ObjectID and ObjectTypeID.
            return new EditRObjectAddressesViewModel(this);
        }
    }
}
