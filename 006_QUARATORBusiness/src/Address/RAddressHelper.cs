/*
 * Implements IAddressHelper by forwarding to static members. The country list comes from
 * RCountryCollection.CountryCollection, and address formatting goes to RAddress after casting the
 * owner to RObject, so an owner of any other IObject type throws InvalidCastException.
 */
using QUARATOR.Business.Address;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Address
{
    public class RAddressHelper : IAddressHelper
    {
        public RAddressHelper() 
        { 
        }

        #region IAddressHelper Members

        public ICountryCollection CountryCollection
        {
            get { return RCountryCollection.CountryCollection; }
        }

        public string GetObjectFullAddressByTemplate(decimal templateID, IObject owner)
        {
            return RAddress.GetObjectFullAddressByTemplate(templateID, (RObject)owner);
        }

        #endregion

    }
}
