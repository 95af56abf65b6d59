using System;
using System.Collections;
using System.Linq;

namespace QUARATOR.Wpf.DragDrop.Utilities
{
    /// <summary>
    /// Type helpers for deciding whether dragged items fit a collection.
    /// </summary>
    public static class TypeUtilities
    {
        /// <summary>
        /// The most derived class that every non-null item is an instance of; object when there is
        /// no item.
        /// </summary>
        public static Type GetCommonBaseClass(IEnumerable items)
        {
            Type[] types = items.Cast<object>().Where(o => o != null).Select(o => o.GetType()).ToArray();
            if (types.Length == 0)
                return typeof(object);

            Type common = types[0];
            while (!types.All(t => common.IsAssignableFrom(t)))
                common = common.BaseType;
            return common;
        }
    }
}
