/*
 * Defines mode enums for view models and save operations. The edit and work modes count up by one
 * from 0, while the three save-mode enums that include Delete use 1, 2 and 4, so each member
 * occupies its own bit.
 */
namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    public enum DealViewModelEditMode
    {
        ViewObject = 0,
        NewObject = 1,
        DeleteObject = 2,
        EditObject = 3,
        CreateNewAsCopy = 4,
        Confirm = 5
    }

    public enum DossierDocumentPhaseWorkModes
    {
        View = 0,
        New = 1,
        Delete = 2,
        Edit = 3,
        Controller = 4
    }

    public enum NotarialTestamentSaveModes
    {
        SaveNew = 1,
        SaveAsActive = 2,
        Delete = 4
    }

    public enum ProbateCaseSaveModes
    {
        SaveNew = 1
    }

    public enum TestamentSaveModes
    {
        SaveNew = 1,
        SaveRegistered = 2,
        Delete = 4
    }

    public enum TrustSaveModes
    {
        SaveNew = 1,
        SaveAsActive = 2,
        Delete = 4
    }
}
