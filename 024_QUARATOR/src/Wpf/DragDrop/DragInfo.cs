using System.Collections;
using System.Windows;

namespace QUARATOR.Wpf.DragDrop
{
    /// <summary>
    /// What is being dragged: the source control, its item and collection, and the data and
    /// effects that the drag handler sets.
    /// </summary>
    public class DragInfo
    {
        public DragInfo(UIElement visualSource, UIElement visualSourceItem, IEnumerable sourceCollection, object sourceItem)
        {
            VisualSource = visualSource;
            VisualSourceItem = visualSourceItem;
            SourceCollection = sourceCollection;
            SourceItem = sourceItem;
            Effects = DragDropEffects.None;
        }

        /// <summary>Элемент управления, из которого начато перетаскивание</summary>
        public UIElement VisualSource { get; private set; }

        /// <summary>Контейнер перетаскиваемого элемента</summary>
        public UIElement VisualSourceItem { get; private set; }

        /// <summary>Коллекция, из которой перетаскивается элемент</summary>
        public IEnumerable SourceCollection { get; private set; }

        /// <summary>Перетаскиваемый элемент</summary>
        public object SourceItem { get; private set; }

        /// <summary>Перетаскиваемые данные</summary>
        public object Data { get; set; }

        /// <summary>Разрешённые действия; None отменяет перетаскивание</summary>
        public DragDropEffects Effects { get; set; }
    }
}
