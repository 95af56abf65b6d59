/*
 * Defines a phase activity that pairs a group communal payment view with a view model built around
 * the activity itself, and declares four settings as activity parameters, each also reachable
 * under an alternative name.
 */
using QUARATOR.Activity.Core;
using QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels;
using QUARATOR.ProviderService.DALDAVEL.Presentation;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Activities
{
    public class GroupCommunalPaymentActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Adds no setup of its own and only forwards the script state to the base class.
        /// </summary>
        public GroupCommunalPaymentActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState) : base(scriptState) {}

        protected override IView OnGetView() =>
            new GroupCommunalPaymentView();
        
        /// <summary>
        /// Hands the view model this activity instance, giving it access to the public parameter
        /// properties below.
        /// </summary>
        protected override IViewModel OnGetViewModel() =>
            new GroupCommunalPaymentViewModel(this);

        [ActivityParameter(AlternativeName = "ИдентификаторМеню")]
        public NumberWrapper MenuID { get; set; }
        [ActivityParameter(AlternativeName = "ИспользоватьСканерШтрихКода")]
        public BoolWrapper UserBarCodeScaner { get; set; }
        [ActivityParameter(AlternativeName = "ИдентификаторКлиента")]
        public NumberWrapper ClientID { get; set; }
        [ActivityParameter(AlternativeName = "ПодтверждатьСохранениеШаблона")]
        public BoolWrapper ConfirmSaveTemplate { get; set; }
    }
}
