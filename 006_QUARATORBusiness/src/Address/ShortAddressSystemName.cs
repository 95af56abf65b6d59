/*
 * Minimal address system name item declaring only its CODE and NAME mappings.
 */
namespace QUARATOR.Business.Address
{
    using QUARATOR.Common;
    

    [RSavedClassProperty("CODE", "ID")]
    [RSavedClassProperty("NAME", "Name")]
    public class ShortAddressSystemName : RObject
    {
        public ShortAddressSystemName() { }
    }
}
