namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// Phase with no view of its own; when visible, the engine shows it inside RFlyPapersActivity.
    /// </summary>
    public interface INonInterfacePhaseActivity : IPhaseActivity
    {
        /// <summary>
        /// Whether the engine shows the phase to the user
        /// </summary>
        bool Visible { get; }
    }
}
