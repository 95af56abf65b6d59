/*
 * Opens a currency register by reusing the close activity's view and view model. OnStarting sets
 * IsOpenReestr to true, and OnStarted calls OpenReestr and ends the activity at once.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность вызываемая при публикации тестовой операции на открытие/отслеживание вал. реестра.
    /// </summary>
    internal class CurrencyReestrOpenActivity : CurrencyReestrCloseActivity
    {
        public CurrencyReestrOpenActivity(IScriptState scriptState) : base(scriptState) { }

        protected override IViewModel OnGetViewModel()
        {
            return new CurrencyReestrCloseViewModel(this);
        }

        /// <summary>
        /// Unlike the base override, ListOperationID is not copied into the view model here, so the
        /// open path never reads it.
        /// </summary>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            (ViewModel as CurrencyReestrCloseViewModel).IsOpenReestr = true;
        }
        protected override void OnStarted()
        {
            (ViewModel as CurrencyReestrCloseViewModel).OpenReestr();            
            // Terminate runs directly after OpenReestr, so no user step follows the opening.
            this.Terminate();
        }
    }
}
