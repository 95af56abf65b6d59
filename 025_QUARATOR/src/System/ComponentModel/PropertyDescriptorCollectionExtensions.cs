using System;
using System.ComponentModel;

namespace System.ComponentModel
{
    /// <summary>
    /// Методы расширения для PropertyDescriptorCollection
    /// </summary>
    public static class PropertyDescriptorCollectionExtensions
    {
        /// <summary>
        /// Добавляет в PropertyDescriptorCollection (<paramref name="oc"/>) набор элементов <paramref name="collection"/>
        /// </summary>
        /// <param name="oc">изменяемая коллекция</param>
        /// <param name="collection">набор добавляемых элементов</param>
        public static void AddRange(this PropertyDescriptorCollection oc, PropertyDescriptorCollection collection)
        {
            // Null throws. The collection being changed must be writable, or Add throws.
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            foreach (PropertyDescriptor Element in collection)
            {
                oc.Add(Element);
            }
        }
    }
}
