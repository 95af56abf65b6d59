namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Typical links between a treasure and the objects that move it.
    /// </summary>
    public enum TypicalLinks
    {
        /// <summary>
        /// Off-balance treasury movement to its treasure. Its database key is not given in the code,
        /// so the value matches no stored link.
        /// </summary>
        Non_Balance_TreasuryMovement_Treasure = -23802,
    }
}
