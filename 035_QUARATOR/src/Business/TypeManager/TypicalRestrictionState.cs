using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Состояние типового ограничения.
    /// </summary>
    public enum TypicalRestrictionState : int
    {
        /// <summary>
        /// Недействующее.
        /// </summary>
        [DisplayString("Недействующее")]
        Disabled = 0,
        /// <summary>
        /// Действующее.
        /// </summary>
        [DisplayString("Действующее")]
        Enabled = 1,
        /// <summary>
        /// Блокированное.
        /// </summary>
        [DisplayString("Блокирован")]
        Blocked = 2,
        /// <summary>
        /// Закрытое.
        /// </summary>
        [DisplayString("Закрыт")]
        Closed = 3,
        Active = Enabled
    }
}
