namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Object types of the treasures that a deal moves.
    /// </summary>
    public enum TreasureTypes
    {
        /// <summary>
        /// Bar of precious metal: the bar type that the bar screen gives ligature templates for.
        /// </summary>
        BarOfPreciousMetal = 717,

        /// <summary>
        /// Off-balance treasure movement object. Its database key is not given in the code, so the
        /// value matches no stored type.
        /// </summary>
        NonBalance_TreasureMovementObject = -23800,
    }
}
