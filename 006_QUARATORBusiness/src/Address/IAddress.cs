using QUARATOR.Business.Core;

namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Адрес объекта
    /// </summary>
    public interface IAddress : IObject
    {
        /// <summary>
        /// Адрес одной строкой (the payment templates fill it in)
        /// </summary>
        new string Name { get; set; }

        /// <summary>
        /// Владелец адреса
        /// </summary>
        IObject Owner { get; }

        /// <summary>
        /// Тип адреса
        /// </summary>
        IAddressType AddressType { get; }

        /// <summary>
        /// Страна
        /// </summary>
        ICountry Country { get; }

        /// <summary>
        /// Регион
        /// </summary>
        IAddressField Region { get; }

        /// <summary>
        /// Район
        /// </summary>
        IAddressField Area { get; }

        /// <summary>
        /// Город
        /// </summary>
        IAddressField City { get; }

        /// <summary>
        /// Населенный пункт
        /// </summary>
        IAddressField PopulationAggregate { get; }

        /// <summary>
        /// Улица
        /// </summary>
        IAddressField Street { get; }

        /// <summary>
        /// Address as one display line.
        /// </summary>
        string ToString { get; }
    }
}
