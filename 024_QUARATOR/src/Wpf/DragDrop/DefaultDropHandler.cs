using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Wpf.DragDrop.Utilities;

namespace QUARATOR.Wpf.DragDrop
{
    /// <summary>
    /// Inserts the dropped data into the target collection at the insert index. Data dragged within
    /// the same control is moved: it is removed from its source list first.
    /// </summary>
    public class DefaultDropHandler : IDropTarget
    {
        public virtual void DragOver(DropInfo dropInfo)
        {
            if (CanAcceptData(dropInfo))
            {
                dropInfo.Effects = DragDropEffects.Copy;
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            }
        }

        public virtual void Drop(DropInfo dropInfo)
        {
            int insertIndex = dropInfo.InsertIndex;
            IList destinationList = GetList(dropInfo.TargetCollection);
            IEnumerable data = ExtractData(dropInfo.Data);

            if (dropInfo.DragInfo != null && dropInfo.DragInfo.VisualSource == dropInfo.VisualTarget)
            {
                IList sourceList = GetList(dropInfo.DragInfo.SourceCollection);

                foreach (object o in data)
                {
                    int index = sourceList.IndexOf(o);

                    if (index != -1)
                    {
                        sourceList.RemoveAt(index);

                        // Removing an item before the insert point moves that point up by one.
                        if (sourceList == destinationList && index < insertIndex)
                            --insertIndex;
                    }
                }
            }

            foreach (object o in data)
                destinationList.Insert(insertIndex++, o);
        }

        /// <summary>
        /// A drag within one collection is accepted when it is a list; a drag from outside or from a
        /// plain ItemCollection is refused; otherwise the data must fit the target's item type and
        /// must not be dropped into itself.
        /// </summary>
        protected static bool CanAcceptData(DropInfo dropInfo)
        {
            if (dropInfo.DragInfo != null && dropInfo.DragInfo.SourceCollection == dropInfo.TargetCollection)
                return GetList(dropInfo.TargetCollection) != null;

            if (dropInfo.DragInfo == null || dropInfo.DragInfo.SourceCollection is ItemCollection)
                return false;

            return TestCompatibleTypes(dropInfo.TargetCollection, dropInfo.Data)
                   && !IsChildOf(dropInfo.VisualTargetItem, dropInfo.DragInfo.VisualSourceItem);
        }

        /// <summary>The data as a sequence; a string or a single object is one item.</summary>
        protected static IEnumerable ExtractData(object data)
        {
            if (data is IEnumerable && !(data is string))
                return (IEnumerable)data;
            return Enumerable.Repeat(data, 1);
        }

        /// <summary>The list behind a collection, or behind a collection view.</summary>
        protected static IList GetList(IEnumerable enumerable)
        {
            if (enumerable is ICollectionView)
                return ((ICollectionView)enumerable).SourceCollection as IList;
            return enumerable as IList;
        }

        /// <summary>True when targetItem lies inside the items control sourceItem.</summary>
        protected static bool IsChildOf(UIElement targetItem, UIElement sourceItem)
        {
            if (targetItem == null)
                return false;

            for (ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(targetItem);
                 itemsControl != null;
                 itemsControl = ItemsControl.ItemsControlFromItemContainer(itemsControl))
            {
                if (itemsControl == sourceItem)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True when the data fits an IEnumerable&lt;T&gt; item type of the target, or, for a target
        /// with no such type, when the target is a list.
        /// </summary>
        protected static bool TestCompatibleTypes(IEnumerable target, object data)
        {
            TypeFilter filter = (t, o) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>);
            IEnumerable<Type> supportedInterfaces = target.GetType().FindInterfaces(filter, null)
                .Select(i => i.GetGenericArguments().Single());

            if (supportedInterfaces.Any())
            {
                Type dataType = TypeUtilities.GetCommonBaseClass(ExtractData(data));
                return supportedInterfaces.Any(t => t.IsAssignableFrom(dataType));
            }

            return target is IList;
        }
    }
}
