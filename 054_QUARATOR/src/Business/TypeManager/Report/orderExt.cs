using QUARATOR.Common;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Collection.Builder;
using System.Linq;
using System;

namespace QUARATOR.Business.TypeManager.Report
{
    public static class orderExt
    {
        /// <summary>
        /// Marks every selected item as deleted, then returns the next non-deleted item after the
        /// last selected one, or the previous one if none follows.
        /// </summary>
        public static T DeleteObjects<T>(this RBaseViewObjCollection<T> collection, System.Collections.IList selectedCollection)
            where T : RBaseViewObject
        {
            var currentPosition = 0;
            foreach (IOrderedObject item in selectedCollection)
            {
                item.Deleted = true;
                currentPosition = collection.IndexOf(item as T);

            }
            T newSelectedColumn;
            collection.NextPosition(currentPosition, out newSelectedColumn);
            if (newSelectedColumn == null)
                collection.PrevPosition(currentPosition, out newSelectedColumn);
            return newSelectedColumn;
        }
        /// <summary>
        /// Поиск следующего индекса элемента в коллекции без учета элементов которые помечены на удаление
        /// </summary>
        /// <param name="collection">коллекция</param>
        /// <param name="currPos">текущий индекс</param>
        /// <returns>найденный индекс</returns>
        public static int NextPosition<T>(this IList<T> collection, int currPos) where T : RObject
        {
            T coll;
            return NextPosition(collection, currPos, out coll);
        }

        /// <summary>
        /// Поиск следующего индекса элемента в коллекции без учета элементов которые помечены на удаление
        /// </summary>
        /// <param name="collection">коллекция</param>
        /// <param name="currPos">текущий индекс</param>
        /// <returns>найденный индекс</returns>
        public static int NextPosition<T>(this IList<T> collection, int currPos, out T coll) where T : IBaseObject
        {
            coll = default(T);

            // A position of -1 returns Count + 1, an index past the end.
            if (currPos == -1)
                return collection.Count + 1;

            var result = currPos;
            for (int i = currPos; i <= collection.Count; i++)
            {
                // If nothing follows, the result is Count, so for 3 items starting at 1 with items
                // 2 deleted the result is 3.
                if (collection.Count == i)
                {
                    result = i;
                    break;
                }

                // The starting item is skipped, so only later items can be chosen.
                if (i > currPos)
                {
                    if (!collection[i].Deleted)
                    {
                        result = i;
                        coll = collection[i];
                        break;
                    }
                }

            }
            return result;
        }
        /// <summary>
        /// Поиск предыдущего индекса элемента в коллекции без учета элементов которые помечены на удаление
        /// </summary>
        /// <param name="collection">коллекция</param>
        /// <param name="currPos">текущий индекс</param>
        /// <returns>найденный индекс</returns>
        public static int PrevPosition<T>(this IList<T> collection, int currPos) where T : IBaseObject
        {
            T coll;
            return PrevPosition(collection, currPos, out coll);
        }

        /// <summary>
        /// Поиск предыдущего индекса элемента в коллекции без учета элементов которые помечены на удаление
        /// </summary>
        /// <param name="collection">коллекция</param>
        /// <param name="currPos">текущий индекс</param>
        /// <returns>найденный индекс</returns>
        public static int PrevPosition<T>(this IList<T> collection, int currPos, out T coll) where T : IBaseObject
        {
            coll = default(T);

            // As in NextPosition, -1 returns Count + 1 rather than searching.
            if (currPos == -1)
                return collection.Count + 1;

            var result = currPos;
            for (int i = currPos; i >= 0; i--)
            {
                if (i < currPos)
                {
                    if (!collection[i].Deleted)
                    {
                        result = i;
                        coll = collection[i];
                        break;
                    }
                }

            }
            // If no earlier item is undeleted, the starting position is returned and coll stays
            // default.
            return result;
        }
        /// <summary>
        /// Поиск следующего индекса элемента в коллекции без учета элементов которые помечены на удаление
        /// </summary>
        /// <param name="collection">коллекция</param>
        /// <param name="currPos">текущий индекс</param>
        /// <returns>найденный индекс</returns>
        public static int NextPosition1(this IList<IOrderedObject> collection, int currPos, out IOrderedObject coll)
        {
            coll = null;

            if (currPos == -1)
                return collection.Count + 1;

            var result = currPos;
            for (int i = currPos; i <= collection.Count; i++)
            {
                if (collection.Count == i)
                {
                    result = i;
                    break;
                }

                if (i > currPos)
                {
                    if (!collection[i].Deleted)
                    {
                        result = i;
                        coll = collection[i];
                        break;
                    }
                }

            }
            return result;
        }


        /// <summary>
        /// Numbers the non-deleted items 0, 1, 2 and so on; deleted items keep their old number.
        /// When orderByOrderNumber is true, the current OrderNumber order is kept, otherwise
        /// enumeration order.
        /// </summary>
        public static void ReorderObjects(this IEnumerable<IOrderedObject> inputCollection, bool orderByOrderNumber = false)
        {
            if (orderByOrderNumber)
            {
                var collection = inputCollection.OrderBy(t => t.OrderNumber);
                var i = 0;
                foreach (var column in collection)
                {
                    if (column.Deleted)
                        continue;
                    column.OrderNumber = i;
                    i++;
                }
            }
            else
            {
                var i = 0;
                foreach (var column in inputCollection)
                {
                    if (column.Deleted)
                        continue;
                    column.OrderNumber = i;
                    i++;
                }
            }
        }
    }
}
