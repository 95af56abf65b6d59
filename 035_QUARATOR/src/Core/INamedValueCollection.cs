using System.Collections.Generic;

namespace QUARATOR.Core
{
    /// <summary>
    /// Интерфейс карритуемой коллекции именованных значений
    /// </summary>
    public interface INamedValueCollection : ICollection<INamedValue>
    {
        /// <summary>
        /// Результат поиска
        /// </summary>
        /// <param name="val">Значение в виде <see cref="object"/></param>
        /// <returns></returns>
        INamedValue[] FindByID(object val);
        /// <summary>
        /// Добавляет объекты в коллекцию
        /// </summary>
        /// <param name="collection">Объекты для добавления</param>
        void AddRange(IEnumerable<INamedValue> collection);
    }
}
