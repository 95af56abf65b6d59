namespace QUARATOR.View.Core.CalcBinding
{
    /// <summary>
    /// Values of StandartValues.VisibilityStates to represent false
    /// </summary>
    public enum FalseToVisibility
    {
        /// <summary>
        /// Hidden keeps layout space; Collapsed removes the element from layout.
        /// </summary>
        Hidden,
        Collapsed,
    }
}
