using System;
namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Информация о классе
    /// </summary>
    public interface IObjectReference : IBDObjectReference, AdditionalInfo.IDynamicTypeDescriptor, IBaseObject
    {
        /// <summary>
        /// Метадата-объект
        /// </summary>
        TypeManager.IType MetadataObject { get; }

        /// <summary>
        /// Есть ли видимые атрибуты.
        /// </summary>
        bool IsHasVisibleAttributeValues { get; }

        /// <summary>
        /// Сделать равным
        /// </summary>
        void Assign(IObjectReference obj);

        /// <summary>
        /// Assign restricted to the parts chosen by options; for example AllUserAttributes (3)
        /// copies both attribute sources but no class properties.
        /// </summary>
        void Assign(IObjectReference obj, AssignOptions options);

        /// <summary>
        /// Информация об истории операций
        /// </summary>
        ICutOfHistoryCollection CutOfHistoryCollection { get; }

        /// <summary>
        /// Исторический идентификатор, соответствующий текущему срезу
        /// </summary>
        decimal HistoryID { get; }
        /// <summary>
        /// Сущности в текущий момент переведены в режим просмотра истории
        /// </summary>
        bool IsHistoryMode { get; }

        /// <summary>
        /// Получить объект, используемый для идентификации бизнес-объекта при работе с коллекциями
        /// </summary>
        object IdentifierObject { get; }
    }

    /// <summary>
    /// Опции для меода AssignAttributeValues
    /// </summary>
    [Flags]
    public enum AssignOptions
    {
        /// <summary>
        /// Пользовательские атрибуты из таблицы B88
        /// </summary>
        UserAttributesB88Record = 1,
        /// <summary>
        /// Атрибуты из непосредственно таблиц, не из B88
        /// </summary>
        UserAttributesTableField = 2,
        /// <summary>
        /// Все пользовательские атрибуты
        /// </summary>
        AllUserAttributes = 3,
        /// <summary>
        /// Свойства класса
        /// </summary>
        ClassProperties = 4,
        /// <summary>
        /// AllProperties = 7 = 1 | 2 | 4, every flag above, so adding a new flag means widening
        /// this value as well.
        /// </summary>
        AllProperties = 7,

        // Other name of the same flags, as the collections use it
        AssignAttributes = AllUserAttributes,
        // Copying of multi-linked reference and subordinated attributes
        AssignMultilinkedRefAttribute = 8,
        AssignSubordinatedAttribute = 16,

    }
}
