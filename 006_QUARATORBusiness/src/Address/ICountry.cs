using QUARATOR.Business.Core;
using QUARATOR.Collection;

namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Страна
    /// </summary>
    public interface ICountry : IObject
    {
    }

    /// <summary>
    /// Коллекция стран
    /// </summary>
    public interface ICountryCollection : IBaseObjectCollection<ICountry>
    {
        /// <summary>
        /// Returns the country with the given code, or null.
        /// </summary>
        ICountry Find(decimal cntr);
    }
}
