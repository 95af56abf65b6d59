/*
 * Lists the editing modes a form can be in: nothing, new, edit or delete.
 */
namespace QUARATOR.Controls
{
    public enum RFormEditingMode
    {
        Nothing,
        New,
        Edit,
        Delete,
    }
}
