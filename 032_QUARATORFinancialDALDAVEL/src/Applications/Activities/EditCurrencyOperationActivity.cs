/*
 * Presets Mode to 2 in the constructor, so CurrencyOperationActivity.OnStarting opens the existing
 * currency operation through its edit branch.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Financial;

    internal class EditCurrencyOperationActivity : CurrencyOperationActivity
    {
        public EditCurrencyOperationActivity(IScriptState scriptState) : base(scriptState)
        {
            base.Mode.Value = 2M;
        }
    }
}
