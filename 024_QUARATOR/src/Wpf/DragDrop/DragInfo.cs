using System.Collections;
using System.Windows;

namespace QUARATOR.Wpf.DragDrop
{
    /// <summary>
    /// What is being dragged: the item and the collection it comes from, the element that starts the
    /// drag, and the data and effects that the drag source sets in IDragSource.StartDrag.
    /// </summary>
    public class DragInfo
    {
        /// <summary>The dragged item.</summary>
        public object SourceItem { get; set; }

        /// <summary>The collection that holds the dragged item.</summary>
        public IEnumerable SourceCollection { get; set; }

        /// <summary>The control the drag starts from.</summary>
        public UIElement VisualSource { get; set; }

        /// <summary>The item container the drag starts from.</summary>
        public UIElement VisualSourceItem { get; set; }

        /// <summary>The data that is carried to the drop target.</summary>
        public object Data { get; set; }

        /// <summary>The operations that the source allows.</summary>
        public DragDropEffects Effects { get; set; }
    }
}
