using QUARATOR.Business.Core;
using QUARATOR.Collection;

namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Контактная информация объекта
    /// </summary>
    public interface IContactInfo : IObject
    {
        /// <summary>
        /// Тип контактной информации
        /// </summary>
        IContactInfoType ContactInfoType { get; }

        /// <summary>
        /// Значение
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// Комментарий
        /// </summary>
        string Comment { get; set; }
    }

    /// <summary>
    /// Тип контактной информации
    /// </summary>
    public interface IContactInfoType : IObject
    {
        /// <summary>
        /// Системное наименование
        /// </summary>
        IStandardCollectionItem SystemName { get; }

        /// <summary>
        /// Порядок сортировки
        /// </summary>
        decimal? SortOrder { get; }

        /// <summary>
        /// Имеет ли пользователь право на чтение контактов этого типа
        /// </summary>
        bool HasUserReadAccess { get; }
    }

    /// <summary>
    /// Коллекция контактной информации
    /// </summary>
    public interface IContactInfoCollection : IBaseObjectCollection<IContactInfo>
    {
    }
}
