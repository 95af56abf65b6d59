using System.ComponentModel;

namespace QUARATOR.Core
{
    /// <summary>
    /// Интерфейс именованного карритуемого значения для биндинга в WPF
    /// </summary>
    public interface IBindableNamedValue : INamedValue, ICustomTypeDescriptor
    {
        /// <summary>
        /// Возвращает значение по имени
        /// </summary>
        /// <param name="propertyName">Имя</param>
        object this[string propertyName] { get; }

        /// <summary>
        /// Возвращает значение по индексу
        /// </summary>
        /// <param name="index">Индекс</param>
        object this[int index] { get; }
    }
}
