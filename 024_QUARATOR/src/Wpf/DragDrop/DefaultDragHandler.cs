using System.Windows;

namespace QUARATOR.Wpf.DragDrop
{
    /// <summary>
    /// Drags the source item itself, to be copied or moved.
    /// </summary>
    public class DefaultDragHandler : IDragSource
    {
        public virtual void StartDrag(DragInfo dragInfo)
        {
            if (dragInfo.SourceItem == null)
                return;
            dragInfo.Data = dragInfo.SourceItem;
            dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
        }
    }
}
