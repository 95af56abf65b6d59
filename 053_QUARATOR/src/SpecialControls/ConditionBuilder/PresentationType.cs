namespace QUARATOR.SpecialControls.ConditionBuilder
{
    /// <summary>
    /// Form in which variables and functions are shown by the condition builder
    /// </summary>
    public enum PresentationType
    {
        Full,
        Short
    }
}
