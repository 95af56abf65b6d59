/*
 * Lists three edit modes: Edit, View, and EditByDoubleClick, with implicit values 0 to 2.
 */
namespace QUARATOR.Controls.Xaml
{
    public enum REditMode
    {
        Edit,
        View,
        EditByDoubleClick,
    }
}
