/*
 * Two validation rule states, Disabled as 0 and Enabled as 1, each with a display label.
 */
namespace QUARATOR.Core.Metadata {
    using QUARATOR.ViewModel.Core;

    public enum ValidationRuleState {
        /// <summary>
        /// Недействующий
        /// </summary>
        [DisplayString("Недействующий")]
        Disabled = 0,

        [DisplayString("Действующий")]
        Enabled = 1,

    }
}
