/*
 * Declares the read-only values a dossier document activity exposes, each held in a number, bool
 * or string wrapper instead of a plain type. It also declares a selection-mode enum with fixed
 * values 0, 1 and 2.
 */
using QUARATOR.Core;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    public interface IDossierDocumentActivity
    {
        NumberWrapper WorkMode { get; }

        NumberWrapper OwnerID { get; }

        NumberWrapper OwnerTypeID { get; }

        NumberWrapper BaseTypeID { get; }

        NumberWrapper TreeID { get; }

        BoolWrapper NeedAcceptToNewFiles { get; }

        StringWrapper LoadDirectory { get; }

        NumberWrapper FileMaxSize { get; }

        StringWrapper AvailableFileExtensions { get; }

        NumberWrapper ExternalSystemID { get; }
    }

    public enum SelectedModes
    {
        All = 0,
        NoCancel = 1,
        ExecuteOnly = 2
    }
}
