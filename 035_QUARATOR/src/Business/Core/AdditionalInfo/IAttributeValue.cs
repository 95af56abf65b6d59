/*
 * Attribute value contract. It combines dynamic type description, base-object behaviour, naming,
 * change notification and possible values, and adds owner, attribute, emptiness, visibility,
 * read-only state and a raw value.
 */
using System.ComponentModel;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.Business.Core.AdditionalInfo
{
    /// <summary>
    /// Значение атрибута
    /// </summary>
    public interface IAttributeValue :
        IDynamicTypeDescriptor,
        IBaseObject,
        INamedValue,
        IName,
        INotifyPropertyChanged,
        IHavePossibleValues
    {
        /// <summary>
        /// Объект-владелец
        /// </summary>
        IObjectReference Owner { get; }

        /// <summary>
        /// Атрибут
        /// </summary>
        IAttribute Attribute { get; }

        bool IsEmpty { get; }

        bool IsVisible { get; }

        /// <summary>
        /// Visibility may depend on a context object; calling without one passes null.
        /// </summary>
        bool GetVisibleDynamic(object context = null);

        bool IsReadOnly { get; set; }

        object ValueInternal { get; set; }
    }
}
