namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// States of a treasure that the treasure choice filters by. Their database codes are not given
    /// in the code, so the values match no stored state.
    /// </summary>
    public enum TreasureState
    {
        OnStock = -23811,
        OnStorage = -23812,
        NotOnStock = -23813,
    }
}
