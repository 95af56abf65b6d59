using QUARATOR.Activity.Core;
using QUARATOR.External_System;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the phase that chooses a service of the remittance system: it lists the
    /// services of the Contact provider and hands the chosen one's name on through the step's
    /// parameter, as the neighbouring Contact steps hand theirs
    /// </summary>
    public class ContactServiceSelectViewModel : RBaseEditablePhaseViewModel
    {
        private RAnyServiceCollection services;
        private RAnyService selectedService;

        public ContactServiceSelectViewModel(IActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Услуги провайдера
        /// </summary>
        public RAnyServiceCollection Services
        {
            get
            {
                if (services == null)
                {
                    services = new RAnyServiceCollection("Contact");
                }
                return services;
            }
        }

        /// <summary>
        /// Выбранная услуга
        /// </summary>
        public RAnyService SelectedService
        {
            get { return selectedService; }
            set
            {
                selectedService = value;
                RaisePropertyChanged(() => SelectedService);
            }
        }

        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand() && SelectedService != null;
        }

        protected override void OnOkCommand()
        {
            ((ContactServiceSelectActivity)Activity).ServiceName.Value = SelectedService.ServiceId;
            base.OnOkCommand();
        }
    }
}
