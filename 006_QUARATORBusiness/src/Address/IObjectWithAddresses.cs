using System.Collections.Generic;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Owner whose addresses are exposed as one read-only collection property.
    /// </summary>
    public interface IObjectWithAddresses : IObject
    {
        ICollection<IAddress> Addresses { get; }
    }

    /// <summary>
    /// Owner whose contact details are exposed as one read-only collection property.
    /// </summary>
    public interface IObjectWithContactInfo : IObject
    {
        IContactInfoCollection ContactInfoCollection { get; }
    }
}
