/*
 * Opens the dialog for the parameters a template is tested with. It holds the template and the
 * edit flag and passes them unchanged to its view model.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.Address;
using QUARATOR.Business.Address.DALDAVEL.Applications.Presentation;
using QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Окно ввода параметров объекта адреса: the owner status and the address type a template is
    /// tested with
    /// </summary>
    public class SelectAddressObjParamsActivity : RBaseEditableVisualActivity
    {
        /// <summary>
        /// Both fields are set only by the constructor; the view model shares the same template
        /// instance.
        /// </summary>
        private readonly RAddressTemplate addressTemplate;
        private readonly bool isEditMode;

        public SelectAddressObjParamsActivity(RAddressTemplate addressTemplate, bool isEditMode)
        {
            this.addressTemplate = addressTemplate;
            this.isEditMode = isEditMode;
        }

        protected override IView OnGetView()
        {
            return new SelectAddressObjParamsView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // The view model gets this activity, the template and the edit flag.
            return new SelectAddressObjParamsViewModel(this, addressTemplate, isEditMode);
        }
    }
}
