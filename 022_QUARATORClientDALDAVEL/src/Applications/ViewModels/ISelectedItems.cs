namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления, у которой есть выделенные строки.
    /// </summary>
    public interface ISelectedItems
    {
        /// <summary>
        /// Выделенные строки
        /// </summary>
        System.Collections.IList SelectedItems { get; }
    }
}
