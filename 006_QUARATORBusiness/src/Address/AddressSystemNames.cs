/*
 * Collection of address system names that loads all its items, keyed by CODE, as soon as it is
 * constructed.
 */
namespace QUARATOR.Business.Address
{
    using QUARATOR.Common;

    [RReadCollection("ADRESS.GetAddressSystemNames", ColID = "CODE")]
    public class AddressSystemNames : RObjectCollection<AddressSystemName>
    {
        public AddressSystemNames()
        {            
            base.Load();
        }
    }
}
