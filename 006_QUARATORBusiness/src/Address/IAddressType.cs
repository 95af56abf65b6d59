namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Тип адреса
    /// </summary>
    public interface IAddressType
    {
        string Name { get; }

        /// <summary>
        /// Код типа адреса
        /// </summary>
        decimal Type { get; }
    }
}
