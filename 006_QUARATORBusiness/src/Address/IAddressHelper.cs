using QUARATOR.Business.Core;

namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Доступ к справочнику стран и полным адресам объектов
    /// </summary>
    public interface IAddressHelper
    {
        ICountryCollection CountryCollection { get; }

        string GetObjectFullAddressByTemplate(decimal templateID, IObject owner);
    }
}
