/*
 * A list of named nullable values that adds lookup by name and Add overloads taking a name with a
 * decimal, date or string.
 */
using System.Collections.Generic;

namespace QUARATOR.Core
{
    /// <summary>
    /// Интерфейс, представлящий список Nullable-параметров
    /// </summary>
    public interface INamedNullableValueList : IList<INamedNullableValue>
    {
        INamedNullableValue this[string name] { get; set; }
        void Add(string name, decimal value);
        void Add(string name, System.DateTime value);
        void Add(string name, string value);
    }
}
