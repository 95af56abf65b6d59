namespace QUARATOR.View.Core
{
    /// <summary>
    /// Режим отображения для AttributeValueView
    /// </summary>
    public enum AttributeValueViewMode
    {
        /// <summary>
        /// Плоское представление
        /// </summary>
        Flat = 0,
        /// <summary>
        /// Иерархическое отображение
        /// </summary>
        Hierarchy = 1,
    }
}
