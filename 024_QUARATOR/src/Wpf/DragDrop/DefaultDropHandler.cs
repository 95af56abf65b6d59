using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Wpf.DragDrop.Utilities;

namespace QUARATOR.Wpf.DragDrop
{
    /// <summary>
    /// Inserts the dragged items into the target collection at the drop position; items dragged
    /// within the same control are moved, other items are copied.
    /// </summary>
    public class DefaultDropHandler : IDropTarget
    {
        public virtual void DragOver(DropInfo dropInfo)
        {
            if (CanAcceptData(dropInfo))
            {
                dropInfo.Effects = IsMove(dropInfo) ? DragDropEffects.Move : DragDropEffects.Copy;
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            }
        }

        public virtual void Drop(DropInfo dropInfo)
        {
            if (!CanAcceptData(dropInfo))
                return;
            IList destination = GetList(dropInfo.TargetCollection);
            object[] data = ExtractData(dropInfo.Data).Cast<object>().ToArray();
            int insertIndex = Math.Max(0, Math.Min(dropInfo.InsertIndex, destination.Count));

            if (IsMove(dropInfo))
            {
                IList source = GetList(dropInfo.DragInfo.SourceCollection);
                foreach (object item in data)
                {
                    int index = source.IndexOf(item);
                    if (index == -1)
                        continue;
                    source.RemoveAt(index);
                    // Removing an item before the drop position moves that position back by one.
                    if (source == destination && index < insertIndex)
                        insertIndex--;
                }
            }

            foreach (object item in data)
                destination.Insert(insertIndex++, item);
        }

        /// <summary>
        /// The data can be dropped when the target collection is a list that can grow and takes
        /// items of the dragged type; a drag within one list needs more than one item in it.
        /// </summary>
        protected static bool CanAcceptData(DropInfo dropInfo)
        {
            if (dropInfo == null || dropInfo.Data == null)
                return false;
            IList destination = dropInfo.TargetCollection as IList;
            if (destination == null || destination.IsReadOnly || destination.IsFixedSize)
                return false;
            if (dropInfo.DragInfo != null && dropInfo.DragInfo.SourceCollection == dropInfo.TargetCollection)
                return destination.Count > 1;
            Type itemType = GetItemType(destination);
            return ExtractData(dropInfo.Data).Cast<object>().All(item => itemType == null || itemType.IsInstanceOfType(item));
        }

        /// <summary>
        /// The dragged items: the elements of a collection, or the data itself.
        /// </summary>
        protected static IEnumerable ExtractData(object data)
        {
            if (data is IEnumerable && !(data is string))
                return (IEnumerable)data;
            return new[] { data };
        }

        protected static IList GetList(IEnumerable enumerable)
        {
            if (enumerable is System.ComponentModel.ICollectionView)
                return ((System.ComponentModel.ICollectionView)enumerable).SourceCollection as IList;
            return enumerable as IList;
        }

        /// <summary>
        /// The data fits the target when the common base class of the dragged items is an element
        /// type of an IEnumerable&lt;T&gt; the target implements; a target with no such interface
        /// takes anything if it is a list.
        /// </summary>
        protected static bool TestCompatibleTypes(IEnumerable target, object data)
        {
            IEnumerable<Type> elementTypes = target.GetType()
                .FindInterfaces((t, o) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>), null)
                .Select(t => t.GetGenericArguments().Single())
                .ToArray();
            if (elementTypes.Any())
            {
                Type dataType = TypeUtilities.GetCommonBaseClass(ExtractData(data));
                return elementTypes.Any(t => t.IsAssignableFrom(dataType));
            }
            return target is IList;
        }

        /// <summary>
        /// Whether the target item lies inside the source item: one of the items controls that
        /// contain it, going up the tree, is the source.
        /// </summary>
        protected static bool IsChildOf(UIElement targetItem, UIElement sourceItem)
        {
            for (ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(targetItem);
                itemsControl != null;
                itemsControl = ItemsControl.ItemsControlFromItemContainer(itemsControl))
            {
                if (itemsControl == sourceItem)
                    return true;
            }
            return false;
        }

        private static bool IsMove(DropInfo dropInfo)
        {
            return dropInfo.DragInfo != null && dropInfo.DragInfo.VisualSource != null
                && dropInfo.DragInfo.VisualSource == dropInfo.VisualTarget
                && GetList(dropInfo.DragInfo.SourceCollection) != null;
        }

        private static Type GetItemType(IList list)
        {
            Type listType = list.GetType();
            Type generic = listType.GetInterfaces().Concat(new[] { listType })
                .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IList<>));
            return generic == null ? null : generic.GetGenericArguments()[0];
        }
    }
}
