using System;
using System.Collections;
using System.Windows;

namespace QUARATOR.Wpf.DragDrop
{
    /// <summary>
    /// Where a drag is over: the target collection and item, the index an insert goes to, and the
    /// effects and adorner that IDropTarget.DragOver chooses.
    /// </summary>
    public class DropInfo
    {
        /// <summary>The dragged data.</summary>
        public object Data { get; set; }

        /// <summary>The drag the data comes from; null for data dragged in from outside.</summary>
        public DragInfo DragInfo { get; set; }

        /// <summary>The item under the mouse.</summary>
        public object TargetItem { get; set; }

        /// <summary>The collection the data would be put into.</summary>
        public IEnumerable TargetCollection { get; set; }

        /// <summary>The index in TargetCollection where the data would be inserted.</summary>
        public int InsertIndex { get; set; }

        /// <summary>The control under the mouse.</summary>
        public UIElement VisualTarget { get; set; }

        /// <summary>The item container under the mouse.</summary>
        public UIElement VisualTargetItem { get; set; }

        /// <summary>The operation the drop would do; None refuses the drop.</summary>
        public DragDropEffects Effects { get; set; }

        /// <summary>The adorner type that shows the drop position, such as DropTargetAdorners.Insert.</summary>
        public Type DropTargetAdorner { get; set; }
    }
}
