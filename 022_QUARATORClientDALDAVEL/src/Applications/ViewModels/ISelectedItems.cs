namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// A view model with selected rows.
    /// </summary>
    public interface ISelectedItems
    {
        /// <summary>
        /// Selected rows
        /// </summary>
        System.Collections.IList SelectedItems { get; }
    }
}
