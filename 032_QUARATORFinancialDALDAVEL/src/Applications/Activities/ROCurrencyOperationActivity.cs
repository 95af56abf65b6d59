/*
 * Presets Mode to 1 and client attribute editing to false, so CurrencyOperationActivity.OnStarting
 * shows the currency operation read-only without editing client attributes.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Financial;

    internal class ROCurrencyOperationActivity : CurrencyOperationActivity
    {
        public ROCurrencyOperationActivity(IScriptState scriptState) : base(scriptState)
        {
            base.Mode.Value = 1M;
            base.EditAttributeClient.Value = false;
        }
    }
}
