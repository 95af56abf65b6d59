/*
 * Opens the editing of an owner object's reception schedules, carrying the owner and the read-only
 * flag to the view model.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// Редактирование графиков приёма объекта (адреса/дома)
    /// </summary>
    public class RObjectScheduliesEditActivity : RBaseEditableVisualActivity
    {
        /// <summary>
        /// Leaves Owner null and IsReadOnly false until the properties are set.
        /// </summary>
        public RObjectScheduliesEditActivity()
        {
        }

        public RObjectScheduliesEditActivity(IObject owner, bool isReadOnly)
        {
            Owner = owner;
            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Объект, графики приёма которого редактируются
        /// </summary>
        public IObject Owner { get; set; }

        /// <summary>
        /// Только просмотр
        /// </summary>
        public bool IsReadOnly { get; set; }

        protected override IViewModel OnGetViewModel()
        {
            // The activity itself is passed, so Owner and IsReadOnly must be set before this call.
            return new RObjectScheduliesEditViewModel(this);
        }
    }
}
