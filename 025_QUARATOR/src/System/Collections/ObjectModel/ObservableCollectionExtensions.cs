using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Collections.ObjectModel
{
    /// <summary>
    /// Методы расширения для ObservableCollection
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Добавляет в ObservableCollection (<paramref name="oc"/>) набор элементов <paramref name="collection"/>
        /// </summary>
        /// <typeparam name="T">Тип коллекции и добавляемых элементов</typeparam>
        /// <param name="oc">изменяемая коллекция</param>
        /// <param name="collection">набор добавляемых элементов</param>
        public static void AddRange<T>(this ObservableCollection<T> oc, IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            foreach (T Element in collection)
            {
                oc.Add(Element);
            }
        }
        /// <summary>
        /// Сортирует коллекцию <paramref name="oc"/> с помощью метода сортировки <paramref name="comparison"/>
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> oc, Comparison<T> comparison)
        {
            // Sorts a copy and refills the collection, so observers get a Reset followed by one
            // Add per item rather than Move events.
            List<T> TempCollection = new List<T>(oc);
            TempCollection.Sort(comparison);
            oc.Clear();
            oc.AddRange(TempCollection);
        }
    }
}
