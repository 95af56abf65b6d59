/*
 * Lists the states of a file object, each pinned to an explicit number from New = 0 through
 * Deleted = 10.
 */
namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Состояния файла (i26stat).
    /// </summary>
    public enum RFileObjectStates
    {
        New = 0,
        Active = 1,
        InActive = 2,
        Cancel = 3,
        Handled = 4,
        Saved = 5,
        Changed = 6,
        Added = 7,
        Updated = 8,
        Replaced = 9,
        Deleted = 10
    }
}
