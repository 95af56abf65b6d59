using System.Collections;
using System.Windows;

namespace QUARATOR.Wpf.DragDrop
{
    /// <summary>
    /// Where the dragged data is over: the target control, its item and collection and the index
    /// that an insert would take; the drop handler sets the effects and the adorner.
    /// </summary>
    public class DropInfo
    {
        public DropInfo(DragInfo dragInfo, object data, UIElement visualTarget, UIElement visualTargetItem, IEnumerable targetCollection, object targetItem, int insertIndex)
        {
            DragInfo = dragInfo;
            Data = data;
            VisualTarget = visualTarget;
            VisualTargetItem = visualTargetItem;
            TargetCollection = targetCollection;
            TargetItem = targetItem;
            InsertIndex = insertIndex;
            Effects = DragDropEffects.None;
            DropTargetAdorner = DropTargetAdorners.None;
        }

        /// <summary>Сведения о начале перетаскивания (null, если данные пришли извне)</summary>
        public DragInfo DragInfo { get; private set; }

        public object Data { get; private set; }

        public UIElement VisualTarget { get; private set; }

        public UIElement VisualTargetItem { get; private set; }

        public IEnumerable TargetCollection { get; private set; }

        public object TargetItem { get; private set; }

        /// <summary>Позиция вставки в целевой коллекции</summary>
        public int InsertIndex { get; private set; }

        public DragDropEffects Effects { get; set; }

        public DropTargetAdorners DropTargetAdorner { get; set; }
    }
}
