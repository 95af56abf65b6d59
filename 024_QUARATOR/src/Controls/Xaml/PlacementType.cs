/*
 * Names two placements with implicit values: Right is 0 and Left is 1.
 */
namespace QUARATOR.Controls.Xaml
{
    public enum PlacementType
    {
        Right,
        Left
    }
}
