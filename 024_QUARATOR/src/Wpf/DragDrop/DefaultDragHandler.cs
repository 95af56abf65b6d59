using System.Windows;

namespace QUARATOR.Wpf.DragDrop
{
    /// <summary>
    /// Drags the item itself: the dragged data is the source item, which may be copied or moved.
    /// </summary>
    public class DefaultDragHandler : IDragSource
    {
        public virtual void StartDrag(DragInfo dragInfo)
        {
            dragInfo.Data = dragInfo.SourceItem;
            dragInfo.Effects = dragInfo.Data != null
                ? DragDropEffects.Copy | DragDropEffects.Move
                : DragDropEffects.None;
        }
    }
}
