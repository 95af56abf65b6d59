/*
 * Activity that holds one natural client and, through its view and view-model overrides, supplies
 * a new ClientDetailsView and a ClientDetailsViewModel built from the activity itself.
 */
namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
	using QUARATOR.ViewModel.Core;
	using QUARATOR.Core.Helpers;
	using QUARATOR.View.Core;
    using QUARATOR.Client.DALDAVEL.Applications.ViewModels;
    using QUARATOR.Client.DALDAVEL.Presentation;
    using QUARATOR.Activity.Core;
    using System.Windows;
    using QUARATOR.Core;
    using QUARATOR.Activity;
    using QUARATOR.Business.Financial;
    using QUARATOR.Business.Client;
    using QUARATOR.Controls.Data;
    using QUARATOR.XamlControls;

    class ClientDetailsActivity : RBaseEditableVisualActivity, INaturalClientSimpleViewActivity
    {
        /// <summary>
        /// Leaves Client null until it is assigned through the property.
        /// </summary>
        public ClientDetailsActivity()
        {
        }

        public ClientDetailsActivity(INatural client)
        {
            this.Client = client;
        }

        public INatural Client { get; set; }


        protected override IView OnGetView()
        {
            return new ClientDetailsView();
        }


        protected override IViewModel OnGetViewModel()
        {
            // Each call makes a new view model and hands it this activity, and with it the Client
            // property.
            return new ClientDetailsViewModel(this);
        }
    }

	
}
