namespace QUARATOR.Wpf.DragDrop
{
    /// <summary>
    /// How the drop target is marked while data is dragged over it.
    /// </summary>
    public enum DropTargetAdorners
    {
        None,
        /// <summary>Выделение целевого элемента</summary>
        Highlight,
        /// <summary>Линия в месте вставки</summary>
        Insert,
    }
}
