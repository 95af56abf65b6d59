/*
 * Presets Mode to 3 in the constructor, so CurrencyOperationActivity.OnStarting prepares a new
 * currency operation through its new-operation branch.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Financial;

    internal class NewCurrencyOperationActivity : CurrencyOperationActivity
    {
        public NewCurrencyOperationActivity(IScriptState scriptState) : base(scriptState)
        {
            base.Mode.Value = 3M;
        }
    }
}
