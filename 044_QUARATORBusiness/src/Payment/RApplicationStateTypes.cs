namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Application states that a communal payment's recipient template is built with (an
    /// application state ID).
    /// </summary>
    public enum RApplicationStateTypes
    {
        /// <summary>
        /// Actual. Its id is not given in the code; this value matches no stored state.
        /// </summary>
        Actual = -26205
    }
}
