/*
 * Shows the addresses a template produces; the test object comes from the constructor.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.Address.DALDAVEL.Applications.Presentation;
using QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Тест шаблона адреса: shows the addresses that the template builds
    /// </summary>
    public class AddressTemplateTestActivity : RBaseEditableVisualActivity
    {
        private readonly TestTemplateAddress test;

        public AddressTemplateTestActivity(TestTemplateAddress test)
        {
            this.test = test;
        }

        protected override IView OnGetView()
        {
            return new AddressTemplateTestView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // Every view model this activity builds gets the same test instance.
            return new AddressTemplateTestViewModel(this, test);
        }
    }
}
