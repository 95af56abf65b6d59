namespace QUARATOR.Wpf.DragDrop
{
    /// <summary>
    /// Implemented by elements that can start a drag and supply its data and visual.
    /// </summary>
    public interface IDragSource
    {
        /// <summary>
        /// Начало перетаскивания элемента. Здесь можно инициализировать
        /// данные (dragInfo.Data) и описать визуальное представление
        /// перетаскиваемого элемента (dragInfo.VisualSource), если по умолчанию
        /// оно не подходит.
        /// </summary>
        /// <param name="dragInfo">Структура данных о перетаскиваемом элементе.</param>
        void StartDrag(DragInfo dragInfo);
    }
}
