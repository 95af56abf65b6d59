/*
 * Lists trust agreement view-model edit modes as nine consecutive values, 0 through 8.
 */
namespace QUARATOR.Documents.DALDAVEL.TrustAgree.Activities
{
    public enum TrustAgreeViewModelEditMode
    {
        ViewObject = 0,
        NewObject = 1,
        EditObject = 2,
        OnControl = 3,
        OnEdit = 4,
        InWork = 5,
        BlockedObject = 6,
        CloseObject = 7,
        CreateNewAsCopy = 8
    }
}
